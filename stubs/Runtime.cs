// A stand-in for SSIS (SQL Server Integration Services): the runtime's data types and their
// readable names, and the variables and connections that the designer hands to an editor.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    /// <summary>
    /// This stub lacks members that SSIS declares, such as DT_NULL, DT_DBTIME, DT_NTEXT and
    /// DT_IMAGE, and numbers its members from 0 in order, while SSIS gives them fixed values, DT_I4
    /// being 3 and DT_STR 129.
    /// </summary>
    public enum DataType
    {
        DT_EMPTY,
        DT_BOOL,
        DT_BYTES,
        DT_CY,
        DT_DATE,
        DT_DBDATE,
        DT_DBTIME2,
        DT_DBTIMESTAMP,
        DT_DBTIMESTAMP2,
        DT_DBTIMESTAMPOFFSET,
        DT_DECIMAL,
        DT_FILETIME,
        DT_GUID,
        DT_I1,
        DT_I2,
        DT_I4,
        DT_I8,
        DT_NUMERIC,
        DT_R4,
        DT_R8,
        DT_STR,
        DT_TEXT,
        DT_UI1,
        DT_UI2,
        DT_UI4,
        DT_UI8,
        DT_WSTR
    }
}

namespace Microsoft.SqlServer.Dts.Runtime
{
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;

    public class DataTypeInfo
    {
        internal DataTypeInfo(DataType dataType, string typeName)
        {
            TypeEnumName = dataType.ToString();
            TypeName = typeName;
        }

        public string TypeEnumName { get; }

        public string TypeName { get; }
    }

    public class Application
    {
        static readonly Dictionary<DataType, string> TypeNames = new Dictionary<DataType, string>
        {
            { DataType.DT_BOOL, "Boolean" },
            { DataType.DT_BYTES, "byte stream" },
            { DataType.DT_CY, "currency" },
            { DataType.DT_DATE, "date" },
            { DataType.DT_DBDATE, "database date" },
            { DataType.DT_DBTIME2, "database time with precision" },
            { DataType.DT_DBTIMESTAMP, "database timestamp" },
            { DataType.DT_DBTIMESTAMP2, "database timestamp with precision" },
            { DataType.DT_DBTIMESTAMPOFFSET, "database timestamp with timezone" },
            { DataType.DT_DECIMAL, "decimal" },
            { DataType.DT_FILETIME, "file timestamp" },
            { DataType.DT_GUID, "unique identifier" },
            { DataType.DT_I1, "single-byte signed integer" },
            { DataType.DT_I2, "two-byte signed integer" },
            { DataType.DT_I4, "four-byte signed integer" },
            { DataType.DT_I8, "eight-byte signed integer" },
            { DataType.DT_NUMERIC, "numeric" },
            { DataType.DT_R4, "float" },
            { DataType.DT_R8, "double-precision float" },
            { DataType.DT_STR, "string" },
            { DataType.DT_TEXT, "text stream" },
            { DataType.DT_UI1, "single-byte unsigned integer" },
            { DataType.DT_UI2, "two-byte unsigned integer" },
            { DataType.DT_UI4, "four-byte unsigned integer" },
            { DataType.DT_UI8, "eight-byte unsigned integer" },
            { DataType.DT_WSTR, "Unicode string" },
        };

        /// <summary>One entry per data type.</summary>
        public IList<DataTypeInfo> DataTypeInfos { get; } = TypeNames.Select(pair => new DataTypeInfo(pair.Key, pair.Value)).ToList();
    }

    /// <summary>
    /// Empty in this stub, unlike SSIS, where Variables and Connections are collections that an
    /// editor can read.
    /// </summary>
    public class Variables
    {
    }

    public class Connections
    {
    }
}

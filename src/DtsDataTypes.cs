/*
 * Builds lookup tables that give SSIS pipeline row dispositions and runtime data types a readable
 * description. DtsRowDispositions fills two fixed arrays in its static constructor. The second
 * array reuses the last three entries of the first, so it leaves out RD_NotUsed. DtsDataTypes asks
 * a new SSIS runtime Application for its data type infos the first time the class is used, records
 * which size attributes each type takes, and sorts the entries by general name.
 * GetDataTypeDescriptionStruct scans that sorted array by enum value, and
 * SpecificDataTypeTechnicalDescription uses it to format a type together with its attribute
 * values.
 */
using System;
using Ts = Microsoft.SqlServer.Dts.Runtime;
using Tsw = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Pw = Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace ZalnoVia.SSIS
{
    public class DtsRowDispositions
    {
        /// <summary>
        /// Immutable pair of a disposition and its text. Both fields are set only in the
        /// constructor, so copies of a value stay identical.
        /// </summary>
        public struct DtsRowDispositionDescriptionStruct
        {
            readonly Pw.DTSRowDisposition _rowDisposition;
            private readonly string _description;

            public DtsRowDispositionDescriptionStruct(Pw.DTSRowDisposition rowDisposition, string description)
            {
                _rowDisposition = rowDisposition;
                _description = description;
            }

            public Pw.DTSRowDisposition DTSRowDisposition
            {
                get { return _rowDisposition; }
            }

            public string Description
            {
                get { return _description; }
            }
        }

        /// <summary>
        /// The static constructor fills the four slots in the order RD_NotUsed, RD_IgnoreFailure,
        /// RD_FailComponent, RD_RedirectRow.
        /// </summary>
        public static readonly DtsRowDispositionDescriptionStruct[] DtsRowDispositionDescriptions = new DtsRowDispositionDescriptionStruct[4];

        /// <summary>
        /// Holds entries 1 to 3 of DtsRowDispositionDescriptions in the same order, without
        /// RD_NotUsed.
        /// </summary>
        public static readonly DtsRowDispositionDescriptionStruct[] DtsRowDispositionDescriptionsWithoutNotUsed = new DtsRowDispositionDescriptionStruct[3];

        static DtsRowDispositions()
        {
            DtsRowDispositionDescriptions[0] = new DtsRowDispositionDescriptionStruct(Pw.DTSRowDisposition.RD_NotUsed, "Error Output is not used.");
            DtsRowDispositions.DtsRowDispositionDescriptions[1] = new DtsRowDispositionDescriptionStruct(Pw.DTSRowDisposition.RD_IgnoreFailure, "Errors are ignored.");
            DtsRowDispositions.DtsRowDispositionDescriptions[2] = new DtsRowDispositionDescriptionStruct(Pw.DTSRowDisposition.RD_FailComponent, "Errors fail the component.");
            DtsRowDispositions.DtsRowDispositionDescriptions[3] = new DtsRowDispositionDescriptionStruct(Pw.DTSRowDisposition.RD_RedirectRow, "Errors redirect the row to the error output.");

            // These assignments copy struct values. Because the struct is read-only, the two
            // arrays cannot drift apart through an entry.
            DtsRowDispositionDescriptionsWithoutNotUsed[0] = DtsRowDispositionDescriptions[1];
            DtsRowDispositionDescriptionsWithoutNotUsed[1] = DtsRowDispositionDescriptions[2];
            DtsRowDispositionDescriptionsWithoutNotUsed[2] = DtsRowDispositionDescriptions[3];
        }
    }

    public class DtsDataTypes
    {
        /// <summary>
        /// Fallback that GetDataTypeDescriptionStruct returns when no entry matches. All four size
        /// flags are false.
        /// </summary>
        private static readonly DataTypeDescriptionStruct __empty = new DataTypeDescriptionStruct(Tsw.DataType.DT_EMPTY, "Empty", "Empty", false, false, false, false);

        /// <summary>
        /// Implements IComparable so that Array.Sort in the static constructor can order entries by
        /// general name.
        /// </summary>
        public struct DataTypeDescriptionStruct : System.IComparable
        {
            readonly Tsw.DataType _dataType;
            readonly string _technicalName;
            readonly string _generalName;

            readonly bool _hasLength;
            readonly bool _hasCodePage;
            readonly bool _hasPrecision;
            readonly bool _hasScale;

            public DataTypeDescriptionStruct(Tsw.DataType dataType, string technicalName, string generalName, bool hasLength, bool hasCodePage, bool hasPrecision, bool hasScale)
            {
                _dataType = dataType;
                _technicalName = technicalName;
                _generalName = generalName;

                _hasLength = hasLength;
                _hasCodePage = hasCodePage;
                _hasPrecision = hasPrecision;
                _hasScale = hasScale;
            }

            public Tsw.DataType DataType
            {
                get { return _dataType; }
            }

            public string TechnicalName
            {
                get { return _technicalName; }
            }

            public string GeneralName
            {
                get { return _generalName; }
            }

            /// <summary>
            /// For example, GeneralName "A" with TechnicalName "DT_STR" gives "A [DT_STR]".
            /// </summary>
            public string CompleteName
            {
                get { return _generalName + " [" + _technicalName + "]"; }
            }

            public bool HasLength
            {
                get { return _hasLength; }
            }

            public bool HasCodePage
            {
                get { return _hasCodePage; }
            }

            public bool HasPrecision
            {
                get { return _hasPrecision; }
            }

            public bool HasScale
            {
                get { return _hasScale; }
            }

            /// <summary>
            /// Only the general name is compared, using culture-sensitive string comparison.
            /// Entries with equal names compare as 0, and since Array.Sort is not stable their
            /// relative order is unspecified. An argument of any other type makes the cast throw.
            /// </summary>
            public int CompareTo(object obj)
            {
                DataTypeDescriptionStruct other = (DataTypeDescriptionStruct) obj;

                return this._generalName.CompareTo(other._generalName);
            }
        }

        public static readonly DataTypeDescriptionStruct[] DataTypeDescriptions;

        static DtsDataTypes()
        {
            // Runs once per application domain. If creating the Application or parsing a type name
            // throws here, the class fails with a TypeInitializationException and every later use
            // of it fails too.
            Ts.Application app = new Ts.Application();

            DataTypeDescriptions = new DataTypeDescriptionStruct[app.DataTypeInfos.Count];

            for (int i = 0; i < app.DataTypeInfos.Count; i++)
            {
                // Enum.Parse is case-sensitive here, so TechnicalName holds exactly the enum
                // member name. A name with no matching member throws ArgumentException.
                Tsw.DataType dataType = (Tsw.DataType)Enum.Parse(typeof(Tsw.DataType), app.DataTypeInfos[i].TypeEnumName);

                // The flags say which size attributes a type takes: length for DT_STR, DT_WSTR and
                // DT_BYTES; code page for DT_STR and DT_TEXT; precision only for DT_NUMERIC; scale
                // for DT_NUMERIC, DT_DECIMAL and the three time/timestamp types.
                DataTypeDescriptions[i] = new DataTypeDescriptionStruct(
                    dataType,
                    app.DataTypeInfos[i].TypeEnumName,
                    app.DataTypeInfos[i].TypeName,

                    dataType == Tsw.DataType.DT_STR
                    || dataType == Tsw.DataType.DT_WSTR
                    || dataType == Tsw.DataType.DT_BYTES
                                ,

                    dataType == Tsw.DataType.DT_STR
                    || dataType == Tsw.DataType.DT_TEXT
                                ,

                    dataType == Tsw.DataType.DT_NUMERIC
                                ,

                    dataType == Tsw.DataType.DT_NUMERIC
                    || dataType == Tsw.DataType.DT_DECIMAL
                    || dataType == Tsw.DataType.DT_DBTIME2
                    || dataType == Tsw.DataType.DT_DBTIMESTAMPOFFSET
                    || dataType == Tsw.DataType.DT_DBTIMESTAMP2
                                );
            }

            // After sorting, an array index no longer matches its DataTypeInfos index, which is
            // why lookups by enum have to scan the array.
            Array.Sort(DataTypeDescriptions);
        }

        /// <summary>
        /// Linear scan that returns the first entry whose enum matches, or __empty if none does.
        /// </summary>
        public static DataTypeDescriptionStruct GetDataTypeDescriptionStruct(Tsw.DataType dataType)
        {
            DataTypeDescriptionStruct found = __empty;

            for (int i = 0; i < DataTypeDescriptions.Length; i++)
            {
                if (dataType == DataTypeDescriptions[i].DataType)
                {
                    found = DataTypeDescriptions[i];
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Formats the type with the attributes it uses and ignores the other arguments. For
        /// example, DT_STR with length 50 and code page 1252 gives "(DT_STR, 50, 1252)".
        /// </summary>
        public static string SpecificDataTypeTechnicalDescription(Tsw.DataType dataType, int length, int codePage, int precision, int scale)
        {
            switch (dataType)
            {
                case Tsw.DataType.DT_STR:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + length + ", " + codePage + ")";
                case Tsw.DataType.DT_BYTES:
                case Tsw.DataType.DT_WSTR:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + length + ")";
                case Tsw.DataType.DT_NUMERIC:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + precision + ", " + scale + ")";
                case Tsw.DataType.DT_DBTIME2:
                case Tsw.DataType.DT_DBTIMESTAMP2:
                case Tsw.DataType.DT_DBTIMESTAMPOFFSET:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + scale + ")";
                // DT_DECIMAL is shown with scale only, in the same format as the time types above.
                case Tsw.DataType.DT_DECIMAL:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + scale + ")";
                case Tsw.DataType.DT_TEXT:
                    return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ", " + codePage + ")";
            }

            // Every other type shows its technical name alone. A type missing from
            // DataTypeDescriptions takes its name from __empty and gives "(Empty)".
            return "(" + GetDataTypeDescriptionStruct(dataType).TechnicalName + ")";
        }
    }
}

// A stand-in for SSIS (SQL Server Integration Services): the metadata of a data flow component,
// its inputs, outputs, columns and custom properties, kept in memory. The types keep the names
// of the SSIS interfaces that the component uses, but are plain classes here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    public enum DTSValidationStatus
    {
        VS_ISVALID,
        VS_ISBROKEN,
        VS_NEEDSNEWMETADATA
    }

    public enum DTSRowDisposition
    {
        RD_NotUsed,
        RD_IgnoreFailure,
        RD_RedirectRow,
        RD_FailComponent
    }

    public enum DTSUsageType
    {
        UT_READONLY,
        UT_READWRITE,
        UT_IGNORED
    }

    public interface IDTSBufferManager100
    {
        /// <summary>The index of the column in the buffer; throws where the buffer has none.</summary>
        int FindColumnByLineageID(int hBufferType, int nLineageID);
    }

    public abstract class DtsObject
    {
        public int ID { get; internal set; }

        public string Name { get; set; }
    }

    /// <summary>Every object that New() makes gets an ID that is unique in its data flow.</summary>
    public class DtsCollection<T> : IEnumerable<T> where T : DtsObject
    {
        readonly List<T> _items = new List<T>();
        readonly Func<T> _create;

        internal DtsCollection(Func<T> create)
        {
            _create = create;
        }

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public T New()
        {
            T item = _create();
            _items.Add(item);
            return item;
        }

        public void RemoveObjectByID(int id) => _items.RemoveAll(item => item.ID == id);

        public void RemoveObjectByIndex(int index) => _items.RemoveAt(index);

        internal void Clear() => _items.Clear();

        internal void RemoveAll(Predicate<T> match) => _items.RemoveAll(match);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class DtsColumn : DtsObject
    {
        public int LineageID { get; internal set; }
        public DataType DataType { get; internal set; }
        public int Length { get; internal set; }
        public int Precision { get; internal set; }
        public int Scale { get; internal set; }
        public int CodePage { get; internal set; }

        internal void CopyFrom(DtsColumn column)
        {
            Name = column.Name;
            LineageID = column.LineageID;
            DataType = column.DataType;
            Length = column.Length;
            Precision = column.Precision;
            Scale = column.Scale;
            CodePage = column.CodePage;
        }

        internal bool SameAs(DtsColumn column) =>
            column != null && Name == column.Name && LineageID == column.LineageID && DataType == column.DataType
            && Length == column.Length && Precision == column.Precision && Scale == column.Scale && CodePage == column.CodePage;
    }

    public class IDTSOutputColumn100 : DtsColumn
    {
        public void SetDataTypeProperties(DataType dataType, int length, int precision, int scale, int codePage)
        {
            DataType = dataType;
            Length = length;
            Precision = precision;
            Scale = scale;
            CodePage = codePage;
        }
    }

    public class IDTSInputColumn100 : DtsColumn
    {
        internal DTSUsageType UsageType { get; set; }

        public DTSRowDisposition ErrorRowDisposition { get; set; }

        public DTSRowDisposition TruncationRowDisposition { get; set; }
    }

    public class IDTSVirtualInputColumn100 : DtsColumn
    {
        public DTSUsageType UsageType { get; internal set; }
    }

    public class IDTSCustomProperty100 : DtsObject
    {
        public object Value { get; set; }

        public bool ContainsID { get; set; }
    }

    public class IDTSOutput100 : DtsObject
    {
        bool _isErrorOut;

        internal IDTSOutput100(Func<int> nextID)
        {
            OutputColumnCollection = new DtsCollection<IDTSOutputColumn100>(() =>
            {
                int id = nextID();
                return new IDTSOutputColumn100 { ID = id, LineageID = id };
            });
        }

        public DtsCollection<IDTSOutputColumn100> OutputColumnCollection { get; }

        /// <summary>
        /// The buffer here is just the output's ID; in SSIS the pipeline engine assigns buffer IDs
        /// at run time.
        /// </summary>
        public int Buffer => ID;

        /// <summary>True where a path leads from this output to a downstream component.</summary>
        public bool IsAttached { get; set; }

        public int SynchronousInputID { get; set; }

        /// <summary>Setting it adds the ErrorCode and ErrorColumn columns, once.</summary>
        public bool IsErrorOut
        {
            get => _isErrorOut;
            set
            {
                if (value && !_isErrorOut)
                {
                    foreach (string name in new[] { "ErrorCode", "ErrorColumn" })
                    {
                        IDTSOutputColumn100 column = OutputColumnCollection.New();
                        column.Name = name;
                        column.SetDataTypeProperties(DataType.DT_I4, 0, 0, 0, 0);
                    }
                }
                _isErrorOut = value;
            }
        }
    }

    public class IDTSInput100 : DtsObject
    {
        internal IDTSInput100(Func<int> nextID)
        {
            InputColumnCollection = new DtsCollection<IDTSInputColumn100>(() => new IDTSInputColumn100 { ID = nextID() });
        }

        public DtsCollection<IDTSInputColumn100> InputColumnCollection { get; }

        public bool HasSideEffects { get; set; }

        /// <summary>The upstream output that a path attaches to this input, or null.</summary>
        public IDTSOutput100 Upstream { get; internal set; }

        public bool IsAttached => Upstream != null;

        /// <summary>The input reads the buffer of the upstream output.</summary>
        public int Buffer => IsAttached ? Upstream.Buffer : 0;

        public IDTSVirtualInput100 GetVirtualInput() => new IDTSVirtualInput100(this);

        internal IDTSOutputColumn100 FindUpstreamColumn(int lineageID) =>
            IsAttached ? Upstream.OutputColumnCollection.FirstOrDefault(column => column.LineageID == lineageID) : null;

        /// <summary>An input column is valid while its upstream column is still there, as it was.</summary>
        internal bool IsValid(IDTSInputColumn100 column) => column.SameAs(FindUpstreamColumn(column.LineageID));
    }

    /// <summary>The columns of the upstream output, as this input may use them.</summary>
    public class IDTSVirtualInput100
    {
        internal IDTSVirtualInput100(IDTSInput100 input)
        {
            Input = input;
            foreach (IDTSOutputColumn100 upstreamColumn in input.IsAttached ? input.Upstream.OutputColumnCollection : Enumerable.Empty<IDTSOutputColumn100>())
            {
                IDTSInputColumn100 used = input.InputColumnCollection.FirstOrDefault(column => column.LineageID == upstreamColumn.LineageID);
                IDTSVirtualInputColumn100 virtualColumn = new IDTSVirtualInputColumn100 { UsageType = used == null ? DTSUsageType.UT_IGNORED : used.UsageType };
                virtualColumn.CopyFrom(upstreamColumn);
                virtualColumn.ID = upstreamColumn.ID;
                VirtualInputColumnCollection.Add(virtualColumn);
            }
        }

        internal IDTSInput100 Input { get; }

        public List<IDTSVirtualInputColumn100> VirtualInputColumnCollection { get; } = new List<IDTSVirtualInputColumn100>();

        /// <summary>
        /// UT_IGNORED removes the input column; any other usage makes it anew from the upstream column.
        /// </summary>
        public void SetUsageType(int lineageID, DTSUsageType usageType)
        {
            Input.InputColumnCollection.RemoveAll(column => column.LineageID == lineageID);
            if (usageType != DTSUsageType.UT_IGNORED)
            {
                IDTSOutputColumn100 upstreamColumn = Input.FindUpstreamColumn(lineageID) ?? throw new ArgumentException("The upstream output has no column with lineage ID " + lineageID + ".");
                IDTSInputColumn100 column = Input.InputColumnCollection.New();
                column.CopyFrom(upstreamColumn);
                column.UsageType = usageType;
            }
            foreach (IDTSVirtualInputColumn100 column in VirtualInputColumnCollection.Where(column => column.LineageID == lineageID))
            {
                column.UsageType = usageType;
            }
        }
    }

    public class IDTSComponentMetaData100
    {
        public IDTSComponentMetaData100(Func<int> nextID)
        {
            InputCollection = new DtsCollection<IDTSInput100>(() => new IDTSInput100(nextID) { ID = nextID() });
            OutputCollection = new DtsCollection<IDTSOutput100>(() => new IDTSOutput100(nextID) { ID = nextID() });
            CustomPropertyCollection = new DtsCollection<IDTSCustomProperty100>(() => new IDTSCustomProperty100 { ID = nextID() });
        }

        public string Name { get; set; }

        public int Version { get; set; }

        public bool UsesDispositions { get; set; }

        public DtsCollection<IDTSInput100> InputCollection { get; }

        public DtsCollection<IDTSOutput100> OutputCollection { get; }

        public DtsCollection<IDTSCustomProperty100> CustomPropertyCollection { get; }

        /// <summary>Every error and warning fired, in order, as "Error: text" or "Warning: text".</summary>
        public List<string> Events { get; } = new List<string>();

        /// <summary>
        /// This stub ignores the code, subcomponent and help arguments, records only the
        /// description in Events and always returns cancel as false. In SSIS the event and its
        /// arguments go to the host, which may ask the component to cancel. FireWarning below
        /// likewise only records its description.
        /// </summary>
        public void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext, out bool cancel)
        {
            Events.Add("Error: " + description);
            cancel = false;
        }

        public void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext)
        {
            Events.Add("Warning: " + description);
        }

        public bool AreInputColumnsValid => InputCollection.All(input => input.InputColumnCollection.All(input.IsValid));

        public void RemoveInvalidInputColumns()
        {
            foreach (IDTSInput100 input in InputCollection)
            {
                input.InputColumnCollection.RemoveAll(column => !input.IsValid(column));
            }
        }
    }
}

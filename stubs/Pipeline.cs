// A stand-in for SSIS (SQL Server Integration Services): the base class of a data flow component,
// its attribute, and the buffer that carries rows in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    /// <summary>
    /// Only Transform is declared in this stub; the SSIS enum also has SourceAdapter and
    /// DestinationAdapter.
    /// </summary>
    public enum ComponentType
    {
        Transform
    }

    /// <summary>
    /// This stub declares six of the attribute's properties; the SSIS attribute has more, such as
    /// Description and NoEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DtsPipelineComponentAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public int CurrentVersion { get; set; }
        public ComponentType ComponentType { get; set; }
        public string IconResource { get; set; }
        /// <summary>The assembly-qualified name of the component's editor, an IDtsComponentUI.</summary>
        public string UITypeName { get; set; }
    }

    public class DoesNotFitBufferException : Exception
    {
        public DoesNotFitBufferException(string message) : base(message)
        {
        }
    }

    public class PipelineComponent
    {
        public IDTSComponentMetaData100 ComponentMetaData { get; internal set; }

        public IDTSBufferManager100 BufferManager { get; internal set; }

        public virtual void ProvideComponentProperties()
        {
        }

        public virtual void PerformUpgrade(int pipelineVersion)
        {
        }

        public virtual DTSValidationStatus Validate() => DTSValidationStatus.VS_ISVALID;

        public virtual void ReinitializeMetaData()
        {
        }

        public virtual IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
        {
            virtualInput.SetUsageType(lineageID, usageType);
            return virtualInput.Input.InputColumnCollection.FirstOrDefault(column => column.LineageID == lineageID);
        }

        public virtual void OnInputPathAttached(int inputID)
        {
        }

        public virtual void PreExecute()
        {
        }

        public virtual void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
        {
        }

        public virtual void ProcessInput(int inputID, PipelineBuffer buffer)
        {
        }

        public void RemoveAllInputsOutputsAndCustomProperties()
        {
            ComponentMetaData.InputCollection.Clear();
            ComponentMetaData.OutputCollection.Clear();
            ComponentMetaData.CustomPropertyCollection.Clear();
        }
    }

    /// <summary>
    /// Rows of values, one per column of an output, NULL as null. A buffer read from upstream walks its
    /// rows with NextRow; a buffer written downstream gets them through AddRow.
    /// </summary>
    public class PipelineBuffer
    {
        object[] _row;
        int _next;

        public PipelineBuffer(IEnumerable<IDTSOutputColumn100> columns, IEnumerable<object[]> rows, bool endOfRowset)
        {
            Columns = columns.ToList();
            Rows = rows.ToList();
            EndOfRowset = endOfRowset;
        }

        public List<IDTSOutputColumn100> Columns { get; }

        public List<object[]> Rows { get; }

        public bool EndOfRowset { get; private set; }

        public void SetEndOfRowset() => EndOfRowset = true;

        public bool NextRow()
        {
            if (_next >= Rows.Count)
            {
                return false;
            }
            _row = Rows[_next++];
            return true;
        }

        /// <summary>Adds a row of NULLs, which becomes the current row.</summary>
        public void AddRow()
        {
            _row = new object[Columns.Count];
            Rows.Add(_row);
        }

        /// <summary>The current row does not go downstream; later writes to it go nowhere.</summary>
        public void RemoveRow()
        {
            Rows.Remove(_row);
            _row = new object[Columns.Count];
        }

        public object this[int index]
        {
            get => _row[index];
            set => _row[index] = value;
        }

        public bool IsNull(int index) => _row[index] == null;

        public bool GetBoolean(int index) => Convert.ToBoolean(_row[index]);
        public byte GetByte(int index) => Convert.ToByte(_row[index]);
        public sbyte GetSByte(int index) => Convert.ToSByte(_row[index]);
        public short GetInt16(int index) => Convert.ToInt16(_row[index]);
        public int GetInt32(int index) => Convert.ToInt32(_row[index]);
        public long GetInt64(int index) => Convert.ToInt64(_row[index]);
        public ushort GetUInt16(int index) => Convert.ToUInt16(_row[index]);
        public uint GetUInt32(int index) => Convert.ToUInt32(_row[index]);
        public ulong GetUInt64(int index) => Convert.ToUInt64(_row[index]);
        public float GetSingle(int index) => Convert.ToSingle(_row[index]);
        public double GetDouble(int index) => Convert.ToDouble(_row[index]);
        public decimal GetDecimal(int index) => Convert.ToDecimal(_row[index]);
        public DateTime GetDate(int index) => (DateTime)_row[index];
        public DateTime GetDateTime(int index) => (DateTime)_row[index];
        public Guid GetGuid(int index) => (Guid)_row[index];
        public string GetString(int index) => (string)_row[index];

        public void SetBoolean(int index, bool value) => _row[index] = value;
        public void SetByte(int index, byte value) => _row[index] = value;
        public void SetSByte(int index, sbyte value) => _row[index] = value;
        public void SetInt16(int index, short value) => _row[index] = value;
        public void SetInt32(int index, int value) => _row[index] = value;
        public void SetInt64(int index, long value) => _row[index] = value;
        public void SetUInt16(int index, ushort value) => _row[index] = value;
        public void SetUInt32(int index, uint value) => _row[index] = value;
        public void SetUInt64(int index, ulong value) => _row[index] = value;
        public void SetSingle(int index, float value) => _row[index] = value;
        public void SetDouble(int index, double value) => _row[index] = value;
        public void SetDecimal(int index, decimal value) => _row[index] = value;
        public void SetDate(int index, DateTime value) => _row[index] = value;
        public void SetDateTime(int index, DateTime value) => _row[index] = value;
        public void SetGuid(int index, Guid value) => _row[index] = value;

        /// <summary>Throws DoesNotFitBufferException when the text is longer than the column.</summary>
        public void SetString(int index, string value)
        {
            if (value.Length > Columns[index].Length)
            {
                throw new DoesNotFitBufferException("The value is too long for column '" + Columns[index].Name + "' of length " + Columns[index].Length + ".");
            }
            _row[index] = value;
        }

        /// <summary>Fills the ErrorCode and ErrorColumn columns of the current row.</summary>
        public void SetErrorInfo(int outputID, int errorCode, int errorColumn)
        {
            // outputID is ignored in this stub, which finds ErrorCode and ErrorColumn by name in
            // the current row; in SSIS it is the ID of the error output.
            _row[Columns.FindIndex(column => column.Name == "ErrorCode")] = errorCode;
            _row[Columns.FindIndex(column => column.Name == "ErrorColumn")] = errorColumn;
        }
    }
}

/*
 * Converts selected columns of each input row to other SSIS data types and writes the results as
 * new rows of its own standard output, sending failed rows to an error output when the column asks
 * for it. Design-time calls (ProvideComponentProperties, ReinitializeMetaData,
 * OnInputPathAttached, Validate) each wrap ComponentMetaData in a fresh
 * ReplacingDataConversionConfiguration. At run time, PreExecute builds one configuration and keeps
 * it in _runtimeConfiguration. The run-time order matters: PreExecute resolves input buffer
 * indexes, PrimeOutput captures the output buffers and resolves output and error column indexes,
 * and ProcessInput then converts row by row with a nested switch on input and output data type.
 * Each column failure is routed by that column's truncation or error row disposition to ignore,
 * redirect through RedirectRow, or fail.
 */
using System;

namespace ZalnoVia.SSIS {
  using Microsoft.SqlServer.Dts.Pipeline;
  using Microsoft.SqlServer.Dts.Runtime.Wrapper;
  using WRAPPER = Microsoft.SqlServer.Dts.Pipeline.Wrapper;

  /// <summary>
  /// Registers the class as a pipeline transform. The CurrentVersion given here is the value
  /// PerformUpgrade reads back by reflection, so changing it causes stored metadata with any other
  /// version to be restamped. The UI type is named as an assembly-qualified string rather than
  /// referenced, so its type and assembly names here must match the deployed editor exactly.
  /// </summary>
  [DtsPipelineComponent(DisplayName="Replacing Data Conversion", CurrentVersion=0, ComponentType=ComponentType.Transform, IconResource="ZalnoVia.SSIS.Replacing Data Conversion.ico", UITypeName="ZalnoVia.SSIS.ReplacingDataConversionUI, "+
    "ReplacingDataConversion100, Version=1.0.0.0, Culture=neutral, PublicKeyToken=816a54fea1f2ce30")]
  public class ReplacingDataConversion : PipelineComponent {
    #region Fields
    /// <summary>
    /// Run-time configuration, built in PreExecute and then shared by Validate, PrimeOutput,
    /// ProcessInput and RedirectRow. These methods read the per-column buffer indexes stored on its
    /// ColumnConversionConfigs, so all of them see the same resolved positions. It is null until
    /// PreExecute runs, which is how Validate decides whether to build its own.
    /// </summary>
    private ReplacingDataConversionConfiguration _runtimeConfiguration;
    /// <summary>
    /// Standard output buffer captured in PrimeOutput. ProcessInput adds one row to it per input
    /// row and writes every converted value into that row, so it must be set before the first row
    /// arrives.
    /// </summary>
    private PipelineBuffer _outputStandardBuffer;
    /// <summary>
    /// Error output buffer, assigned in PrimeOutput only when the error output's ID is among the
    /// primed outputs; otherwise it stays null. The end-of-rowset step checks it for null before
    /// use.
    /// </summary>
    private PipelineBuffer _errorOutputBuffer;
    #endregion
    #region Construction

    /// <summary>
    /// Parameterless constructor that sets no field, so every design-time method builds its own
    /// configuration from ComponentMetaData rather than relying on state from construction.
    /// </summary>
    public ReplacingDataConversion() {}

    #endregion

    #region Overridden Methods
    /// <summary>
    /// Defines the component from scratch: everything is cleared, dispositions are enabled, and the
    /// emptied metadata is handed to the configuration's ReinitializeMetaData, the same step the
    /// ReinitializeMetaData override uses.
    /// </summary>
    public override void ProvideComponentProperties() {
      // Reset the component.
      this.RemoveAllInputsOutputsAndCustomProperties();
      // Indicate that the component supports error dispositions.
      this.ComponentMetaData.UsesDispositions = true;
      // The reset and the disposition flag come before the configuration is built, so whatever it
      // lays out is added to cleared metadata that already has UsesDispositions set.
      ReplacingDataConversionConfiguration configuration = new ReplacingDataConversionConfiguration(this.ComponentMetaData);
      configuration.ReinitializeMetaData();
    }

    /// <summary>
    /// Keeps the stored metadata version in step with the class attribute. The pipelineVersion
    /// argument is not used; only the component version is compared.
    /// </summary>
    public override void PerformUpgrade(int pipelineVersion) {
      // Inherit is passed as false, so only the attribute declared on this exact type is read, and
      // its CurrentVersion is the target version.
      DtsPipelineComponentAttribute componentAttribute = (DtsPipelineComponentAttribute)System.Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false);
      int currentVersion = componentAttribute.CurrentVersion;
      int version = this.ComponentMetaData.Version;
      // Equal versions mean there is nothing to upgrade, so the metadata is left untouched.
      // Example: attribute 0 and stored 0 return at once, while a stored 1 with attribute 0 is set
      // to 0, because the version is overwritten on any difference, not only on a lower value.
      if (currentVersion == version)
      {
        return;
      }
      // Only the version number changes here; no column or custom property is altered during the
      // upgrade.
      ComponentMetaData.Version = currentVersion;
    }

    /// <summary>
    /// Runs the base checks first and returns their status unchanged when they fail, so the
    /// configuration's own Validate only runs on metadata the base class already accepted.
    /// </summary>
    public override WRAPPER.DTSValidationStatus Validate() {
      WRAPPER.DTSValidationStatus status = base.Validate();
      if (status != WRAPPER.DTSValidationStatus.VS_ISVALID) {
        return status;
      }

      // Reuses _runtimeConfiguration when PreExecute has already built it, which keeps its
      // resolved indexes. Otherwise it builds a temporary configuration over the current metadata
      // just for this check. That status is what the component reports.
      status = (_runtimeConfiguration != null ? _runtimeConfiguration : new ReplacingDataConversionConfiguration(this.ComponentMetaData)).Validate();
      return status;
    }

    /// <summary>
    /// Rebuilds the metadata layout through a new configuration wrapper. OnInputPathAttached also
    /// calls this, so attaching an input takes the same path, and _runtimeConfiguration is not
    /// touched.
    /// </summary>
    public override void ReinitializeMetaData() {
      ReplacingDataConversionConfiguration configuration = new ReplacingDataConversionConfiguration(this.ComponentMetaData);
      configuration.ReinitializeMetaData();
    }

    /// <summary>
    /// Lets columns be selected read-only or ignored, but refuses read-write. ProcessInput only
    /// reads input columns and writes every converted value to separate output columns, so the
    /// input never needs write access.
    /// </summary>
    public override WRAPPER.IDTSInputColumn100 SetUsageType(int inputID, WRAPPER.IDTSVirtualInput100 virtualInput, int lineageID, WRAPPER.DTSUsageType usageType) {
      if (usageType == WRAPPER.DTSUsageType.UT_READWRITE) {
        // Throwing here means base.SetUsageType is never reached for this request.
        throw new Exception("Columns must be UT_READONLY");
      }
      // Every usage type other than UT_READWRITE, including UT_IGNORED for deselecting a column,
      // goes to the base implementation unchanged.
      return base.SetUsageType(inputID, virtualInput, lineageID, usageType);
    }

    /// <summary>
    /// Every time an upstream path is attached, the whole layout is rebuilt through
    /// ReinitializeMetaData. The inputID is not used, so which input was attached makes no
    /// difference.
    /// </summary>
    public override void OnInputPathAttached(int inputID) {
      this.ReinitializeMetaData();
    }

    /// <summary>
    /// First run-time step. Builds the configuration that the remaining run-time methods share and
    /// resolves, for every column conversion, the position of its source column in the input buffer
    /// from its lineage ID. PrimeOutput and ProcessInput both depend on this having run.
    /// </summary>
    public override void PreExecute() {
      _runtimeConfiguration = new ReplacingDataConversionConfiguration(this.ComponentMetaData);
      foreach(ColumnConversionConfig config in _runtimeConfiguration.CustomProperties.ColumnConversionConfigs) {
        try {
          // FindColumnByLineageID maps a lineage ID to a column index within the given buffer
          // layout. ProcessInput passes that index to buffer.IsNull and the typed getters for this
          // column.
          config.RuntimeInBufferIndex = BufferManager.FindColumnByLineageID(_runtimeConfiguration.Inputs.Input.Buffer, config.InLineageID);
        } catch(Exception ex) {
          // A failed lookup is reported through FireError, and the loop moves on to the next
          // column, so one missing input column does not stop the others from being resolved. The
          // cancel flag is not read.
          bool cancel;
          ComponentMetaData.FireError(0, ComponentMetaData.Name, "Unable to find input column with lineage ID of " + config.InLineageID + ": " + ex.Message, "", 0, out cancel);
        }
      }
    }

    /// <summary>
    /// Called before rows flow. Picks out the standard and error output buffers by matching output
    /// IDs, then resolves the standard-output position, and where attached the error-output
    /// position, of every column conversion.
    /// </summary>
    public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers) {
      // The outputs argument is the count of entries in outputIDs and buffers. The two arrays are
      // parallel, so index selects the same output in both, and an ID matching neither output is
      // skipped.
      for(int index = 0; index < outputs; index++) {
        if (outputIDs[index] == _runtimeConfiguration.Outputs.Standard.ID) {
          _outputStandardBuffer = buffers[index];
        } else if (outputIDs[index] == _runtimeConfiguration.Outputs.Error.ID) {
          _errorOutputBuffer = buffers[index];
        }
      }


      // This loop reads _runtimeConfiguration, so PrimeOutput must run after PreExecute. Each
      // config receives its standard-output index here and, when the error output is attached, the
      // error-output index RedirectRow copies into.
      foreach(ColumnConversionConfig config in this._runtimeConfiguration.CustomProperties.ColumnConversionConfigs) {
        try {
          // The output position comes from the standard output's buffer layout, looked up by
          // OutLineageID. Every setter in ProcessInput writes through this index.
          config.RuntimeOutBufferIndex = BufferManager.FindColumnByLineageID(_runtimeConfiguration.Outputs.Standard.Buffer, config.OutLineageID);
        } catch(Exception ex) {
          // As in PreExecute, a failed lookup fires an error and processing continues with the
          // error-output lookup and then the next column.
          bool cancel;
          ComponentMetaData.FireError(0, ComponentMetaData.Name, "Unable to find output column with lineage ID of " + config.OutLineageID + ": " + ex.Message, "", 0, out cancel);
        }

        // Error columns are looked up only while the error output is attached; with it detached,
        // RuntimeErrorBufferIndex is not assigned here.
        if (_runtimeConfiguration.Outputs.Error.IsAttached) {
          try {
            config.RuntimeErrorBufferIndex = BufferManager.FindColumnByLineageID(_runtimeConfiguration.Outputs.Error.Buffer, config.ErrorLineageID);
          } catch(Exception ex) {
            bool cancel;
            ComponentMetaData.FireError(0, ComponentMetaData.Name, "Unable to find error output column with lineage ID of " + config.ErrorLineageID + ": " + ex.Message, "", 0, out cancel);
          }
        }
      }
    }

    public override void ProcessInput(int inputID, PipelineBuffer buffer) {
      // A null buffer is rejected before the loop, since NextRow and EndOfRowset are both called
      // on it.
      if (buffer == null) {
        throw new ArgumentNullException("buffer");
      }


      // NextRow moves to the next input row and returns false once this buffer's rows are used up,
      // so each pass converts exactly one row.
      while (buffer.NextRow()) {
        // The output row is added before any column is converted, so every setter below writes
        // into this new row. RedirectRow removes it again when the row goes to the error output.
        _outputStandardBuffer.AddRow();

        // Each column has its own try, so under RD_IgnoreFailure a failure in one column does not
        // stop the remaining columns of the same row from being converted. A redirected row is
        // sent once, so its remaining columns are not converted.
        bool redirected = false;
        // Column conversions run in the order stored in ColumnConversionConfigs. When several
        // columns would fail under RD_RedirectRow, the first one in that order is the column named
        // in the error info.
        foreach(ColumnConversionConfig config in this._runtimeConfiguration.CustomProperties.ColumnConversionConfigs) {
          if (redirected) {
            break;
          }
          try {
            // A null input value skips every conversion, so nothing is written to this column's
            // output, and no error or disposition applies to it.
            if (!buffer.IsNull(config.RuntimeInBufferIndex)) {
              // The outer switch picks the getter by InDataType, and the inner switch picks the
              // setter by OutDataType. An input type with no case here falls through without
              // writing anything.
              switch (config.InDataType) {
                #region DT_BOOL
                case DataType.DT_BOOL:
                  // Boolean source: every numeric target below receives 0 for false and 1 for
                  // true.
                  bool boolVal = buffer.GetBoolean(config.RuntimeInBufferIndex);
                  switch (config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, boolVal);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      // False maps to 0m and true to 1m for all four decimal-backed output types
                      // alike, since each is written through SetDecimal.
                      if (boolVal == false) {
                        _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, 0m);
                      } else {
                        _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, 1m);
                      }
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      // Convert.ToSByte(bool) gives 1 for true and 0 for false, the same values
                      // the other numeric branches write by hand.
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(boolVal));
                      break;
                    case DataType.DT_UI1:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, 0);
                      } else {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, 1);
                      }
                      break;
                    case DataType.DT_I2:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_I4:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_I8:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_R4:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_R8:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text is "True" or "False". That is the same spelling the
                      // string-to-bool branch accepts, so a round trip through text keeps the
                      // value.
                      string boolString = "False";
                      if (boolVal != false) {
                        boolString = "True";
                      }

                      try {
                        _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, boolString);
                      } catch (DoesNotFitBufferException) {
                        // Under RD_IgnoreFailure the text is cut to OutLength characters and
                        // written again; for example, "False" into a column of length 3 becomes
                        // "Fal". Any other disposition rethrows, and the outer truncation catch
                        // decides what happens.
                        if (config.TruncationRowDisposition == WRAPPER.DTSRowDisposition.RD_IgnoreFailure) {
                          _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, boolString.Substring(0, config.OutLength));
                        } else {
                          throw;
                        }
                      }
                      break;
                    case DataType.DT_UI2:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_UI4:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                    case DataType.DT_UI8:
                      if (boolVal == false) {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex,0);
                      } else {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex,1);
                      }
                      break;
                  }
                  break;
                #endregion

                #region decimal
                case DataType.DT_CY:
                case DataType.DT_NUMERIC:
                case DataType.DT_DECIMAL:
                case DataType.DT_FILETIME:
                  // DT_CY, DT_NUMERIC, DT_DECIMAL and DT_FILETIME are all read through GetDecimal,
                  // and the inner switch treats them as one decimal value.
                  decimal numVal = buffer.GetDecimal(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      // Any nonzero value is true, fractions included, so 0.5m becomes true and
                      // only exactly zero becomes false.
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, numVal != 0m);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      // The value is passed through unchanged between decimal-backed types. The
                      // scale and precision of the output column are not adjusted here.
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, numVal);
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      // Convert.ToSByte throws OverflowException outside -128 to 127, which is
                      // handled under ErrorRowDisposition. The same applies to every DT_I1 output.
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(numVal));
                      break;
                    case DataType.DT_UI1:
                      // The range is checked before Convert, which rounds to the nearest whole
                      // number with ties going to the even one. So 254.5m passes the check and is
                      // written as 254, while 255.5m fails the check and is reported as out of
                      // range.
                      if (numVal >= Byte.MinValue && numVal <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(numVal));
                      } else {
                        // Out-of-range values are reported through FireError, then thrown, so the
                        // general catch below applies ErrorRowDisposition. Every other
                        // range-checked branch in this method follows the same pattern.
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      // The same pattern applies for Int16: 32767m passes, while 32767.5m exceeds
                      // Int16.MaxValue and is reported before the OverflowException is thrown.
                      if (numVal >= Int16.MinValue && numVal <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      // The bounds widen exactly to decimal, so Int32.MinValue itself is accepted
                      // and one below it is rejected.
                      if (numVal >= Int32.MinValue && numVal <= Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      // Every Int64 value fits in a decimal, so no cast is needed for the
                      // comparison. Fractions in range still round half to even, so 2.5m is
                      // written as 2 and 3.5m as 4.
                      if (numVal >= Int64.MinValue && numVal <= Int64.MaxValue) {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_R4:
                      try {
                        _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(numVal));
                      } catch {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                      }
                      break;
                    case DataType.DT_R8:
                      try {
                        _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(numVal));
                      } catch {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                      }
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      try {
                        _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, numVal.ToString());
                      } catch (Exception ex) when (!(ex is DoesNotFitBufferException)) {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                      }
                      break;
                    case DataType.DT_UI2:
                      // Unsigned targets check against 0 rather than MinValue, so any negative
                      // value, however small, takes the out-of-range branch.
                      if (numVal >= 0 && numVal <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      if (numVal >= 0 && numVal <= UInt32.MaxValue) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      // UInt64.MaxValue converts to decimal exactly, so the upper check is exact:
                      // 18446744073709551615m passes, and anything above it fails.
                      if (numVal >= 0 && numVal <= UInt64.MaxValue) {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(numVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                  }
                  break;
                #endregion

                #region DT_DBDATE
                case DataType.DT_DBDATE:
                  // A DT_DBDATE source is read through GetDate into a DateTime, and only
                  // date-typed and string targets write a value from it.
                  DateTime dateVal = buffer.GetDate(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      //Not Implemented
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      //Not Implemented
                      break;
                    case DataType.DT_DBDATE:
                      _outputStandardBuffer.SetDate(config.RuntimeOutBufferIndex, dateVal);
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      // The date value is written unchanged as a DateTime into either
                      // date-and-time output type.
                      _outputStandardBuffer.SetDateTime(config.RuntimeOutBufferIndex, dateVal);
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                    case DataType.DT_UI1:
                      //Not Implemented
                      break;
                    case DataType.DT_I2:
                      //Not Implemented
                      break;
                    case DataType.DT_I4:
                      //Not Implemented
                      break;
                    case DataType.DT_I8:
                      //Not Implemented
                      break;
                    case DataType.DT_R4:
                      //Not Implemented
                      break;
                    case DataType.DT_R8:
                      //Not Implemented
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The check compares OutLength with the length of the STRINGFORMAT_DATE
                      // pattern itself, before any formatting. A column shorter than the pattern
                      // fails without calling SetString, so it is never handled as a truncation.
                      if (config.OutLength >= ColumnConversionConfig.STRINGFORMAT_DATE.Length) {
                        _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, dateVal.ToString(ColumnConversionConfig.STRINGFORMAT_DATE));
                      } else {
                        throw new Exception("Truncation error converting date to string.");
                      }
                      break;
                    case DataType.DT_UI2:
                      //Not Implemented
                      break;
                    case DataType.DT_UI4:
                      //Not Implemented
                      break;
                    case DataType.DT_UI8:
                      //Not Implemented
                      break;
                  }
                  break;
                #endregion

                #region DT_DATE, DT_DBTIMESTAMP
                case DataType.DT_DATE:
                case DataType.DT_DBTIMESTAMP:
                  // DT_DATE and DT_DBTIMESTAMP share one branch and are both read through
                  // GetDateTime.
                  DateTime dateTimeVal = buffer.GetDateTime(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      //Not Implemented
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      //Not Implemented
                      break;
                    case DataType.DT_DBDATE:
                      // .Date drops the time of day, so only the calendar day reaches the
                      // DT_DBDATE output.
                      _outputStandardBuffer.SetDate(config.RuntimeOutBufferIndex, dateTimeVal.Date);
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      _outputStandardBuffer.SetDateTime(config.RuntimeOutBufferIndex, dateTimeVal);
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                    case DataType.DT_UI1:
                      //Not Implemented
                      break;
                    case DataType.DT_I2:
                      //Not Implemented
                      break;
                    case DataType.DT_I4:
                      //Not Implemented
                      break;
                    case DataType.DT_I8:
                      //Not Implemented
                      break;
                    case DataType.DT_R4:
                      //Not Implemented
                      break;
                    case DataType.DT_R8:
                      //Not Implemented
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The pattern is 23 characters long, so OutLength 23 passes and 22 fails.
                      // The T is copied as a literal letter between date and time, and fff keeps
                      // milliseconds, so anything finer than a millisecond is dropped from the
                      // text.
                      if (config.OutLength >= "yyyy-MM-ddTHH:mm:ss.fff".Length) {
                        _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, dateTimeVal.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                      } else {
                        throw new Exception("Truncation error converting DateTime to String.");
                      }
                      break;
                    case DataType.DT_UI2:
                      //Not Implemented
                      break;
                    case DataType.DT_UI4:
                      //Not Implemented
                      break;
                    case DataType.DT_UI8:
                      //Not Implemented
                      break;
                  }
                  break;
                #endregion

                #region DT_GUID
                case DataType.DT_GUID:
                  // A GUID source is written unchanged to a GUID output, or as text to a string
                  // output.
                  Guid guidVal = buffer.GetGuid(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      //Not Implemented
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      //Not Implemented
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      _outputStandardBuffer.SetGuid(config.RuntimeOutBufferIndex, guidVal);
                      break;
                    case DataType.DT_I1:
                    case DataType.DT_UI1:
                      //Not Implemented
                      break;
                    case DataType.DT_I2:
                      //Not Implemented
                      break;
                    case DataType.DT_I4:
                      //Not Implemented
                      break;
                    case DataType.DT_I8:
                      //Not Implemented
                      break;
                    case DataType.DT_R4:
                      //Not Implemented
                      break;
                    case DataType.DT_R8:
                      //Not Implemented
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // Guid.ToString() without a format gives 32 hex digits in five
                      // hyphen-separated groups, 36 characters, so 36 is the least output length
                      // accepted. Anything shorter fails before SetString is called.
                      if (config.OutLength >= 36/*chars in a guid*/) {
                        _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, guidVal.ToString());
                      } else {
                        throw new Exception("Truncation error converting GUID to String.");
                      }
                      break;
                    case DataType.DT_UI2:
                      //Not Implemented
                      break;
                    case DataType.DT_UI4:
                      //Not Implemented
                      break;
                    case DataType.DT_UI8:
                      //Not Implemented
                      break;
                  }
                  break;
                #endregion

                #region DT_I1, DT_UI1
                case DataType.DT_I1:
                case DataType.DT_UI1:
                  // Both one-byte types are read into a short, which holds -128 through 255, so
                  // one branch serves both. The cast widens a signed byte, and GetByte's value
                  // widens implicitly.
                  short byteVal = config.InDataType == DataType.DT_I1 ? (short)buffer.GetSByte(config.RuntimeInBufferIndex) : buffer.GetByte(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, byteVal != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(byteVal));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      // Convert.ToSByte(short) throws OverflowException above 127, so a DT_UI1
                      // input of 200 fails here and goes to ErrorRowDisposition.
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(byteVal));
                      break;
                    case DataType.DT_UI1:
                      // Convert.ToByte throws OverflowException for negative values, so a DT_I1
                      // input of -5 fails here without any FireError call.
                      _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(byteVal));
                      break;
                    case DataType.DT_I2:
                      _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(byteVal));
                      break;
                    case DataType.DT_I4:
                      _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(byteVal));
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(byteVal));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(byteVal));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(byteVal));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // A byte needs up to 3 characters ("255"), a signed one 4 ("-128"). A shorter
                      // output column makes SetString throw DoesNotFitBufferException, which is
                      // handled under TruncationRowDisposition.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, byteVal.ToString());
                      break;
                    case DataType.DT_UI2:
                      // Negative DT_I1 values make Convert.ToUInt16, ToUInt32 and ToUInt64 throw
                      // OverflowException. These three branches have no range check or FireError,
                      // so only the disposition applies.
                      _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(byteVal));
                      break;
                    case DataType.DT_UI4:
                      _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(byteVal));
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(byteVal));
                      break;
                  }
                  break;
                #endregion

                #region DT_I2
                case DataType.DT_I2:
                  // A DT_I2 source: widening targets are written directly, while narrower or
                  // unsigned targets are range-checked or left to Convert to throw.
                  short int16Val = buffer.GetInt16(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, int16Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(int16Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(int16Val));
                      break;
                    case DataType.DT_UI1:
                      // The bounds are compared as ints, so -1 and 256 both fail and are reported
                      // through FireError before the throw.
                      if (int16Val >= Byte.MinValue && int16Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(int16Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, int16Val);
                      break;
                    case DataType.DT_I4:
                      _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(int16Val));
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(int16Val));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(int16Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(int16Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text can be up to 6 characters, as in "-32768". A shorter output
                      // column makes SetString throw DoesNotFitBufferException, which goes to
                      // TruncationRowDisposition.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, int16Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      // Every nonnegative short fits in a ushort, so only the sign is checked; -1
                      // fails.
                      if (int16Val >= 0) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(int16Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      // There is no check here, so a negative value makes Convert.ToUInt32 or
                      // ToUInt64 throw OverflowException. It then reaches ErrorRowDisposition
                      // without the FireError that the checked branches raise.
                      _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(int16Val));
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(int16Val));
                      break;
                  }
                  break;
                #endregion

                #region DT_I4
                case DataType.DT_I4:
                  // A DT_I4 source follows the same scheme: widening targets are written directly,
                  // and narrower or unsigned ones are checked first.
                  int int32Val = buffer.GetInt32(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, int32Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(int32Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(int32Val));
                      break;
                    case DataType.DT_UI1:
                      if (int32Val >= Byte.MinValue && int32Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(int32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      // For example, 40000 is above 32767, so it fails and is reported before the
                      // OverflowException is thrown.
                      if (int32Val >= Int16.MinValue && int32Val <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(int32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, int32Val);
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(int32Val));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(int32Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(int32Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text can be up to 11 characters, for Int32.MinValue, and the
                      // truncation disposition decides when the column is shorter.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, int32Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      if (int32Val >= 0 && int32Val <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(int32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      // Every nonnegative int fits in a uint, so only the sign is checked; -1
                      // fails and is reported.
                      if (int32Val >= 0) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(int32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      // Without a check, a negative int makes Convert.ToUInt64 throw
                      // OverflowException, which is handled under ErrorRowDisposition.
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(int32Val));
                      break;
                  }
                  break;
                #endregion

                #region DT_I8
                case DataType.DT_I8:
                  // A DT_I8 source: only DT_I8 itself and the decimal and floating targets take
                  // every value without a check.
                  long int64Val = buffer.GetInt64(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, int64Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(int64Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(int64Val));
                      break;
                    case DataType.DT_UI1:
                      if (int64Val >= Byte.MinValue && int64Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      if (int64Val >= Int16.MinValue && int64Val <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      // For example, 3000000000 exceeds Int32.MaxValue, so it fails here, while
                      // 2147483647 passes.
                      if (int64Val >= Int32.MinValue && int64Val <= Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, int64Val);
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(int64Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(int64Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text can be up to 20 characters, as in "-9223372036854775808". A
                      // shorter column is handled under TruncationRowDisposition.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, int64Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      if (int64Val >= 0 && int64Val <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      if (int64Val >= 0 && int64Val <= UInt32.MaxValue) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      // Every nonnegative long fits in a ulong, so only the sign is checked.
                      if (int64Val >= 0) {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(int64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                  }
                  break;
                #endregion

                #region DT_R4
                case DataType.DT_R4:
                  // A DT_R4 source: targets with fixed ranges are guarded by comparisons, which
                  // NaN always fails.
                  float singleVal = buffer.GetSingle(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      // NaN compares unequal to 0.0, so NaN becomes true. Both 0.0 and -0.0 equal
                      // 0.0 and become false.
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, singleVal != 0.0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      // Convert.ToDecimal throws OverflowException for NaN, infinities and values
                      // beyond decimal's range. The general catch handles it under
                      // ErrorRowDisposition.
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(singleVal));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(singleVal));
                      break;
                    case DataType.DT_UI1:
                      // NaN fails every comparison, so a NaN input always takes the out-of-range
                      // branch and is reported.
                      if (singleVal >= Byte.MinValue && singleVal <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      if (singleVal >= Int16.MinValue && singleVal <= Int16.MaxValue) {
                        // Once the range check has passed, Convert rounds halves to even, so 2.5f
                        // becomes 2 and 3.5f becomes 4.
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      if (singleVal >= Int32.MinValue && singleVal <= Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      if (singleVal >= Int64.MinValue && singleVal <= Int64.MaxValue) {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, singleVal);
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(singleVal));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text uses the current culture and the default float format, so its
                      // length varies with the value. A column too short for it goes to
                      // TruncationRowDisposition.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, singleVal.ToString());
                      break;
                    case DataType.DT_UI2:
                      if (singleVal >= 0 && singleVal <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      if (singleVal >= 0 && singleVal <= UInt32.MaxValue) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      if (singleVal >= 0 && singleVal <= UInt64.MaxValue) {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(singleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                  }
                  break;
                #endregion

                #region DT_R8
                case DataType.DT_R8:
                  // A DT_R8 source mirrors the DT_R4 branch with double precision throughout.
                  double doubleVal = buffer.GetDouble(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, doubleVal != 0.0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      // Convert.ToDecimal(double) throws OverflowException for NaN, infinities and
                      // magnitudes beyond decimal's range, so such values reach
                      // ErrorRowDisposition.
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(doubleVal));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(doubleVal));
                      break;
                    case DataType.DT_UI1:
                      // A fractional value inside the range is rounded by Convert, so 12.7 becomes
                      // 13 and 0.5 becomes 0.
                      if (doubleVal >= Byte.MinValue && doubleVal <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      if (doubleVal >= Int16.MinValue && doubleVal <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      if (doubleVal >= Int32.MinValue && doubleVal <= Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      if (doubleVal >= Int64.MinValue && doubleVal <= Int64.MaxValue) {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(doubleVal));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, doubleVal);
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // ToString uses the current culture and default double formatting, so the
                      // decimal separator and the length both depend on the value and the culture.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, doubleVal.ToString());
                      break;
                    case DataType.DT_UI2:
                      if (doubleVal >= 0 && doubleVal <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      if (doubleVal >= 0 && doubleVal <= UInt32.MaxValue) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      if (doubleVal >= 0 && doubleVal <= UInt64.MaxValue) {
                        _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(doubleVal));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                  }
                  break;
                #endregion

                #region DT_STR, DT_WSTR
                case DataType.DT_STR:
                case DataType.DT_WSTR:
                  // A string source is parsed by Convert for each target type. Parse failures
                  // throw and are handled under ErrorRowDisposition unless noted otherwise.
                  string stringVal = buffer.GetString(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      // Only the exact, case-sensitive text "True" gives true. Inputs such as
                      // "true", "1" or " True" all give false, and no error is raised for them.
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, stringVal == "True");
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      // Convert.ToDecimal(string) parses with the current culture. Text such as
                      // "abc" throws FormatException, and a number beyond decimal's range throws
                      // OverflowException, both handled under ErrorRowDisposition.
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(stringVal));
                      break;
                    case DataType.DT_DBDATE:
                      // Date parse failures are reported through FireError, then rethrown to the
                      // general catch, which applies ErrorRowDisposition.
                      try {
                        // .Date keeps only the calendar day, so any time of day in the parsed text
                        // is discarded.
                        _outputStandardBuffer.SetDate(config.RuntimeOutBufferIndex, Convert.ToDateTime(stringVal).Date);
                      } catch (Exception ex) {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + ": " + ex.Message, "", 0, out bool cancel);
                        throw;
                      }
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      try {
                        // Convert.ToDateTime parses with the current culture, so the same text can
                        // parse differently, or fail, when the culture changes.
                        _outputStandardBuffer.SetDateTime(config.RuntimeOutBufferIndex, Convert.ToDateTime(stringVal));
                      } catch (Exception ex) {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + ": " + ex.Message, "", 0, out bool cancel);
                        throw;
                      }
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      // The integer parses accept only whole numbers: "1.5" throws
                      // FormatException, and "300" for DT_I1 or DT_UI1 throws OverflowException.
                      // Neither raises FireError, so only ErrorRowDisposition applies.
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(stringVal));
                      break;
                    case DataType.DT_UI1:
                      _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(stringVal));
                      break;
                    case DataType.DT_I2:
                      _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(stringVal));
                      break;
                    case DataType.DT_I4:
                      _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(stringVal));
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(stringVal));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(stringVal));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(stringVal));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text is copied unchanged. If it is longer than the output column,
                      // SetString throws DoesNotFitBufferException, which is handled under
                      // TruncationRowDisposition.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, stringVal);
                      break;
                    case DataType.DT_UI2:
                      _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(stringVal));
                      break;
                    case DataType.DT_UI4:
                      _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(stringVal));
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(stringVal));
                      break;
                  }
                  break;
                #endregion

                #region DT_UI2
                case DataType.DT_UI2:
                  // A DT_UI2 source is never negative, so only upper bounds are checked.
                  ushort uint16Val = buffer.GetUInt16(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, uint16Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(uint16Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(uint16Val));
                      break;
                    case DataType.DT_UI1:
                      // The lower bound always holds for an unsigned value, so only values above
                      // 255 fail, such as 256.
                      if (uint16Val >= Byte.MinValue && uint16Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(uint16Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      // For example, 32767 passes and 32768 fails and is reported.
                      if (uint16Val <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(uint16Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      // Every ushort fits in int, long and the wider unsigned types, so these
                      // targets need no check.
                      _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(uint16Val));
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(uint16Val));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(uint16Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(uint16Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, uint16Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, uint16Val);
                      break;
                    case DataType.DT_UI4:
                      _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(uint16Val));
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(uint16Val));
                      break;
                  }
                  break;
                #endregion

                #region DT_UI4
                case DataType.DT_UI4:
                  // A DT_UI4 source works like DT_UI2: no lower bound matters, and each narrower
                  // target compares against its maximum only.
                  uint uint32Val = buffer.GetUInt32(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, uint32Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(uint32Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(uint32Val));
                      break;
                    case DataType.DT_UI1:
                      if (uint32Val >= Byte.MinValue && uint32Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(uint32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      if (uint32Val <= Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(uint32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      // The highest value accepted is 2147483647; 2147483648 fails and is
                      // reported.
                      if (uint32Val <= Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(uint32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(uint32Val));
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(uint32Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(uint32Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, uint32Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      // Values up to 65535 pass; 65536 fails and is reported before the
                      // OverflowException is thrown.
                      if (uint32Val <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(uint32Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, uint32Val);
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, Convert.ToUInt64(uint32Val));
                      break;
                  }
                  break;
                #endregion

                #region DT_UI8
                case DataType.DT_UI8:
                  // A DT_UI8 source: only DT_UI8 itself and the decimal and floating targets take
                  // every value without a check.
                  ulong uint64Val = buffer.GetUInt64(config.RuntimeInBufferIndex);
                  switch(config.OutDataType) {
                    case DataType.DT_BOOL:
                      _outputStandardBuffer.SetBoolean(config.RuntimeOutBufferIndex, uint64Val != 0);
                      break;
                    case DataType.DT_CY:
                    case DataType.DT_NUMERIC:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                      _outputStandardBuffer.SetDecimal(config.RuntimeOutBufferIndex, Convert.ToDecimal(uint64Val));
                      break;
                    case DataType.DT_DBDATE:
                      //Not Implemented
                      break;
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                      //Not Implemented
                      break;
                    case DataType.DT_GUID:
                      //Not Implemented
                      break;
                    case DataType.DT_I1:
                      _outputStandardBuffer.SetSByte(config.RuntimeOutBufferIndex, Convert.ToSByte(uint64Val));
                      break;
                    case DataType.DT_UI1:
                      if (uint64Val >= Byte.MinValue && uint64Val <= Byte.MaxValue) {
                        _outputStandardBuffer.SetByte(config.RuntimeOutBufferIndex, Convert.ToByte(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I2:
                      // The cast is needed because C# cannot compare a ulong with a signed operand
                      // such as a short. Casting the positive limit to ulong keeps the comparison
                      // exact.
                      if (uint64Val <= (ulong)Int16.MaxValue) {
                        _outputStandardBuffer.SetInt16(config.RuntimeOutBufferIndex, Convert.ToInt16(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I4:
                      if (uint64Val <= (ulong)Int32.MaxValue) {
                        _outputStandardBuffer.SetInt32(config.RuntimeOutBufferIndex, Convert.ToInt32(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_I8:
                      // Values up to 9223372036854775807 pass; anything above, up to
                      // UInt64.MaxValue, fails and is reported.
                      if (uint64Val <= (ulong)Int64.MaxValue) {
                        _outputStandardBuffer.SetInt64(config.RuntimeOutBufferIndex, Convert.ToInt64(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_R4:
                      _outputStandardBuffer.SetSingle(config.RuntimeOutBufferIndex, Convert.ToSingle(uint64Val));
                      break;
                    case DataType.DT_R8:
                      _outputStandardBuffer.SetDouble(config.RuntimeOutBufferIndex, Convert.ToDouble(uint64Val));
                      break;
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                      // The text can be up to 20 digits, as in "18446744073709551615", with no
                      // sign.
                      _outputStandardBuffer.SetString(config.RuntimeOutBufferIndex, uint64Val.ToString());
                      break;
                    case DataType.DT_UI2:
                      // No cast is needed here, because UInt16.MaxValue is unsigned and widens to
                      // ulong implicitly.
                      if (uint64Val <= UInt16.MaxValue) {
                        _outputStandardBuffer.SetUInt16(config.RuntimeOutBufferIndex, Convert.ToUInt16(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI4:
                      if (uint64Val <= UInt32.MaxValue) {
                        _outputStandardBuffer.SetUInt32(config.RuntimeOutBufferIndex, Convert.ToUInt32(uint64Val));
                      } else {
                        ComponentMetaData.FireError(0, ComponentMetaData.Name, 
                          "Unable to convert " + config.InDataType + " to " + config.OutDataType + " - out of range.", "", 0, out bool cancel);
                        throw new OverflowException();
                      }
                      break;
                    case DataType.DT_UI8:
                      _outputStandardBuffer.SetUInt64(config.RuntimeOutBufferIndex, uint64Val);
                      break;
                  }
                  break;
                #endregion
              }
            }
          } catch(DoesNotFitBufferException) {
            // The C# compiler requires this catch to come before the general one. A
            // DoesNotFitBufferException from SetString, including the one rethrown from the
            // boolean-to-string case, is handled under TruncationRowDisposition, not
            // ErrorRowDisposition. Ignore just leaves this catch, redirect sends the row to the
            // error output. Any other disposition throws, which ends ProcessInput for the buffer.
            switch (config.TruncationRowDisposition) {
              // Ignore writes nothing further for this column. The row stays in the standard
              // output, and the loop continues with the next column.
              case WRAPPER.DTSRowDisposition.RD_IgnoreFailure:
                break;
              case WRAPPER.DTSRowDisposition.RD_RedirectRow:
                // RedirectRow removes the row just added to the standard output and adds a copy to
                // the error output. Setting redirected makes the column loop stop at its next
                // check.
                this.RedirectRow(buffer, config);
                redirected = true;
                break;
              default:
                // The default case covers RD_FailComponent and any other value. Because the
                // exception leaves ProcessInput, the end-of-rowset step below is not reached in
                // this call.
                throw new Exception("The Replacing Data Conversion component '" + ComponentMetaData.Name + "' failed because truncation occurred, and the truncation row disposition specifies failure on truncation.");
            }
          } catch(Exception) {
            // Every exception other than DoesNotFitBufferException lands here and is handled under
            // ErrorRowDisposition. That includes FormatException and OverflowException from the
            // Convert calls and the range checks, the date parse failures, and the plain Exceptions
            // thrown by the date, DateTime and GUID length checks.
            switch (config.ErrorRowDisposition) {
              // Ignore keeps the row in the standard output with this column unconverted, and the
              // loop continues with the remaining columns.
              case WRAPPER.DTSRowDisposition.RD_IgnoreFailure:
                break;
              case WRAPPER.DTSRowDisposition.RD_RedirectRow:
                // Same redirect as in the truncation catch; the row's remaining columns are not
                // converted.
                this.RedirectRow(buffer, config);
                redirected = true;
                break;
              default:
                // RD_FailComponent and any other value end ProcessInput with this exception. Rows
                // after the failing one in this buffer are not processed, and the outputs are not
                // closed by this call.
                throw new Exception("The Replacing Data Conversion component '" + ComponentMetaData.Name + "' failed, and the error row disposition specifies failure.");
            }
          }
        }
      }
      // Only the last buffer from upstream has EndOfRowset set. Closing both outputs then tells
      // downstream components that no more rows follow, and the null check covers an error output
      // that was never primed.
      if (buffer.EndOfRowset) {
        _outputStandardBuffer.SetEndOfRowset();
        if (_errorOutputBuffer != null) {
          _errorOutputBuffer.SetEndOfRowset();
        }
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Moves the current row from the standard output to the error output, with its original
    /// values, for a failure in the column of config.
    /// </summary>
    private void RedirectRow(PipelineBuffer buffer, ColumnConversionConfig config) {
      //Remove Row from standard output
      _outputStandardBuffer.RemoveRow();
      //Add to error output
      _errorOutputBuffer.AddRow();

      //Copy columns to all configured output buffers
      foreach(var columnConfig in _runtimeConfiguration.CustomProperties.ColumnConversionConfigs) {
        // Every configured column is copied, not only the failing one. The raw indexer carries the
        // original input value over whatever its type, and its position comes from
        // RuntimeErrorBufferIndex, which PrimeOutput assigns only while the error output is
        // attached. The error info set next names the error output ID, error code 0, and the
        // failing column's input buffer index.
        _errorOutputBuffer[columnConfig.RuntimeErrorBufferIndex] = buffer[columnConfig.RuntimeInBufferIndex];
      }

      //Set the error column to the ID of the source buffer that was redirected and the column causing the problem
      _errorOutputBuffer.SetErrorInfo(_runtimeConfiguration.Outputs.Error.ID, 0,
        config.RuntimeInBufferIndex);
    }
    #endregion
  }
}

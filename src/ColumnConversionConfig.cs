/*
 * Holds one pipeline column's input metadata, the output type settings asked for it, and the
 * dispositions for errors and truncation, and judges whether that conversion can work. SetInput
 * and SetInputDataType fill the input side first. Setting any Out property then calls
 * StartConversion, which copies the input settings to the output once, applies the new value and
 * calls Validate. Validate stores a result and message that the message and icon properties read.
 * ReadXml and WriteXml carry every setting as attributes of one element, and ReadXml revalidates
 * because the result itself is not written.
 */
namespace ZalnoVia.SSIS
{
    #region Using Directives
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using System;
    using System.Drawing;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    #endregion


    /// <summary>
    /// The ColumnConversionConfig class contains the input column, the output column, and
    /// the settings we were asked to use in order to convert the input column into the output column.
    /// </summary>
    public class ColumnConversionConfig : IXmlSerializable
    {
        /// <summary>
        /// Severity levels that Validate assigns. Warning means the conversion is supported but may
        /// fail on some rows under the current dispositions. Error means the type pair is not
        /// supported, or a date, time or GUID string output is too short while truncation fails the
        /// component.
        /// </summary>
        public enum ConversionValidationResultType
        {
            /// <summary>
            /// No problem found, or no conversion is requested; Validate resets to this before it
            /// checks anything.
            /// </summary>
            Valid,
            /// <summary>
            /// The type pair is allowed, but range or length limits may raise row errors at run
            /// time.
            /// </summary>
            Warning,
            /// <summary>
            /// The type pair is rejected, or a date, time or GUID string output cannot hold the
            /// formatted value.
            /// </summary>
            Error
        }

        /// <summary>
        /// Its length of 10 is the minimum string length set for DT_DBDATE inputs and checked in
        /// Validate; its text is also chosen in the string-to-date warning message.
        /// </summary>
        public const string STRINGFORMAT_DATE = "yyyy-MM-dd";

        /// <summary>
        /// The format string we expect to see when a datetime value is converted into a string.
        /// </summary>
        public const string STRINGFORMAT_DATETIME = "yyyy-MM-ddThh:mm:ss.fff";

        // Properties
        string _columnName;
        /// <summary>
        /// Input-side settings; SetInput, SetInputDataType and ReadXml are the only code that
        /// writes them, and StartConversion copies them to the output side.
        /// </summary>
        int _inLineageID;
        DataType _inDataType;
        int _inLength;
        int _inCodePage;
        int _inPrecision;
        int _inScale;

        /// <summary>
        /// When false, the Out getters return the input values, and Validate, Converts and the icon
        /// treat the column as not converted.
        /// </summary>
        bool _wantToConvert;
        /// <summary>
        /// Output-side settings. While no conversion is requested they keep whatever they last
        /// held, since ClearConversion does not reset them.
        /// </summary>
        int _outLineageID;
        DataType _outDataType;
        int _outLength;
        int _outCodePage;
        int _outPrecision;
        int _outScale;

        /// <summary>
        /// Stored and serialized here but never read by Validate.
        /// </summary>
        int _errorLineageID;
        /// <summary>
        /// Both dispositions steer Validate. Most checks warn only when a disposition equals
        /// RD_FailComponent, so choosing ignore or redirect clears those warnings.
        /// </summary>
        DTSRowDisposition _errorRowDisposition;
        DTSRowDisposition _truncationRowDisposition;

        /// <summary>
        /// Cached outcome of the last Validate call. It is not serialized and is rebuilt by ReadXml
        /// and by most setters.
        /// </summary>
        ConversionValidationResultType _conversionValidationResult;
        string _conversionValidationMessage;
        /// <summary>
        /// Guards the one-time loading of the four icon bitmaps done in ConversionValidationIcon.
        /// </summary>
        bool _iconsLoaded;
        Bitmap _iconNotApplicable;
        Bitmap _iconWarning;
        Bitmap _iconError;
        Bitmap _iconValid;

        /// <summary>
        /// Buffer column positions. Nothing in this class reads them; other code sets and reads
        /// them through the Runtime properties.
        /// </summary>
        int _runtimeInBufferIndex;
        int _runtimeOutBufferIndex;
        int _runtimeErrorBufferIndex;

        /// <summary>
        /// Initialize a new instance of the ColumnConversionConfig class.
        /// </summary>
        public ColumnConversionConfig()
        {
            // Starting unconverted makes every Out getter mirror the input until a conversion is
            // started.
            _wantToConvert = false;
            // Both dispositions begin at RD_FailComponent, which is the setting under which
            // Validate raises most warnings.
            _errorRowDisposition = DTSRowDisposition.RD_FailComponent;
            _truncationRowDisposition = DTSRowDisposition.RD_FailComponent;

            // The message stays null; ConversionValidationMessage returns "Valid" without reading
            // it while the result is Valid.
            _conversionValidationResult = ConversionValidationResultType.Valid;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The name of the column 
        /// </summary>
        public string ColumnName
        {
            get
            {
                // Null until SetInput or ReadXml supplies a name; Validate builds several messages
                // from it.
                return _columnName;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The LineageID of the column that we want to convert.
        /// </summary>
        public int InLineageID
        {
            get
            {
                return _inLineageID;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The data type of the column that we want to convert.
        /// </summary>
        public DataType InDataType
        {
            get
            {
                return _inDataType;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The length of the column that we want to convert.
        /// </summary>
        public int InLength
        {
            get
            {
                return _inLength;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The code page of the column that we want to convert.
        /// </summary>
        public int InCodePage
        {
            get
            {
                return _inCodePage;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The precision of the column that we want to convert.
        /// </summary>
        public int InPrecision
        {
            get
            {
                return _inPrecision;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The scale of the column that we want to convert.
        /// </summary>
        public int InScale
        {
            get
            {
                return _inScale;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Whether a conversion has been requested for this column.
        /// Setting it starts or clears the conversion.
        /// </summary>
        public bool WantToConvert
        {
            get
            {
                return _wantToConvert;
            }
            set
            {
                // A true value calls StartConversion, which copies input to output only if no
                // conversion was active. A false value only lowers the flag and keeps the output
                // values. Neither path calls Validate, so the stored result stays as the last
                // validation left it.
                if (value)
                {
                    StartConversion();
                }
                else
                {
                    ClearConversion();
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// We convert the column if output data type is not equal to the input data type.
        /// If the data types are equal, but the other values are not then we still convert.
        /// </summary>
        public bool Converts
        {
            get
            {
                // A column that is not flagged for conversion never counts as converting, whatever
                // the output fields hold.
                if (!_wantToConvert)
                {
                    return false;
                }
                else
                {
                    // True when any one of the five attributes differs. Right after
                    // StartConversion all five match the input, so this is false until a setter
                    // changes one; for example an input DT_I4 set to output DT_STR gives true.
                    return
                        (_inDataType != _outDataType
                            || _inLength != _outLength
                            || _inCodePage != _outCodePage
                            || _inPrecision != _outPrecision
                            || _inScale != _outScale);
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The LineageID of the converted column
        /// </summary>
        public int OutLineageID
        {
            get
            {
                // Stored whether or not a conversion is active; setting it neither starts a
                // conversion nor revalidates.
                return _outLineageID;
            }
            set
            {
                _outLineageID = value;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The data type that we want to convert to.
        /// </summary>
        public DataType OutDataType
        {
            get
            {
                // Mirrors the input type when no conversion is requested, so callers can read the
                // effective output type in both states.
                if (_wantToConvert)
                {
                    return _outDataType;
                }
                else
                {
                    return _inDataType;
                }
            }
            set
            {
                // Must come before the assignment: on the first set it copies the input into every
                // output field, and the code below then overwrites the type and resets the rest.
                StartConversion();
                // The lines below derive length and code page from the new type, so any earlier
                // OutLength or OutCodePage is replaced whenever the type is set.
                _outDataType = value;

                // Reset other outbound type information
                _outLength = 0;
                // Precision and scale stay 0 for every output type, because no branch below sets
                // them.
                _outCodePage = 0;
                _outPrecision = 0;
                _outScale = 0;

                // Only string outputs get a derived length; every other output type keeps length
                // and code page at 0.
                switch (_outDataType)
                {
                    case DataType.DT_STR:
                        // Out length cannot be less than 1.
                        _outLength = Math.Max(1, _inLength);

                        // The input's code page carries over to the DT_STR output. When the input
                        // has none (0, as for numeric or DT_WSTR inputs), code page 1252 is used.
                        _outCodePage = _inCodePage;
                        if (_outCodePage == 0)
                        {
                            _outCodePage = 1252;
                        }

                        // Raises the length to the widest text the input type can produce, so a
                        // new string output starts without the truncation warning in Validate.
                        // Types not listed keep Max(1, input length).
                        switch (_inDataType)
                        {
                            case DataType.DT_BOOL:
                                // bool.FalseString is "False", so the length is at least 5, the
                                // same minimum that Validate checks for boolean inputs.
                                _outLength = Math.Max((bool.FalseString.Length), _outLength);
                                break;
                            case DataType.DT_DBDATE:
                                // At least 10 characters, the length of the yyyy-MM-dd format.
                                _outLength = Math.Max((STRINGFORMAT_DATE.Length), _outLength);
                                break;
                            case DataType.DT_DATE:
                            case DataType.DT_DBTIMESTAMP:
                                // At least 24, which meets the 23-character STRINGFORMAT_DATETIME
                                // length that Validate requires for date and time inputs.
                                _outLength = Math.Max(24, _outLength);
                                break;
                            case DataType.DT_I1:
                                // The minimum value is used because its minus sign makes it the
                                // longest text: "-128" gives 4.
                                _outLength = Math.Max((sbyte.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I2:
                                _outLength = Math.Max((short.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I4:
                                // "-2147483648" gives 11, which also matches the suggested size
                                // Validate compares against for DT_I4.
                                _outLength = Math.Max((int.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I8:
                                // long.MinValue text is 20 characters and one more is added,
                                // giving 21.
                                _outLength = Math.Max((long.MinValue.ToString().Length + 1), _outLength);
                                break;
                            case DataType.DT_UI1:
                                _outLength = Math.Max((byte.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI2:
                                _outLength = Math.Max((ushort.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI4:
                                _outLength = Math.Max((uint.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI8:
                                // Unsigned types use their maximum value instead: ulong.MaxValue
                                // text is 20 characters.
                                _outLength = Math.Max((ulong.MaxValue.ToString().Length), _outLength);
                                break;
                            default:
                                break;
                        }
                        break;
                    case DataType.DT_WSTR:
                        // Out length cannot be less than 1.
                        _outLength = Math.Max(1, _inLength);

                        switch (_inDataType)
                        {
                            case DataType.DT_BOOL:
                                _outLength = Math.Max((bool.FalseString.Length), _outLength);
                                break;
                            case DataType.DT_DBDATE:
                                _outLength = Math.Max((STRINGFORMAT_DATE.Length), _outLength);
                                break;
                            case DataType.DT_DATE:
                            case DataType.DT_DBTIMESTAMP:
                                _outLength = Math.Max(24, _outLength);
                                break;
                            case DataType.DT_I1:
                                _outLength = Math.Max((sbyte.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I2:
                                _outLength = Math.Max((short.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I4:
                                _outLength = Math.Max((int.MinValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_I8:
                                _outLength = Math.Max((long.MinValue.ToString().Length + 1), _outLength);
                                break;
                            case DataType.DT_UI1:
                                _outLength = Math.Max((byte.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI2:
                                _outLength = Math.Max((ushort.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI4:
                                _outLength = Math.Max((uint.MaxValue.ToString().Length), _outLength);
                                break;
                            case DataType.DT_UI8:
                                _outLength = Math.Max((ulong.MaxValue.ToString().Length), _outLength);
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }

                // Revalidates against the newly derived length, so the result reflects both the
                // type and its default size.
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The length of the converted column
        /// </summary>
        public int OutLength
        {
            get
            {
                // When not converting this reports the input length, even if an earlier conversion
                // left a different output length stored.
                if (_wantToConvert)
                {
                    return _outLength;
                }
                else
                {
                    return _inLength;
                }
            }
            set
            {
                // Starting first keeps a length set on an unconverted column from being
                // overwritten by the input copy; Validate then checks the new length against the
                // type pair.
                StartConversion();
                _outLength = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The code page of the converted column
        /// </summary>
        public int OutCodePage
        {
            get
            {
                // Validate never reads the code page, so changing it can start a conversion but
                // cannot change the result.
                if (_wantToConvert)
                {
                    return _outCodePage;
                }
                else
                {
                    return _inCodePage;
                }
            }
            set
            {
                StartConversion();
                _outCodePage = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The precision of the converted column
        /// </summary>
        public int OutPrecision
        {
            get
            {
                // Like code page, precision is not checked by Validate; it only affects whether
                // Converts reports true.
                if (_wantToConvert)
                {
                    return _outPrecision;
                }
                else
                {
                    return _inPrecision;
                }
            }
            set
            {
                StartConversion();
                _outPrecision = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The scale of the converted column
        /// </summary>
        public int OutScale
        {
            get
            {
                // Scale is also ignored by Validate and only counts in the Converts comparison.
                if (_wantToConvert)
                {
                    return _outScale;
                }
                else
                {
                    return _inScale;
                }
            }
            set
            {
                StartConversion();
                _outScale = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The LineageID of the error column
        /// </summary>
        public int ErrorLineageID
        {
            get
            {
                // Written only through this property and ReadXml.
                return _errorLineageID;
            }
            set
            {
                _errorLineageID = value;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Specifies what to do if an error is encountered
        /// </summary>
        public DTSRowDisposition ErrorRowDisposition
        {
            get
            {
                return _errorRowDisposition;
            }
            set
            {
                // Revalidated because many checks in Validate warn only while this equals
                // RD_FailComponent.
                _errorRowDisposition = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Specifies what to do if truncation is encountered
        /// </summary>
        public DTSRowDisposition TruncationRowDisposition
        {
            get
            {
                return _truncationRowDisposition;
            }
            set
            {
                // Truncation checks in Validate depend on this value, so the result is recomputed
                // right away.
                _truncationRowDisposition = value;
                Validate();
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Determine whether the proposed data conversion is valid
        /// </summary>
        public ConversionValidationResultType ConversionValidationResult
        {
            get
            {
                // Reflects the last Validate call. Setting WantToConvert or SetInputDataType does
                // not refresh it.
                return _conversionValidationResult;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Details if the proposed data conversion is valid or not
        /// </summary>
        public string ConversionValidationMessage
        {
            get
            {
                // A fixed word is returned, since the stored message is null after a clean
                // validation.
                if (_conversionValidationResult == ConversionValidationResultType.Valid)
                {
                    return "Valid";
                }
                else
                {
                    // Prefixes the enum name, for example "Warning - " followed by the text
                    // Validate built.
                    return Enum.GetName(typeof(ConversionValidationResultType), _conversionValidationResult) + " - " + _conversionValidationMessage;
                }
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Get the bitmap associated with the conversion result
        /// </summary>
        public Bitmap ConversionValidationIcon
        {
            get
            {

                // The four bitmaps are built once per instance on first access and cached.
                // Icon(Type, string) looks each name up as a resource in the assembly of this
                // object's type.
                if (!this._iconsLoaded)
                {
                    // The not-applicable bitmap is loaded up front with the rest, even though only
                    // one icon is returned per call.
                    _iconNotApplicable = new Icon(this.GetType(), "ConversionNotApplicable.ico").ToBitmap();
                    _iconWarning = new Icon(this.GetType(), "ConversionWarning.ico").ToBitmap();
                    _iconError = new Icon(this.GetType(), "ConversionError.ico").ToBitmap();
                    _iconValid = new Icon(this.GetType(), "ConversionValid.ico").ToBitmap();
                    _iconsLoaded = true;
                }

                // The severity icon applies only while a conversion is requested. A result value
                // outside the three known ones falls through to the error icon.
                if (this.WantToConvert)
                {
                    switch (_conversionValidationResult)
                    {
                        case ConversionValidationResultType.Valid:
                            return _iconValid;
                        case ConversionValidationResultType.Warning:
                            return _iconWarning;
                        case ConversionValidationResultType.Error:
                        default:
                            return _iconError;
                    }
                }
                // An unconverted column shows this icon whatever result is stored.
                return _iconNotApplicable;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The ordinal index of this input column in the run-time buffer.
        /// This is set at run-time via PreExecute.
        /// </summary>
        public int RuntimeInBufferIndex
        {
            get
            {
                // A plain store with no checks; this class does not use it itself.
                return _runtimeInBufferIndex;
            }
            set
            {
                _runtimeInBufferIndex = value;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The ordinal index of the output column in the run-time buffer.
        /// This is set at run-time via PreExecute.
        /// </summary>
        public int RuntimeOutBufferIndex
        {
            get
            {
                return _runtimeOutBufferIndex;
            }
            set
            {
                _runtimeOutBufferIndex = value;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// The ordinal index of the error output column in the run-time buffer.
        /// This is set at run-time via PreExecute.
        /// </summary>
        public int RuntimeErrorBufferIndex
        {
            get
            {
                return _runtimeErrorBufferIndex;
            }
            set
            {
                _runtimeErrorBufferIndex = value;
            }
        }

        //// Public Methods

        //----------------------------------------------------------------------
        /// <summary>
        /// Reset the input column
        /// </summary>
        public void SetInput(int inLineageID, string inColumnName)
        {
            // Sets the lineage and name only; type details come from SetInputDataType, and neither
            // call triggers validation.
            _inLineageID = inLineageID;
            _columnName = inColumnName;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Reset the input column
        /// </summary>
        public void SetInputDataType(DataType inDataType, int inLength, int inCodePage, int inPrecision, int inScale)
        {
            // Replaces the input description without touching output fields or revalidating.
            // Calling it after a conversion has started leaves the earlier copied output values
            // and the stale result in place.
            _inDataType = inDataType;
            _inLength = inLength;
            _inCodePage = inCodePage;
            _inPrecision = inPrecision;
            _inScale = inScale;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Clear the conversion, we do not want to convert
        /// </summary>
        public void ClearConversion()
        {
            // Only lowers the flag. Output values survive, but the next StartConversion overwrites
            // them with the input values.
            _wantToConvert = false;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Start a conversion.  The Output defaults to the Input.
        /// </summary>
        public void StartConversion()
        {
            // Idempotent: the copy runs only on the transition from not converting to converting,
            // so repeated setter calls do not undo earlier output changes.
            if (!_wantToConvert)
            {
                _wantToConvert = true;
                _outDataType = _inDataType;
                _outLength = _inLength;
                _outCodePage = _inCodePage;
                _outPrecision = _inPrecision;
                _outScale = _inScale;
            }
        }

        //// Private Methods

        /// <summary>
        /// Validate the proposed conversion
        /// (The logic in this procedure was built by referring to the conversion mappings available 
        /// at http://msdn2.microsoft.com/en-us/library/ms141030.aspx#DataConvTbl )
        /// </summary>
        void Validate()
        {
            // Each run starts from a clean Valid state. Exactly one branch below may set a Warning
            // or Error, so a result never mixes checks.
            _conversionValidationResult = ConversionValidationResultType.Valid;
            _conversionValidationMessage = null;

            // Nothing is checked without a requested conversion, so an unconverted column always
            // validates as Valid.
            if (_wantToConvert)
            {
                // Per-type reference sizes filled in by the integral and real branches. Suggested
                // sizes are text lengths; max sizes rank how wide a range each type holds.
                int inSuggestedStringSize = 0;
                int inMaxSize = 0;
                int outSuggestedStringSize = 0;
                int outMaxSize = 0;
                // Dispatches on the input type group, then on the output type. Input types with no
                // case here fall to the default at the end and stay Valid.
                switch (_inDataType)
                {
                    case DataType.DT_BOOL:
                        #region boolean input

                        // Boolean input can go to any numeric type without a check; only string
                        // outputs get a length test, and other targets are rejected.
                        switch (_outDataType)
                        {
                            case DataType.DT_I2:
                            case DataType.DT_I4:
                            case DataType.DT_R4:
                            case DataType.DT_R8:
                            case DataType.DT_CY:
                            case DataType.DT_BOOL:
                            case DataType.DT_DECIMAL:
                            case DataType.DT_I1:
                            case DataType.DT_UI1:
                            case DataType.DT_UI2:
                            case DataType.DT_UI4:
                            case DataType.DT_I8:
                            case DataType.DT_UI8:
                            case DataType.DT_FILETIME:
                            case DataType.DT_NUMERIC:
                                break;
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // The length must hold "False", 5 characters. The test warns
                                // whenever truncation is not ignored, so RD_RedirectRow also
                                // warns. Example: DT_STR of length 3 with RD_FailComponent gives 3
                                // < 5, so Warning.
                                if (_outLength < bool.FalseString.Length && _truncationRowDisposition != DTSRowDisposition.RD_IgnoreFailure)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = _columnName + " only has "
                                        + _outLength.ToString() + " characters defined for converting a "
                                        + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " to a "
                                        + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + ".  This conversion requires 5 characters (to allow conversion into 'True' and 'False'"
                                        + ", and may result in truncation"
                                        + ".  Either increase the size of the converted " + DtsDataTypes.GetDataTypeDescriptionStruct(this._outDataType).GeneralName + ""
                                        + ", or set the Truncation Behaviour to Ignore.";
                                }
                                break;
                                #endregion
                            default: // conversion not allowed

                                // Any output type not named above for a boolean input is rejected,
                                // for example DT_DATE or DT_GUID.
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_CY:
                    case DataType.DT_DECIMAL:
                    case DataType.DT_FILETIME:
                    case DataType.DT_NUMERIC:
                        #region currency + decimal input

                        // Currency, decimal, file-time and numeric inputs convert among themselves
                        // and to boolean freely. Integer and real targets warn about range, and
                        // string targets are checked by length.
                        switch (_outDataType)
                        {
                            case DataType.DT_CY:
                            case DataType.DT_BOOL:
                            case DataType.DT_DECIMAL:
                            case DataType.DT_FILETIME:
                            case DataType.DT_NUMERIC:
                                break;
                            case DataType.DT_I2:
                            case DataType.DT_I4:
                            case DataType.DT_R4:
                            case DataType.DT_R8:
                            case DataType.DT_I1:
                            case DataType.DT_UI1:
                            case DataType.DT_UI2:
                            case DataType.DT_UI4:
                            case DataType.DT_I8:
                            case DataType.DT_UI8:
                                #region numeric output
                                // Range is not checked here; any integer or real target warns
                                // whenever errors fail the component, because it may be narrower
                                // than the input type.
                                if (_errorRowDisposition == DTSRowDisposition.RD_FailComponent)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " support a larger range of values than " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " - you may experience 'out of range' errors.";
                                }
                                break;
                                #endregion
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // Compares the declared input length with the output length.
                                // Example: input length 10 to a string of 8 warns, but 8 to 10
                                // does not.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && _inLength > _outLength)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " is specified with " + _inLength.ToString() + " digits.  Converting to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " with a length of " + _outLength.ToString() + " may result in truncation errors.";
                                }
                                break;
                                #endregion
                            // Targets such as date types or GUID are not supported from these
                            // inputs.
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_DBDATE:
                        #region date input

                        // A date converts to the other date and time types without checks. String
                        // outputs need room for yyyy-MM-dd, and any other target is an error.
                        switch (_outDataType)
                        {
                            case DataType.DT_DATE:
                            case DataType.DT_DBDATE:
                            case DataType.DT_DBTIMESTAMP:
                                break;
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // An Error rather than a Warning. Example: output length 8 is less
                                // than 10 and fails, while length 10 passes. It only applies while
                                // truncation fails the component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && _outLength < STRINGFORMAT_DATE.Length)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Error;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " are converted to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " using a 'yyyy-MM-dd' format.  The output column length of " + _outLength.ToString() + " is insufficient.";
                                }
                                break;
                                #endregion
                            default: // conversion not allowed

                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_DATE:
                    case DataType.DT_DBTIMESTAMP:
                        #region date + time input
                        // Date-and-time inputs follow the same rules as DT_DBDATE, but the string
                        // check uses the longer datetime format.
                        switch (_outDataType)
                        {
                            case DataType.DT_DATE:
                            case DataType.DT_DBDATE:
                            case DataType.DT_DBTIMESTAMP:
                                break;
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // STRINGFORMAT_DATETIME is 23 characters, so an output length of
                                // 22 or less is an Error while truncation fails the component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && _outLength < STRINGFORMAT_DATETIME.Length)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Error;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " are converted to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " using a 'yyyy-MM-ddThh:mm:ss.fff' format.  The output column length of " + _outLength.ToString() + " is insufficient.";
                                }
                                break;
                                #endregion
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_GUID:
                        #region guid input
                        // A GUID can only stay a GUID or become a string.
                        switch (_outDataType)
                        {
                            case DataType.DT_GUID:
                                break;
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // A new GUID's default text form is 36 characters (32 hex digits
                                // and 4 hyphens), so any length below 36 is an Error while
                                // truncation fails the component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && _outLength < Guid.NewGuid().ToString().Length)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Error;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " converted to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " require " + Guid.NewGuid().ToString().Length.ToString() + " characters.  The output column length of " + _outLength.ToString() + " is insufficient.";
                                }
                                break;
                                #endregion
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_I1:
                    case DataType.DT_I2:
                    case DataType.DT_I4:
                    case DataType.DT_I8:
                    case DataType.DT_UI1:
                    case DataType.DT_UI2:
                    case DataType.DT_UI4:
                    case DataType.DT_UI8:
                        #region integral input

                        // Records reference sizes for the input type before the output switch.
                        // Suggested sizes are the longest decimal text the type can produce. Max
                        // sizes go up by one from each signed type to its unsigned partner.
                        switch (_inDataType)
                        {
                            case DataType.DT_I1:
                                inSuggestedStringSize = sbyte.MinValue.ToString().Length;
                                // The paired values 7/8, 15/16, 31/32 and 63/64 let the output
                                // check below compare input and output types of any signedness.
                                inMaxSize = 7;
                                break;
                            case DataType.DT_UI1:
                                inSuggestedStringSize = byte.MaxValue.ToString().Length;
                                inMaxSize = 8;
                                break;
                            case DataType.DT_I2:
                                inSuggestedStringSize = short.MinValue.ToString().Length;
                                inMaxSize = 15;
                                break;
                            case DataType.DT_UI2:
                                inSuggestedStringSize = ushort.MaxValue.ToString().Length;
                                inMaxSize = 16;
                                break;
                            case DataType.DT_I4:
                                inSuggestedStringSize = int.MinValue.ToString().Length;
                                inMaxSize = 31;
                                break;
                            case DataType.DT_UI4:
                                inSuggestedStringSize = uint.MaxValue.ToString().Length;
                                inMaxSize = 32;
                                break;
                            case DataType.DT_I8:
                                inSuggestedStringSize = long.MinValue.ToString().Length;
                                inMaxSize = 63;
                                break;
                            case DataType.DT_UI8:
                                inSuggestedStringSize = ulong.MaxValue.ToString().Length;
                                inMaxSize = 64;
                                break;
                            default:
                                break;
                        }

                        // Integer input converts freely to real, currency, boolean, decimal,
                        // file-time and numeric types. Integer targets are compared by range,
                        // string targets by length, and anything else is rejected.
                        switch (_outDataType)
                        {
                            case DataType.DT_R4:
                            case DataType.DT_R8:
                            case DataType.DT_CY:
                            case DataType.DT_BOOL:
                            case DataType.DT_DECIMAL:
                            case DataType.DT_FILETIME:
                            case DataType.DT_NUMERIC:
                                break;
                            case DataType.DT_I1:
                            case DataType.DT_I2:
                            case DataType.DT_I4:
                            case DataType.DT_I8:
                            case DataType.DT_UI1:
                            case DataType.DT_UI2:
                            case DataType.DT_UI4:
                            case DataType.DT_UI8:
                                #region integral output
                                // Looks up the output's reference sizes in the same scheme as the
                                // input switch. Only the max size is used by the check that
                                // follows.
                                switch (_outDataType)
                                {
                                    case DataType.DT_I1:
                                        outSuggestedStringSize = byte.MaxValue.ToString().Length;
                                        outMaxSize = 7;
                                        break;
                                    case DataType.DT_UI1:
                                        outSuggestedStringSize = byte.MaxValue.ToString().Length;
                                        outMaxSize = 8;
                                        break;
                                    case DataType.DT_I2:
                                        outSuggestedStringSize = short.MinValue.ToString().Length;
                                        outMaxSize = 15;
                                        break;
                                    case DataType.DT_UI2:
                                        outSuggestedStringSize = ushort.MaxValue.ToString().Length;
                                        outMaxSize = 16;
                                        break;
                                    case DataType.DT_I4:
                                        outSuggestedStringSize = int.MinValue.ToString().Length;
                                        outMaxSize = 31;
                                        break;
                                    case DataType.DT_UI4:
                                        outSuggestedStringSize = uint.MaxValue.ToString().Length;
                                        outMaxSize = 32;
                                        break;
                                    case DataType.DT_I8:
                                        outSuggestedStringSize = long.MinValue.ToString().Length;
                                        outMaxSize = 63;
                                        break;
                                    case DataType.DT_UI8:
                                        outSuggestedStringSize = ulong.MaxValue.ToString().Length;
                                        outMaxSize = 64;
                                        break;
                                    default:
                                        break;
                                }
                                // Warns when the input ranks wider than the output. Example: DT_I4
                                // (31) to DT_I2 (15) warns, DT_I2 to DT_I4 does not, and DT_UI1
                                // (8) to DT_I1 (7) warns.
                                if (_errorRowDisposition == DTSRowDisposition.RD_FailComponent && inMaxSize > outMaxSize)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " support a larger range of values than " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " - you may experience 'out of range' truncation errors.";
                                }
                                break;
                                #endregion
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // Compares the input's longest decimal text with the output
                                // length. Example: DT_I4 needs 11 characters, so a string length
                                // of 10 warns while truncation fails the component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && inSuggestedStringSize > _outLength)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " can represent values that occupy up to " + inSuggestedStringSize.ToString() + " digits."
                                        + "  Converting to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " with a length of " + _outLength.ToString () + " may result in truncation errors.";
                                }
                                break;
                                #endregion
                            // Date, time and GUID targets are not supported from integer inputs.
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_R4:
                    case DataType.DT_R8:
                        #region real input

                        // R4 and R8 are ranked 32 and 64 on the same scale used for integers. No
                        // suggested string size is set for them.
                        if (_inDataType == DataType.DT_R4)
                        {
                            inMaxSize = 32;
                        }
                        else
                        {
                            inMaxSize = 64;
                        }

                        // Small integer targets and the decimal-style types pass without a check
                        // here. Only 32- and 64-bit integers are compared by rank, and strings by
                        // length.
                        switch (_outDataType)
                        {
                            case DataType.DT_I2:
                            case DataType.DT_CY:
                            case DataType.DT_BOOL:
                            case DataType.DT_DECIMAL:
                            case DataType.DT_I1:
                            case DataType.DT_UI1:
                            case DataType.DT_UI2:
                            case DataType.DT_FILETIME:
                            case DataType.DT_NUMERIC:
                            case DataType.DT_R4:
                            case DataType.DT_R8:
                                break;
                            case DataType.DT_I4:
                            case DataType.DT_UI4:
                            case DataType.DT_I8:
                            case DataType.DT_UI8:
                                #region integral output
                                // Only the four wider integer types reach this switch, so its
                                // other cases are not needed.
                                switch (_outDataType)
                                {
                                    case DataType.DT_I4:
                                        outSuggestedStringSize = int.MinValue.ToString().Length;
                                        outMaxSize = 31;
                                        break;
                                    case DataType.DT_UI4:
                                        outSuggestedStringSize = uint.MaxValue.ToString().Length;
                                        outMaxSize = 32;
                                        break;
                                    case DataType.DT_I8:
                                        outSuggestedStringSize = long.MinValue.ToString().Length;
                                        outMaxSize = 63;
                                        break;
                                    case DataType.DT_UI8:
                                        outSuggestedStringSize = ulong.MaxValue.ToString().Length;
                                        outMaxSize = 64;
                                        break;
                                    default:
                                        break;
                                }
                                // Example: DT_R8 (64) to DT_I8 (63) warns and DT_R4 (32) to DT_I4
                                // (31) warns, while DT_R4 to DT_UI4 (32) does not, since 32 is not
                                // greater than 32.
                                if (_errorRowDisposition == DTSRowDisposition.RD_FailComponent && inMaxSize > outMaxSize)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " support a larger range of values than " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " - you may experience 'out of range' truncation errors.";
                                }
                                break;
                                #endregion
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output
                                // Uses the same test as integer inputs, comparing the suggested
                                // size with the output length while truncation fails the
                                // component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && inSuggestedStringSize > _outLength)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " can represent values that occupy up to " + inSuggestedStringSize.ToString() + " digits."
                                        + "  Converting to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " with a length of " + _outLength.ToString() + " may result in truncation errors.";
                                }
                                break;
                                #endregion
                            // Date, time and GUID targets are rejected for real inputs.
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }
                        break;
                    #endregion
                    case DataType.DT_STR:
                    case DataType.DT_WSTR:
                        #region string input

                        // String input may become almost any type. Date and numeric targets warn
                        // about parsing only when errors fail the component, string targets
                        // compare lengths, and other targets such as DT_GUID are rejected.
                        switch (_outDataType)
                        {
                            case DataType.DT_CY:
                            case DataType.DT_BOOL:
                            case DataType.DT_DECIMAL:
                            case DataType.DT_FILETIME:
                            case DataType.DT_NUMERIC:
                                break;
                            case DataType.DT_DATE:
                            case DataType.DT_DBDATE:
                            case DataType.DT_DBTIMESTAMP:
                                #region date + time output
                                // A warning is raised whatever the string length, because the
                                // format of the text cannot be checked here. It is skipped when
                                // errors are ignored or redirected.
                                if (_errorRowDisposition == DTSRowDisposition.RD_FailComponent)
                                {
                                    // DT_DBDATE targets quote the date-only format in the message;
                                    // the other date targets quote the longer datetime format.
                                    string stringDateFormat = STRINGFORMAT_DATETIME;
                                    if (_outDataType == DataType.DT_DBDATE)
                                    {
                                        stringDateFormat = STRINGFORMAT_DATE;
                                    }

                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " should be formatted " + stringDateFormat
                                        + " in order to assure an unambiguous conversion to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + ".";
                                }
                                break;
                                #endregion
                            case DataType.DT_I1:
                            case DataType.DT_I2:
                            case DataType.DT_I4:
                            case DataType.DT_I8:
                            case DataType.DT_UI1:
                            case DataType.DT_UI2:
                            case DataType.DT_UI4:
                            case DataType.DT_UI8:
                            case DataType.DT_R4:
                            case DataType.DT_R8:
                                #region numeric output

                                // Sizes each numeric target by the length of its widest value as
                                // text, for comparison with the incoming string length.
                                switch (_outDataType)
                                {
                                    case DataType.DT_I1:
                                        outSuggestedStringSize = byte.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_UI1:
                                        outSuggestedStringSize = byte.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_I2:
                                        outSuggestedStringSize = short.MinValue.ToString().Length;
                                        break;
                                    case DataType.DT_UI2:
                                        outSuggestedStringSize = ushort.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_I4:
                                        outSuggestedStringSize = int.MinValue.ToString().Length;
                                        break;
                                    case DataType.DT_UI4:
                                        outSuggestedStringSize = uint.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_I8:
                                        outSuggestedStringSize = long.MinValue.ToString().Length;
                                        break;
                                    case DataType.DT_UI8:
                                        outSuggestedStringSize = ulong.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_R4:
                                        // Real types use the length of their maximum value's
                                        // default ToString output, which depends on the runtime's
                                        // formatting.
                                        outSuggestedStringSize = float.MaxValue.ToString().Length;
                                        break;
                                    case DataType.DT_R8:
                                        outSuggestedStringSize = double.MaxValue.ToString().Length;
                                        break;
                                    default:
                                        break;
                                }
                                // Warns when the string could hold at least as many characters as
                                // the target's widest value. Example: DT_I4 has size 11, so a
                                // string of length 11 warns and length 10 does not.
                                if (_errorRowDisposition == DTSRowDisposition.RD_FailComponent && _inLength >= outSuggestedStringSize)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " can contain values with up to " + outSuggestedStringSize.ToString() + " digits. Converting a " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " with " + _inLength.ToString() + " characters may result in an out of bounds error.";
                                }
                                break;
                                #endregion
                            case DataType.DT_WSTR:
                            case DataType.DT_STR:
                                #region string output

                                // Plain length comparison, for example a 50-character input into a
                                // 20-character output warns while truncation fails the component.
                                if (_truncationRowDisposition == DTSRowDisposition.RD_FailComponent && _inLength > _outLength)
                                {
                                    _conversionValidationResult = ConversionValidationResultType.Warning;
                                    _conversionValidationMessage = DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName
                                        + " is specified with " + _inLength.ToString() + " digits.  Converting to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName
                                        + " with a length of " + _outLength.ToString() + " may result in truncation errors.";
                                }
                                break;
                                #endregion
                            // Targets not listed above, for example DT_GUID, are rejected for
                            // string inputs.
                            default: // conversion not allowed
                                _conversionValidationResult = ConversionValidationResultType.Error;
                                _conversionValidationMessage = "Conversion from " + DtsDataTypes.GetDataTypeDescriptionStruct(_inDataType).GeneralName + " to " + DtsDataTypes.GetDataTypeDescriptionStruct(_outDataType).GeneralName + " is not supported.";
                                break;
                        }

                        break;
                    #endregion
                    // Input types with no case here, such as DT_GUID targets from unlisted types
                    // or binary inputs, leave the result Valid.
                    default:
                        break;
                }
            }
        }

        #region Implementation of IXmlSerializable

        //----------------------------------------------------------------------
        /// <summary>
        /// Get the full XSD / Schema for the column conversion configuration.
        /// Not supported.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // No schema is offered; returning null is the usual answer for IXmlSerializable.
            return null;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Read a column conversion configuration
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // The subtree reader is confined to the current element, so the loop below cannot read
            // past it into sibling elements.
            using (XmlReader subReader = reader.ReadSubtree())
            {
                // Reads node by node until the subtree ends. Any element whose local name equals
                // this object's runtime type name is taken as the settings element.
                while (subReader.ReadState != ReadState.EndOfFile)
                {
                    subReader.Read();
                    XmlNodeType subReaderNodeType = subReader.MoveToContent();
                    // If such an element occurs more than once, the last one read supplies the
                    // values.
                    if (subReaderNodeType == XmlNodeType.Element && subReader.LocalName == GetType().Name)
                    {
                        // Convert.ToInt32 returns 0 for a missing attribute, so absent numeric
                        // attributes read as 0 and do not throw.
                        _inLineageID = Convert.ToInt32(subReader["InLineageID"]);
                        _columnName = subReader["InColumnName"];
                        // Enum.Parse throws on a missing or unknown name, so InDataType and
                        // OutDataType must be present and valid.
                        _inDataType = (DataType)Enum.Parse(typeof(DataType), subReader["InDataType"]);
                        _inLength = Convert.ToInt32(subReader["InLength"]);
                        _inCodePage = Convert.ToInt32(subReader["InCodePage"]);
                        _inPrecision = Convert.ToInt32(subReader["InPrecision"]);
                        _inScale = Convert.ToInt32(subReader["InScale"]);
                        // Convert.ToBoolean accepts the "True" or "False" text that WriteXml
                        // produces, and a missing attribute reads as false.
                        _wantToConvert = Convert.ToBoolean(subReader["WantToConvert"]);
                        _outLineageID = Convert.ToInt32(subReader["OutLineageID"]);
                        _outDataType = (DataType)Enum.Parse(typeof(DataType), subReader["OutDataType"]);
                        _outLength = Convert.ToInt32(subReader["OutLength"]);
                        _outCodePage = Convert.ToInt32(subReader["OutCodePage"]);
                        _outPrecision = Convert.ToInt32(subReader["OutPrecision"]);
                        _outScale = Convert.ToInt32(subReader["OutScale"]);
                        _errorLineageID = Convert.ToInt32(subReader["ErrorLineageID"]);
                        // The dispositions are optional; when either is absent the constructor's
                        // RD_FailComponent default is kept.
                        if (subReader["ErrorRowDisposition"] != null)
                        {
                            _errorRowDisposition = (DTSRowDisposition)Enum.Parse(typeof(DTSRowDisposition), subReader["ErrorRowDisposition"]);
                        }
                        if (subReader["TruncationRowDisposition"] != null)
                        {
                            _truncationRowDisposition = (DTSRowDisposition)Enum.Parse(typeof(DTSRowDisposition), subReader["TruncationRowDisposition"]);
                        }
                    }
                }
            }

            // Skip reader
            reader.Read();
            // Runs after every field is loaded, because the result and message are not stored in
            // the XML and must be rebuilt from the restored settings.
            Validate();
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Write a column conversion configuration to an Xml writer
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Writes attributes only, onto the element the caller has already opened. The names
            // match those that ReadXml reads.
            writer.WriteAttributeString("InLineageID", _inLineageID.ToString());
            writer.WriteAttributeString("InColumnName", _columnName);
            writer.WriteAttributeString("InDataType", Enum.GetName(typeof(DataType), _inDataType));
            writer.WriteAttributeString("InLength", _inLength.ToString());
            writer.WriteAttributeString("InCodePage", _inCodePage.ToString());
            writer.WriteAttributeString("InPrecision", _inPrecision.ToString());
            writer.WriteAttributeString("InScale", _inScale.ToString());
            // The flag is written as "True" or "False", which ReadXml reads back with
            // Convert.ToBoolean.
            writer.WriteAttributeString("WantToConvert", _wantToConvert.ToString());
            writer.WriteAttributeString("OutLineageID", _outLineageID.ToString());
            writer.WriteAttributeString("OutDataType", Enum.GetName(typeof(DataType), _outDataType));
            writer.WriteAttributeString("OutLength", _outLength.ToString());
            writer.WriteAttributeString("OutCodePage", _outCodePage.ToString());
            writer.WriteAttributeString("OutPrecision", _outPrecision.ToString());
            writer.WriteAttributeString("OutScale", _outScale.ToString());
            writer.WriteAttributeString("ErrorLineageID", _errorLineageID.ToString());
            // Enum names are written rather than numbers, so ReadXml's Enum.Parse restores the
            // same values.
            writer.WriteAttributeString("ErrorRowDisposition", Enum.GetName(typeof(DTSRowDisposition), _errorRowDisposition));
            writer.WriteAttributeString("TruncationRowDisposition", Enum.GetName(typeof(DTSRowDisposition), _truncationRowDisposition));
        }
        #endregion
    }
}

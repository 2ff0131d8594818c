/*
 * Holds and checks the design-time metadata of an SSIS data flow component that converts input
 * columns, one configuration per column. The configurations are kept as an XML-serialized
 * ColumnConversionConfigList in a component custom property. A standard output carries the
 * converted columns, and an error output carries the original input types plus two error columns.
 * ReinitializeMetaData rebuilds the configuration list from the current input columns, deletes
 * output columns that no configuration claims, creates any that are missing, and then saves.
 * Validate re-checks every link that rebuild creates and asks for new metadata at the first
 * mismatch. The nested custom property list loads each property lazily on first read and writes it
 * back only after that read.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using ManagedWrapper = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace ZalnoVia.SSIS
{
	/// <summary>
	/// Joins the component's input, output and custom-property wrappers so that validation and
	/// metadata rebuilds can compare them against each other.
	/// </summary>
	public class ReplacingDataConversionConfiguration : DTSComponentMetaData
	{

		/// <summary>
		/// The base class is given the three specialised list types, and the Inputs, Outputs and
		/// CustomProperties properties below cast back to those types.
		/// </summary>
		public ReplacingDataConversionConfiguration(IDTSComponentMetaData100 componentMetaData) : 
			base(
				componentMetaData,
				new ReplacingDataConversionInputList(componentMetaData),
				new ReplacingDataConversionOutputList(componentMetaData),
				new ReplacingDataConversionCustomPropertyList(componentMetaData))
		{
		}

		public new ReplacingDataConversionOutputList Outputs
		{
			// Uses an `as` cast, so if the base held a list of another type this would return null
			// rather than throw.
			get { return (base.Outputs as ReplacingDataConversionOutputList); }
		}

		public new ReplacingDataConversionInputList Inputs
		{
			get { return (base.Inputs as ReplacingDataConversionInputList); }
		}

		public new ReplacingDataConversionCustomPropertyList CustomProperties
		{
			get { return (base.CustomProperties as ReplacingDataConversionCustomPropertyList); }
		}

		public override DTSValidationStatus Validate()
		{
			// Column checks run only after the base class reports the metadata as valid. Any other
			// base status is returned unchanged.
			DTSValidationStatus result = base.Validate();

			if( result == DTSValidationStatus.VS_ISVALID )
			{
				// Validate that our input virtual metadata matches
				IDTSVirtualInput100 inputVirtual = this.Inputs.Input.GetVirtualInput();
				// The virtual input, the configuration list and the selected input columns must
				// all have the same count. For example, 5 upstream columns with only 4
				// configurations fails here and forces a rebuild.
				if( inputVirtual.VirtualInputColumnCollection.Count != this.CustomProperties.ColumnConversionConfigs.Count || inputVirtual.VirtualInputColumnCollection.Count != this.Inputs.Input.InputColumnCollection.Count )
				{
					this.FireError("Input column metadata has changed.  The component is configured for " + this.CustomProperties.ColumnConversionConfigs.Count.ToString() + " columns, but " + inputVirtual.VirtualInputColumnCollection.Count.ToString() + " columns are on the input.");
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}
				foreach(IDTSVirtualInputColumn100 inCol in inputVirtual.VirtualInputColumnCollection)
				{
					// Each upstream column is matched to its configuration by lineage ID, so a
					// renamed column with the same lineage ID still matches at this step.
					ColumnConversionConfig columnConfig = CustomProperties.ColumnConversionConfigs.FindColumnConfigByInLineageID(inCol.LineageID);
					if( columnConfig == null )
					{
						this.FireError("Input column metadata has changed.  No configuration exists for column '" + inCol.Name + "' (" + inCol.LineageID.ToString() + ")");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}
					// Compares the input type snapshot that ReinitializeMetaData stored in the
					// configuration. A change to any of name, type, length, code page, precision
					// or scale counts as a metadata change.
					if( columnConfig.ColumnName != inCol.Name || columnConfig.InDataType != inCol.DataType || columnConfig.InLength != inCol.Length || columnConfig.InCodePage != inCol.CodePage || columnConfig.InPrecision != inCol.Precision || columnConfig.InScale != inCol.Scale )
					{
						this.FireError("Input column metadata has changed.  Column '" + inCol.Name + "' (" + inCol.LineageID.ToString() + ") was expected as " + DtsDataTypes.SpecificDataTypeTechnicalDescription(columnConfig.InDataType, columnConfig.InLength, columnConfig.InCodePage, columnConfig.InPrecision, columnConfig.InScale) + "but is now " + DtsDataTypes.SpecificDataTypeTechnicalDescription(inCol.DataType, inCol.Length, inCol.CodePage, inCol.Precision, inCol.Scale) + ".");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}
				}

				foreach(IDTSInputColumn100 inCol in this.Inputs.Input.InputColumnCollection)
				{
					ColumnConversionConfig columnConfig = CustomProperties.ColumnConversionConfigs.FindColumnConfigByInLineageID(inCol.LineageID);
					// ReinitializeMetaData copies the configuration's error disposition onto the
					// input column, so a difference here means it was changed afterwards in the
					// data flow.
					if( inCol.ErrorRowDisposition != columnConfig.ErrorRowDisposition )
					{
						this.FireError("Column '" + columnConfig.ColumnName + "' (" + columnConfig.InLineageID.ToString() + ") error handling in the data flow doesn't match what is specified in the component.");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}
				}

				// Validate that our output virtual metadata matches
				if( this.Outputs.Standard.OutputColumnCollection.Count != this.CustomProperties.ColumnConversionConfigs.Count )
				{
					this.FireError("Output column metadata has changed.  The component expects " + this.CustomProperties.ColumnConversionConfigs.Count.ToString() + "columns on the '" + this.Outputs.Standard.Name + "' output,  but " + this.Outputs.Standard.OutputColumnCollection.Count.ToString() + " columns exist.");
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}
				// The error output holds one column per configuration plus ErrorCode and
				// ErrorColumn, which ReinitializeMetaData keeps. With 3 configurations, 5 error
				// columns are expected.
				if( (this.Outputs.Error.OutputColumnCollection.Count - 2) != this.CustomProperties.ColumnConversionConfigs.Count )
				{
					this.FireError("Output column metadata has changed.  The component expects " + this.CustomProperties.ColumnConversionConfigs.Count.ToString() + "columns on the '" + this.Outputs.Error.Name + "' output,  but " + this.Outputs.Error.OutputColumnCollection.Count.ToString() + " columns exist.");
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}

				// Check the conversion validation results to see
				// if there is some reason to warn the user, or if
				// we can't really do anything.		
				bool nothingSet = true;	
				// Combines the results of the columns that are actually converted. Error overrides
				// everything. Otherwise the first non-Valid result is kept, so Valid, Warning,
				// Valid gives Warning. Columns with WantToConvert false are ignored.
				ColumnConversionConfig.ConversionValidationResultType validationResult = ColumnConversionConfig.ConversionValidationResultType.Valid;
				foreach( ColumnConversionConfig config in CustomProperties.ColumnConversionConfigs )
				{
					if( config.WantToConvert == true )
					{
						nothingSet = false;
						if( config.ConversionValidationResult == ColumnConversionConfig.ConversionValidationResultType.Error )
						{
							validationResult = ColumnConversionConfig.ConversionValidationResultType.Error;
						}
						else if( validationResult == ColumnConversionConfig.ConversionValidationResultType.Valid )
						{
							validationResult = config.ConversionValidationResult;
						}
					}
				}

				// If they have nothing set, let them know to connect this in properly.
				if( nothingSet == true && CustomProperties.SuppressWarnings == false )
				{
					FireWarning("No columns have conversions applied.  Either define some column conversions, or remove the component from the Data Flow to improve performance.");				
				}
				
				// Report on individual column errors
				if( validationResult == ColumnConversionConfig.ConversionValidationResultType.Warning && CustomProperties.SuppressWarnings == false )
				{
					FireWarning("Some of the conversions specified may cause truncation or conversion errors.  Review the warnings on each individual column to fix the conversion, or adjust the error and/or truncation error handling on the conversions.");
				}
				else if( validationResult == ColumnConversionConfig.ConversionValidationResultType.Error )
				{
					FireError("One or more of the conversions specified is not supported.");
					// Does not return here. The output checks below still run and can replace
					// VS_ISBROKEN with VS_NEEDSNEWMETADATA.
					result = DTSValidationStatus.VS_ISBROKEN;
				}

				// Check the metadata on the columns to ensure
				// that the metadata specified in the configs
				// matches the metadata on the columns.  This is 
				// additional checking to ensure that the metadata
				// hasn't been externally changed by somebody after
				// the configured metadata was set.				
				foreach( ColumnConversionConfig config in CustomProperties.ColumnConversionConfigs )
				{
					IDTSOutputColumn100 columnOut = null;
					IDTSOutputColumn100 columnError = null;
					// Linear search by the lineage ID that ReinitializeMetaData wrote into the
					// configuration when it created the column.
					foreach( IDTSOutputColumn100 column in this.Outputs.Standard.OutputColumnCollection )
					{
						if( config.OutLineageID == column.LineageID )
						{
							columnOut = column;
							break;
						}
					}

					foreach( IDTSOutputColumn100 column in this.Outputs.Error.OutputColumnCollection )
					{
						if( config.ErrorLineageID == column.LineageID )
						{
							columnError = column;
							break;
						}
					}

					if( columnOut == null )
					{
						this.FireError("Output column '" + config.ColumnName + "' (" + config.OutLineageID.ToString() + ") does not exist on the " + this.Outputs.Standard.Name + " output.");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}
					if( columnError == null )
					{
						this.FireError("Output column '" + config.ColumnName + "' (" + config.ErrorLineageID.ToString() + ") does not exist on the " + this.Outputs.Error.Name + " output.");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}

					// A standard output column must carry the configuration's target (Out) type,
					// which ReinitializeMetaData applied with SetDataTypeProperties.
					if( config.ColumnName != columnOut.Name || config.OutDataType != columnOut.DataType || config.OutLength != columnOut.Length || config.OutCodePage != columnOut.CodePage || config.OutPrecision != columnOut.Precision || config.OutScale != columnOut.Scale )
					{
						this.FireError("Output column '" + config.ColumnName + "' (" + config.OutLineageID.ToString() + ") metadata " + DtsDataTypes.SpecificDataTypeTechnicalDescription(columnOut.DataType, columnOut.Length, columnOut.CodePage, columnOut.Precision, columnOut.Scale) + " does not match the specified metadata " + DtsDataTypes.SpecificDataTypeTechnicalDescription(config.OutDataType, config.OutLength, config.OutCodePage, config.OutPrecision, config.OutScale) + " of the requested conversion.");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}

					// An error column must carry the input (In) type, because ReinitializeMetaData
					// gives it the input column's metadata and not the converted metadata.
					if( config.ColumnName != columnError.Name || config.InDataType != columnError.DataType || config.InLength != columnError.Length || config.InCodePage != columnError.CodePage || config.InPrecision != columnError.Precision || config.InScale != columnError.Scale )
					{
						this.FireError("Output error column '" + config.ColumnName + "' (" + config.ErrorLineageID.ToString() + ") metadata " + DtsDataTypes.SpecificDataTypeTechnicalDescription(columnError.DataType, columnError.Length, columnError.CodePage, columnError.Precision, columnError.Scale) + " does not match the metadata " + DtsDataTypes.SpecificDataTypeTechnicalDescription(config.InDataType, config.InLength, config.InCodePage, config.InPrecision, config.InScale) + " of the input column.");
						return DTSValidationStatus.VS_NEEDSNEWMETADATA;
					}
				}

			}
			
			return result;
		}

		public override void ReinitializeMetaData()
		{
			// Runs in four stages, each wrapped in its own try block. A failing stage only breaks
			// into an attached debugger, so later stages and the final save still run on whatever
			// state was reached.
			base.ReinitializeMetaData();

			try
			{
				// Work on one column at a time.  Create new ones as
				// required, and populate them with appropriate information.
				// Also, delete those that are not required any longer.
				ColumnConversionConfigList newList = new ColumnConversionConfigList();
				foreach( IDTSInputColumn100 column in Inputs.Input.InputColumnCollection )
				{
					// Lookup by lineage ID comes first, then by name, so a column that was
					// re-mapped upstream under the same name keeps its settings. Only unmatched
					// columns get a fresh configuration.
					ColumnConversionConfig config = CustomProperties.ColumnConversionConfigs.FindColumnConfigByInLineageID(column.LineageID);
					if( config == null )
					{
						config = CustomProperties.ColumnConversionConfigs.FindColumnConfigByName(column.Name);
					}
					if( config == null )
					{
						config = new ColumnConversionConfig();
					}
					// Configurations whose input column no longer exists are never copied into
					// newList, so they are dropped.
					newList.Add(config);

					// Refreshes the input snapshot so the input comparisons in Validate pass after
					// a rebuild.
					config.SetInput(column.LineageID,column.Name);
					config.SetInputDataType(column.DataType,column.Length,column.CodePage,column.Precision,column.Scale);
			
					// Pushes the stored error and truncation dispositions onto the data flow
					// column. Validate later compares the error disposition back against the
					// configuration.
					column.ErrorRowDisposition = config.ErrorRowDisposition;
					column.TruncationRowDisposition = config.TruncationRowDisposition;
				}
				// Assigning through the setter serializes the new list into the custom property
				// whenever it differs from the current one.
				CustomProperties.ColumnConversionConfigs = newList;
			}
			catch
			{
				if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
			}

			try
			{
				// Destroy any output columns that aren't mapped to a column conversion config.
				for( int ioutCol = this.Outputs.Standard.OutputColumnCollection.Count-1 ; ioutCol >= 0 ; ioutCol-- )
				{
					IDTSOutputColumn100 column = this.Outputs.Standard.OutputColumnCollection[ioutCol];
					if( CustomProperties.ColumnConversionConfigs.FindColumnConfigByOutLineageID(column.LineageID) == null )
					{
						this.Outputs.Standard.OutputColumnCollection.RemoveObjectByIndex(ioutCol);
					}
				}
			}
			catch
			{
				if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
			}

			try
			{
				// Destroy any output columns that aren't mapped to a column conversion config.
				for( int ioutCol = this.Outputs.Error.OutputColumnCollection.Count-1 ; ioutCol >= 0 ; ioutCol-- )
				{
					IDTSOutputColumn100 column = this.Outputs.Error.OutputColumnCollection[ioutCol];
					// Keep the ErrorCode and ErrorColumn columns; check to see if the rest of the columns are on the list.
					if( !(column.Name == "ErrorCode" || column.Name == "ErrorColumn") )
					{
						// Every other error column must belong to a configuration, matched by
						// error lineage ID.
						if( CustomProperties.ColumnConversionConfigs.FindColumnConfigByErrorLineageID(column.LineageID) == null )
						{
							this.Outputs.Error.OutputColumnCollection.RemoveObjectByIndex(ioutCol);
						}
					}
				}
			}
			catch
			{
				if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
			}

			// Tie the columns from the definitions collection to the columns on the outputs
			try
			{
				// Runs after the pruning, so any column found here belongs to a configuration.
				// Columns that are missing are created in the next steps.
				foreach( ColumnConversionConfig config in CustomProperties.ColumnConversionConfigs )
				{
					IDTSOutputColumn100 columnOut = null;
					IDTSOutputColumn100 columnError = null;
					foreach( IDTSOutputColumn100 column in this.Outputs.Standard.OutputColumnCollection )
					{
						if( config.OutLineageID == column.LineageID )
						{
							columnOut = column;
							break;
						}
					}

					foreach( IDTSOutputColumn100 column in this.Outputs.Error.OutputColumnCollection )
					{
						if( config.ErrorLineageID == column.LineageID )
						{
							columnError = column;
							break;
						}
					}

					if( columnOut == null )
					{
						// A new column gets its lineage ID from the pipeline, and that ID is
						// stored back in the configuration so Validate and later rebuilds can find
						// the column.
						columnOut = Outputs.Standard.OutputColumnCollection.New();
						config.OutLineageID = columnOut.LineageID;
					}
					if( columnError == null )
					{
						columnError = Outputs.Error.OutputColumnCollection.New();
						config.ErrorLineageID = columnError.LineageID;
					}
					
					// Both output columns take the input column's name. The standard column gets
					// the target type and the error column keeps the source type.
					columnOut.Name = config.ColumnName;
					columnError.Name = config.ColumnName;
					columnOut.SetDataTypeProperties(config.OutDataType,config.OutLength,config.OutPrecision,config.OutScale,config.OutCodePage);
					columnError.SetDataTypeProperties(config.InDataType,config.InLength,config.InPrecision,config.InScale,config.InCodePage);
				}
			}
			catch
			{
				if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
			}

			// Save the changes to the metadata
			this.CustomProperties.SaveToMetaData();
		}

		/// <summary>
		/// Expects exactly one input, named INPUT_NAME, and looks it up by that name.
		/// </summary>
		public class ReplacingDataConversionInputList : DTSComponentMetaData.InputList
		{
			public const string INPUT_NAME = "Input";

			public ReplacingDataConversionInputList(IDTSComponentMetaData100 componentMetaData) : base(componentMetaData)
			{
			}

			public override string[] ExpectedInputNames
			{
				get 
				{ 
					string[] result = {INPUT_NAME}; 
					return result; 
				}
			}

			public override DTSValidationStatus Validate()
			{
				DTSValidationStatus result = base.Validate();

				if( result == DTSValidationStatus.VS_ISVALID )
				{
					// An input that is not attached leaves nothing to convert, so the component
					// reports itself as broken instead of asking for new metadata.
					if( this.Input.IsAttached == false )
					{
						this.FireError("Requires an input to be attached.");
						return DTSValidationStatus.VS_ISBROKEN;
					}
				}

				return result;
			}

			public override void ReinitializeMetaData()
			{
				base.ReinitializeMetaData();

				this.Input.HasSideEffects = true;
				IDTSVirtualInput100 inputVirtual = this.Input.GetVirtualInput();

				try
				{
					// All columns need to have usage type set to READONLY
					foreach( IDTSVirtualInputColumn100 column in inputVirtual.VirtualInputColumnCollection )
					{
						// Every upstream column is selected as read-only. That is why Validate
						// expects the virtual and selected input column counts to be equal.
						if( column.UsageType != DTSUsageType.UT_READONLY )
						{
							inputVirtual.SetUsageType(column.LineageID,DTSUsageType.UT_READONLY);
						}
					}
				}
				catch
				{
					if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
				}
			}

			public IDTSInput100 Input
			{
				get { return base[INPUT_NAME]; }
			}

		}

		/// <summary>
		/// Declares the converted-data output and the error output, and looks both up by name.
		/// </summary>
		public class ReplacingDataConversionOutputList : DTSComponentMetaData.OutputList
		{
			public const string OUTPUT_NAME = "Output";
			public const string ERROROUTPUT_NAME = "Replacing Data Conversion Error Output";

			public ReplacingDataConversionOutputList(IDTSComponentMetaData100 componentMetaData) : base(componentMetaData)
			{
			}

			public override string[] ExpectedOutputNames
			{
				get 
				{ 
					string[] result = {OUTPUT_NAME,ERROROUTPUT_NAME}; 
					return result; 
				}
			}

			public override void ReinitializeMetaData()
			{
				base.ReinitializeMetaData();

				// A SynchronousInputID of zero makes both outputs asynchronous, so the component
				// defines their columns itself instead of inheriting them from the input.
				this.Standard.SynchronousInputID = 0;
				// Marks the second output as the error output, which is what lets the data flow
				// route rows with failed conversions to it.
				this.Error.IsErrorOut = true;
				this.Error.SynchronousInputID = 0;
			}

			public IDTSOutput100 Standard
			{
				get { return base[OUTPUT_NAME]; }
			}

			public IDTSOutput100 Error
			{
				get { return base[ERROROUTPUT_NAME]; }
			}
		}


		/// <summary>
		/// Keeps two component custom properties: the serialized configuration list and the
		/// warning-suppression flag. Each is cached in memory after its first read.
		/// </summary>
		public class ReplacingDataConversionCustomPropertyList : DTSComponentMetaData.CustomPropertyList
		{
			private const string PROPERTY_NAME_CONVERSION_DATA = "Column Conversion Data";
			private const string PROPERTY_NAME_WARNINGS_SUPPRESSED = "Warnings Suppressed";

			/// <summary>
			/// Each cached value has a loaded flag. The save methods check these flags so that a
			/// value never read from the metadata is not written back over it.
			/// </summary>
			private bool _columnConversionConfigsLoaded;
			private ColumnConversionConfigList _columnConversionConfigs;
			private bool _warningsSuppressedLoaded;
			private bool _warningsSuppressed;
			public ReplacingDataConversionCustomPropertyList(IDTSComponentMetaData100 componentMetaData) : base(componentMetaData)
			{
				this._columnConversionConfigsLoaded = false;
				this._columnConversionConfigs = new ColumnConversionConfigList();
				this._warningsSuppressedLoaded = false;
			}

			public override string[] ExpectedCustomPropertyNames
			{
				get 
				{ 
					string[] result = {PROPERTY_NAME_CONVERSION_DATA,PROPERTY_NAME_WARNINGS_SUPPRESSED}; 
					return result; 
				}
			}


			public override void SaveToMetaData()
			{
				this.ColumnConversionConfigsSave();
				this.SuppressWarningsSave();
			}


			public ColumnConversionConfigList ColumnConversionConfigs
			{
				get
				{
					// Deserializes only on first access. If deserialization fails, the list from
					// the constructor (or the one from an earlier load) stays, is still marked as
					// loaded, and will be saved over the stored XML on the next save.
					if( _columnConversionConfigsLoaded == false )
					{
						// Load the data from the serialized form
						try
						{
							IDTSCustomProperty100 customProperty = this[PROPERTY_NAME_CONVERSION_DATA];
							if( customProperty != null )
							{
								XmlSerializer serializer = new XmlSerializer(typeof(ColumnConversionConfigList));

								// If the value is not a string, xml is null, StringReader throws,
								// and the catch below leaves the current list in place.
								string xml = customProperty.Value as String;
								StringReader xReader = new StringReader(xml);

								this._columnConversionConfigs = (ColumnConversionConfigList) serializer.Deserialize(xReader);

							}
							else
							{
								_columnConversionConfigs = new ColumnConversionConfigList();
							}
						}
						catch
						{
							if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
						}

						_columnConversionConfigsLoaded = true;
					}
					return _columnConversionConfigs;
				}
				set
				{
					// When the value is equal to the current list, nothing is serialized or
					// written.
					if( _columnConversionConfigs.Equals(value) == false )
					{
						_columnConversionConfigs = value;

						ColumnConversionConfigsSave();
					}
				}
			}


			private void ColumnConversionConfigsSave()
			{
				// Skips the save until the list has been loaded, so the empty list created by the
				// constructor cannot overwrite XML that was never read.
				if( _columnConversionConfigsLoaded == true )
				{
					try
					{
						IDTSCustomProperty100 customProperty = this[PROPERTY_NAME_CONVERSION_DATA];
						if( customProperty == null )
						{
							customProperty = this.Add(PROPERTY_NAME_CONVERSION_DATA);
							// The property is created with ContainsID set, because the serialized
							// configurations hold lineage IDs.
							customProperty.ContainsID = true;
						}

						StringBuilder sb = new StringBuilder();
						XmlSerializer serializer = new XmlSerializer(typeof(ColumnConversionConfigList));
						XmlWriter xWriter = XmlWriter.Create(sb);
						XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
						// Mapping the empty prefix to the empty namespace keeps the serializer
						// from adding xsi and xsd namespace declarations to the root element.
						ns.Add("","");
						serializer.Serialize(xWriter,this._columnConversionConfigs,ns);

						// The property is assigned only when the XML text actually changed, so an
						// unchanged configuration does not rewrite the property.
						if( (string) customProperty.Value != sb.ToString() )
						{
							customProperty.Value = sb.ToString();
						}

					}
					catch
					{
						if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
					}
				}
			}

			public bool SuppressWarnings
			{
				get
				{
					// Reads the property once. If the property is absent, the field keeps its
					// default of false and is still marked as loaded.
					if( _warningsSuppressedLoaded == false )
					{
						IDTSCustomProperty100 customProperty = this[PROPERTY_NAME_WARNINGS_SUPPRESSED];
						if( customProperty != null )
						{
							_warningsSuppressed = (Boolean) customProperty.Value;
						}
						_warningsSuppressedLoaded = true;
					}
					return _warningsSuppressed;
				}
				set
				{
					// Comparing through the getter first loads the stored flag. That guarantees
					// _warningsSuppressedLoaded is true before SuppressWarningsSave compares
					// against the stored value.
					if( SuppressWarnings != value )
					{
						_warningsSuppressed = value;
						SuppressWarningsSave();
					}
				}
			}


			private void SuppressWarningsSave()
			{
				try
				{
					// Creates the property if it is missing, without ContainsID, because the value
					// is a plain Boolean.
					IDTSCustomProperty100 customProperty = this[PROPERTY_NAME_WARNINGS_SUPPRESSED];
					if( customProperty == null )
					{
						customProperty = this.Add(PROPERTY_NAME_WARNINGS_SUPPRESSED);
						customProperty.ContainsID = false;
					}

					// A null value is written on first save even when the flag is false, so the
					// property always ends up holding a Boolean. A flag that was never loaded is
					// not written over the stored one.
					if( customProperty.Value == null || (_warningsSuppressedLoaded && (Boolean) customProperty.Value != _warningsSuppressed) )
					{
						customProperty.Value = _warningsSuppressed;
					}
				}
				catch
				{
					if( System.Diagnostics.Debugger.IsAttached ) { System.Diagnostics.Debugger.Break(); }
				}
			}
		}






	}

}

/*
 * Exercises the component at design time through the metadata of a DataFlow. It checks the input,
 * outputs and properties the component creates, and how attaching a source and later upstream
 * changes rebuild its configs and output columns. It also checks how Validate grades the columns
 * and which events it fires, how drift in the stored metadata is reported as needing new metadata,
 * and the refusal of read-write columns. Most tests start from Flows.Attached, so a source path is
 * already in place. The assertions read the metadata's Events list, where each error or warning is
 * recorded as text.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace ZalnoVia.SSIS {
  public class ComponentTests {
    /// <summary>
    /// The error output's name comes from the component's own constant, so the tests below do not
    /// spell it out.
    /// </summary>
    private const string ERROR_OUTPUT = ReplacingDataConversionConfiguration.ReplacingDataConversionOutputList.ERROROUTPUT_NAME;

    [Fact]
    public void ProvideComponentPropertiesMakesTheInputOutputsAndCustomProperties() {
      IDTSComponentMetaData100 metaData = new DataFlow(new ReplacingDataConversion()).ComponentMetaData;

      Assert.True(metaData.UsesDispositions);
      Assert.Equal(new[] { "Input" }, metaData.InputCollection.Select(input => input.Name));
      // The normal output comes first and the error output second, which is why
      // OutputCollection[1] is read as the error output below.
      Assert.Equal(new[] { "Output", "Replacing Data Conversion Error Output" }, metaData.OutputCollection.Select(output => output.Name));
      Assert.True(metaData.OutputCollection[1].IsErrorOut);
      Assert.Equal(new[] { "ErrorCode", "ErrorColumn" }, metaData.OutputCollection[1].OutputColumnCollection.Select(column => column.Name));
      // The names are sorted before comparing, so the order in which the properties were added
      // does not matter.
      Assert.Equal(new[] { "Column Conversion Data", "Warnings Suppressed" }, metaData.CustomPropertyCollection.Select(property => property.Name).OrderBy(name => name));
    }

    [Fact]
    public void AttachingAPathMakesAConfigAndColumnsPerInputColumnAndFollowsUpstreamChanges() {
      DataFlow flow = Flows.Attached(("Name", DataType.DT_STR, 20), ("Quantity", DataType.DT_I4, 0), ("Price", DataType.DT_R8, 0));
      Flows.Configure(flow, "Quantity", config => config.OutDataType = DataType.DT_I8);

      Assert.Equal(3, flow.ComponentMetaData.InputCollection[0].InputColumnCollection.Count);
      Assert.Equal(3, Flows.Settings(flow).ColumnConversionConfigs.Count);
      Assert.Equal(DataType.DT_I8, Flows.Column(Flows.Output(flow, "Output"), "Quantity").DataType);
      // The error output keeps Quantity at its input type DT_I4 while the normal output takes the
      // converted DT_I8, so a redirected row can carry the original value.
      Assert.Equal(DataType.DT_I4, Flows.Column(Flows.Output(flow, ERROR_OUTPUT), "Quantity").DataType);

      // Upstream, Price goes, Name is retyped and Joined comes.
      flow.Source.OutputColumnCollection.RemoveObjectByIndex(2);
      // Index 0 is Name, the first source column, and the index 2 removed just above was Price.
      // Validate must report this drift before ReinitializeMetaData repairs it.
      flow.Source.OutputColumnCollection[0].SetDataTypeProperties(DataType.DT_WSTR, 30, 0, 0, 0);
      flow.AddSourceColumn("Joined", DataType.DT_DBDATE, 0, 0, 0, 0);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, flow.Component.Validate());
      flow.Component.ReinitializeMetaData();

      ColumnConversionConfigList configs = Flows.Settings(flow).ColumnConversionConfigs;
      Assert.Equal(new[] { "Joined", "Name", "Quantity" }, configs.Select(config => config.ColumnName).OrderBy(name => name));
      // Quantity's chosen output type survives the rebuild, Joined gets a fresh config and Price's
      // config is gone.
      Assert.Equal(DataType.DT_I8, configs.FindColumnConfigByName("Quantity").OutDataType);
      IDTSOutput100 output = Flows.Output(flow, "Output");
      Assert.Equal(new[] { "Joined", "Name", "Quantity" }, output.OutputColumnCollection.Select(column => column.Name).OrderBy(name => name));
      Assert.Equal(DataType.DT_WSTR, Flows.Column(output, "Name").DataType);
      // The error output follows the new upstream length of 30 rather than keeping the old 20.
      Assert.Equal(30, Flows.Column(Flows.Output(flow, ERROR_OUTPUT), "Name").Length);
      Assert.Equal(DataType.DT_I8, Flows.Column(output, "Quantity").DataType);
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());
    }

    [Fact]
    public void ReinitializingTheMetaDataKeepsTheErrorColumns() {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0));
      // Each new output column takes a fresh ID from the data flow as its lineage ID. Unchanged
      // lineage IDs after reinitializing therefore mean ErrorCode and ErrorColumn were kept, not
      // made anew.
      int[] lineageIDs = Flows.Output(flow, ERROR_OUTPUT).OutputColumnCollection.Select(column => column.LineageID).ToArray();

      flow.Component.ReinitializeMetaData();

      Assert.Equal(lineageIDs, Flows.Output(flow, ERROR_OUTPUT).OutputColumnCollection.Select(column => column.LineageID));
    }

    [Fact]
    public void ValidateCombinesTheColumnsResults() {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0), ("Joined", DataType.DT_DBDATE, 0));
      // With no conversion chosen, the component still validates but warns that it does nothing.
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());
      Assert.Equal(new[] { "Warning: No columns have conversions applied.  Either define some column conversions, or remove the component from the Data Flow to improve performance." }, flow.ComponentMetaData.Events);

      flow.ComponentMetaData.Events.Clear();
      // DT_I4 into DT_I2 may not fit; this still validates, and the truncation warning is the one
      // event fired.
      Flows.Configure(flow, "Quantity", config => config.OutDataType = DataType.DT_I2);
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());
      Assert.StartsWith("Warning: Some of the conversions specified may cause truncation", Assert.Single(flow.ComponentMetaData.Events));

      flow.ComponentMetaData.Events.Clear();
      // A date into a four-byte integer is unsupported, so the component is broken. The exact
      // match on Events shows that the Quantity truncation warning is not fired alongside the
      // error.
      Flows.Configure(flow, "Joined", config => config.OutDataType = DataType.DT_I4);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, flow.Component.Validate());
      Assert.Equal(new[] { "Error: One or more of the conversions specified is not supported." }, flow.ComponentMetaData.Events);
    }

    [Fact]
    public void SuppressedWarningsAreNotFired() {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0), ("Joined", DataType.DT_DBDATE, 0));
      // The flag set on the list returned by Settings is seen by Validate. It silences the
      // warnings but, as the last step shows, not the unsupported-conversion error.
      Flows.Settings(flow).SuppressWarnings = true;
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());

      Flows.Configure(flow, "Quantity", config => config.OutDataType = DataType.DT_I2);
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());
      Assert.Empty(flow.ComponentMetaData.Events);

      Flows.Configure(flow, "Joined", config => config.OutDataType = DataType.DT_I4);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, flow.Component.Validate());
      Assert.Equal(new[] { "Error: One or more of the conversions specified is not supported." }, flow.ComponentMetaData.Events);
    }

    [Fact]
    public void ValidateNeedsAnAttachedInput() {
      // No source is attached here, so the input has no upstream output.
      DataFlow flow = new DataFlow(new ReplacingDataConversion());

      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, flow.Component.Validate());
      Assert.Equal(new[] { "Error: Requires an input to be attached." }, flow.ComponentMetaData.Events);
    }

    /// <summary>
    /// Each entry pairs the start of the expected error text with a change that makes the stored
    /// metadata differ from what the component would build. The changes are: the error output
    /// removed, an input column's disposition altered, an output column removed, and an output or
    /// error column retyped.
    /// </summary>
    public static readonly TheoryData<string, Action<DataFlow>> Drifts = new TheoryData<string, Action<DataFlow>> {
      { "The component expected 2 outputs, but 1 have been defined.", flow => flow.ComponentMetaData.OutputCollection.RemoveObjectByIndex(1) },
      { "Column 'Quantity' (", flow => flow.ComponentMetaData.InputCollection[0].InputColumnCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_IgnoreFailure },
      { "Output column metadata has changed.", flow => Flows.Output(flow, "Output").OutputColumnCollection.RemoveObjectByIndex(0) },
      { "Output column 'Quantity' (", flow => Flows.Output(flow, "Output").OutputColumnCollection[0].SetDataTypeProperties(DataType.DT_I2, 0, 0, 0, 0) },
      { "Output error column 'Quantity' (", flow => Flows.Column(Flows.Output(flow, ERROR_OUTPUT), "Quantity").SetDataTypeProperties(DataType.DT_I2, 0, 0, 0, 0) },
    };

    [Theory]
    [MemberData(nameof(Drifts))]
    public void ValidateAsksForNewMetaDataWhenTheMetaDataDrifts(string message, Action<DataFlow> drift) {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0));
      drift(flow);

      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, flow.Component.Validate());
      // Only the last event is checked, so any events fired before the one for the drift do not
      // matter.
      Assert.StartsWith("Error: " + message, flow.ComponentMetaData.Events.Last());
    }

    [Fact]
    public void ReadWriteColumnsAreRefused() {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0));
      IDTSInput100 input = flow.ComponentMetaData.InputCollection[0];
      int lineageID = flow.Source.OutputColumnCollection[0].LineageID;

      // Assert.Throws matches the exact type, so the refusal must throw Exception itself rather
      // than a subclass. The read-only call then returns the input column made for that upstream
      // lineage ID.
      Assert.Throws<Exception>(() => flow.Component.SetUsageType(input.ID, input.GetVirtualInput(), lineageID, DTSUsageType.UT_READWRITE));
      Assert.Equal(lineageID, flow.Component.SetUsageType(input.ID, input.GetVirtualInput(), lineageID, DTSUsageType.UT_READONLY).LineageID);
    }

    [Fact]
    public void PerformUpgradeStoresTheCurrentVersion() {
      DataFlow flow = new DataFlow(new ReplacingDataConversion());
      flow.ComponentMetaData.Version = 3;

      flow.Component.PerformUpgrade(3);

      // The test expects 0 in the metadata after the upgrade, whatever version was stored and
      // passed in.
      Assert.Equal(0, flow.ComponentMetaData.Version);
    }
  }
}

using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace ZalnoVia.SSIS {
  public class ProcessInputTests {
    private const string ERROR_OUTPUT = ReplacingDataConversionConfiguration.ReplacingDataConversionOutputList.ERROROUTPUT_NAME;

    [Fact]
    public void EachRowIsConvertedOntoTheOutput() {
      DataFlow flow = Flows.Attached(("Name", DataType.DT_STR, 10), ("Quantity", DataType.DT_WSTR, 5), ("Price", DataType.DT_R8, 0));
      Flows.Configure(flow, "Quantity", config => config.OutDataType = DataType.DT_I4);
      Flows.Configure(flow, "Price", config => config.OutDataType = DataType.DT_CY);
      flow.SourceRows.Add(new object[] { "Ann", "12", 2.5 });
      flow.SourceRows.Add(new object[] { "Bob", null, null });
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Equal(new[] { new object[] { "Ann", 12, 2.5m }, new object[] { "Bob", null, null } }, results["Output"].Rows);
      Assert.True(results["Output"].EndOfRowset);
      Assert.Empty(results[ERROR_OUTPUT].Rows);
      Assert.True(results[ERROR_OUTPUT].EndOfRowset);
    }

    /// <summary>
    /// A failure goes by the column's disposition: "x1" does not parse, "abcdef" does not fit.
    /// </summary>
    [Theory]
    [InlineData(false, DTSRowDisposition.RD_IgnoreFailure)]
    [InlineData(false, DTSRowDisposition.RD_RedirectRow)]
    [InlineData(false, DTSRowDisposition.RD_FailComponent)]
    [InlineData(true, DTSRowDisposition.RD_IgnoreFailure)]
    [InlineData(true, DTSRowDisposition.RD_RedirectRow)]
    [InlineData(true, DTSRowDisposition.RD_FailComponent)]
    public void AFailedRowFollowsItsDisposition(bool truncation, DTSRowDisposition disposition) {
      DataFlow flow = Flows.Attached(("Name", DataType.DT_STR, 10), ("Code", DataType.DT_WSTR, 10));
      Flows.Configure(flow, "Code", config => {
        if (truncation) {
          config.OutLength = 3;
          config.TruncationRowDisposition = disposition;
        } else {
          config.OutDataType = DataType.DT_I4;
          config.ErrorRowDisposition = disposition;
        }
      });
      flow.SourceRows.Add(new object[] { "Ann", truncation ? "abcdef" : "x1" });
      flow.SourceRows.Add(new object[] { "Bob", "7" });
      object bobCode = truncation ? (object)"7" : 7;

      if (disposition == DTSRowDisposition.RD_FailComponent) {
        Exception failure = Assert.Throws<Exception>(() => flow.Run());
        Assert.Contains(truncation ? "truncation row disposition specifies failure" : "error row disposition specifies failure", failure.Message);
        return;
      }
      Dictionary<string, PipelineBuffer> results = flow.Run();

      if (disposition == DTSRowDisposition.RD_IgnoreFailure) {
        Assert.Equal(new[] { new object[] { "Ann", null }, new object[] { "Bob", bobCode } }, results["Output"].Rows);
        Assert.Empty(results[ERROR_OUTPUT].Rows);
      } else {
        Assert.Equal(new[] { new object[] { "Bob", bobCode } }, results["Output"].Rows);
        // ErrorCode, ErrorColumn, then the row's original values.
        Assert.Equal(new[] { new object[] { 0, 1, "Ann", truncation ? "abcdef" : "x1" } }, results[ERROR_OUTPUT].Rows);
      }
    }

    [Fact]
    public void ARowWhoseTwoColumnsFailIsRedirectedOnce() {
      DataFlow flow = Flows.Attached(("Amount", DataType.DT_WSTR, 10), ("Price", DataType.DT_WSTR, 10));
      foreach (string column in new[] { "Amount", "Price" }) {
        Flows.Configure(flow, column, config => { config.OutDataType = DataType.DT_R8; config.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow; });
      }
      flow.SourceRows.Add(new object[] { "abc", "xyz" });

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Empty(results["Output"].Rows);
      Assert.Equal(new[] { new object[] { 0, 0, "abc", "xyz" } }, results[ERROR_OUTPUT].Rows);
    }

    [Fact]
    public void UnsignedFourByteIntegersConvertToSignedOnesWithinTheirRange() {
      DataFlow flow = Flows.Attached(("Count", DataType.DT_UI4, 0));
      Flows.Configure(flow, "Count", config => config.OutDataType = DataType.DT_I4);
      flow.SourceRows.Add(new object[] { 5u });
      flow.SourceRows.Add(new object[] { 3000000000u });
      flow.Component.Validate();
      flow.ComponentMetaData.Events.Clear();

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Equal(new[] { new object[] { 5 }, new object[] { null } }, results["Output"].Rows);
      Assert.Equal(new[] { "Error: Unable to convert DT_UI4 to DT_I4 - out of range." }, flow.ComponentMetaData.Events);
    }
  }
}

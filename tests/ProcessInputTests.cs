/*
 * Runs rows through the component with DataFlow.Run and checks what lands in the normal output and
 * in the error output. It covers converted values, nulls passed through, failed and truncated rows
 * handled by their dispositions, out-of-range values and the exact types written. Each test
 * attaches a source, sets conversions through Flows.Configure so the output columns are rebuilt,
 * and adds rows to SourceRows. It then reads the buffers that Run returns, keyed by output name.
 */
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
      // A null in a converted column passes through as null rather than failing.
      flow.SourceRows.Add(new object[] { "Bob", null, null });
      Assert.Equal(DTSValidationStatus.VS_ISVALID, flow.Component.Validate());

      Dictionary<string, PipelineBuffer> results = flow.Run();

      // Assert.Equal compares boxed values with their types, so "12" must become an int and 2.5
      // the decimal 2.5m for the DT_CY column; a double 2.5 would not match.
      Assert.Equal(new[] { new object[] { "Ann", 12, 2.5m }, new object[] { "Bob", null, null } }, results["Output"].Rows);
      // The error output must be closed with end of rowset too, even though it received no rows.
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
          // Only the length changes, so the output stays DT_WSTR. Bob's "7" fits in three
          // characters and stays a string, while in the other branch it parses to the int 7.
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
        // A failing disposition makes Run throw Exception itself, and the message names which
        // disposition, error or truncation, failed.
        Exception failure = Assert.Throws<Exception>(() => flow.Run());
        Assert.Contains(truncation ? "truncation row disposition specifies failure" : "error row disposition specifies failure", failure.Message);
        return;
      }
      Dictionary<string, PipelineBuffer> results = flow.Run();

      if (disposition == DTSRowDisposition.RD_IgnoreFailure) {
        // Ignoring the failure keeps Ann's row, with null where the value could not be converted.
        Assert.Equal(new[] { new object[] { "Ann", null }, new object[] { "Bob", bobCode } }, results["Output"].Rows);
        Assert.Empty(results[ERROR_OUTPUT].Rows);
      } else {
        // Redirecting takes Ann's row out of the normal output.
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
      // Both columns fail, yet the row reaches the error output once, not once per column.
      Assert.Equal(new[] { new object[] { 0, 0, "abc", "xyz" } }, results[ERROR_OUTPUT].Rows);
    }

    [Fact]
    public void UnsignedFourByteIntegersConvertToSignedOnesWithinTheirRange() {
      DataFlow flow = Flows.Attached(("Count", DataType.DT_UI4, 0));
      Flows.Configure(flow, "Count", config => { config.OutDataType = DataType.DT_I4; config.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow; });
      flow.SourceRows.Add(new object[] { 5u });
      // 3000000000 is above int.MaxValue, 2147483647, so only this row is out of range.
      flow.SourceRows.Add(new object[] { 3000000000u });
      flow.Component.Validate();
      // Any events from Validate are cleared, so Events then holds only what Run fires.
      flow.ComponentMetaData.Events.Clear();

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Equal(new[] { new object[] { 5 } }, results["Output"].Rows);
      Assert.Equal(new[] { new object[] { 0, 0, 3000000000u } }, results[ERROR_OUTPUT].Rows);
      // The out-of-range row is both redirected and reported as an error event.
      Assert.Equal(new[] { "Error: Unable to convert DT_UI4 to DT_I4 - out of range." }, flow.ComponentMetaData.Events);
    }

    /// <summary>
    /// 200 is above 127, the largest signed byte. The decimal 12.50m gives the text "12.50", five
    /// characters for an output length of 3.
    /// </summary>
    public static TheoryData<DataType, object, DataType, int> Failures => new TheoryData<DataType, object, DataType, int> {
      { DataType.DT_WSTR, "notadate", DataType.DT_DBDATE, 0 },
      { DataType.DT_I4, 200, DataType.DT_I1, 0 },
      { DataType.DT_NUMERIC, 12.50m, DataType.DT_WSTR, 3 },
    };

    /// <summary>
    /// A date that does not parse and a value out of a signed byte's range fail the conversion; a
    /// decimal whose text does not fit truncates. Each goes by its disposition.
    /// </summary>
    [Theory]
    [MemberData(nameof(Failures))]
    public void AValueThatCannotBeConvertedIsRedirected(DataType inType, object value, DataType outType, int outLength) {
      DataFlow flow = Flows.Attached(("Value", inType, 10));
      Flows.Configure(flow, "Value", config => {
        config.OutDataType = outType;
        if (outLength > 0) {
          config.OutLength = outLength;
        }
        // Both dispositions are set to redirect, so the case that truncates and the two that fail
        // all reach the error output.
        config.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        config.TruncationRowDisposition = DTSRowDisposition.RD_RedirectRow;
      });
      flow.SourceRows.Add(new object[] { value });

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Empty(results["Output"].Rows);
      // The error row carries the value as it was read, not a converted one.
      Assert.Equal(new[] { new object[] { 0, 0, value } }, results[ERROR_OUTPUT].Rows);
    }

    /// <summary>
    /// Each expected value is cast to the exact output type, because a boxed short -5 does not
    /// equal a boxed int -5.
    /// </summary>
    public static TheoryData<DataType, object, DataType, object> Conversions => new TheoryData<DataType, object, DataType, object> {
      { DataType.DT_BOOL, true, DataType.DT_UI2, (ushort)1 },
      { DataType.DT_I1, (sbyte)-5, DataType.DT_I2, (short)-5 },
      { DataType.DT_I4, -5, DataType.DT_I1, (sbyte)-5 },
    };

    /// <summary>
    /// The value is written with the output type's own setter, a signed byte as a signed byte.
    /// </summary>
    [Theory]
    [MemberData(nameof(Conversions))]
    public void AValueTakesTheOutputType(DataType inType, object value, DataType outType, object expected) {
      DataFlow flow = Flows.Attached(("Value", inType, 0));
      Flows.Configure(flow, "Value", config => config.OutDataType = outType);
      flow.SourceRows.Add(new object[] { value });

      Dictionary<string, PipelineBuffer> results = flow.Run();

      Assert.Equal(new[] { new object[] { expected } }, results["Output"].Rows);
    }
  }
}

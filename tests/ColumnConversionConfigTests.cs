/*
 * Checks the conversion settings of a single column. It covers the output sizes the config
 * suggests, how each pair of input and output types is graded Valid, Warning or Error, and how the
 * dispositions change that grade. It also checks that the settings survive being saved as XML into
 * a custom property and loaded into a new data flow. The first two tests use a bare config made by
 * Config. The last test builds whole data flows through Flows and reads the component's settings
 * back from them.
 */
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;
using Result = ZalnoVia.SSIS.ColumnConversionConfig.ConversionValidationResultType;

namespace ZalnoVia.SSIS {
  public class ColumnConversionConfigTests {
    /// <summary>
    /// Every config made here is for an input named Quantity. Precision, scale and code page are
    /// passed as zero, so these tests never depend on them.
    /// </summary>
    private static ColumnConversionConfig Config(DataType inDataType, int inLength) {
      ColumnConversionConfig config = new ColumnConversionConfig();
      config.SetInput(7, "Quantity");
      config.SetInputDataType(inDataType, inLength, 0, 0, 0);
      return config;
    }

    [Fact]
    public void AConversionSuggestsItsSizesAndIsValidated() {
      ColumnConversionConfig config = Config(DataType.DT_I4, 0);
      Assert.False(config.WantToConvert);
      Assert.Equal(DataType.DT_I4, config.OutDataType);

      // Choosing an output type other than the input's is enough to switch WantToConvert on. The
      // suggested length 11 is the width of the longest four-byte signed value, -2147483648, as
      // the warning text below states. 1252 is the code page the config suggests for DT_STR.
      config.OutDataType = DataType.DT_STR;
      Assert.True(config.WantToConvert);
      Assert.Equal(11, config.OutLength);
      Assert.Equal(1252, config.OutCodePage);
      Assert.Equal("Valid", config.ConversionValidationMessage);
      Assert.NotNull(config.ConversionValidationIcon);

      // Five characters is fewer than those 11, so the text may not fit and the grade drops to
      // Warning while the truncation disposition is still at its initial value.
      config.OutLength = 5;
      Assert.Equal(Result.Warning, config.ConversionValidationResult);
      Assert.StartsWith("Warning - four-byte signed integer can represent values that occupy up to 11 digits.", config.ConversionValidationMessage);

      // Once truncation is ignored, the shorter length no longer leaves an open risk, so the grade
      // returns to Valid.
      config.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;
      Assert.Equal(Result.Valid, config.ConversionValidationResult);

      // Turning conversion off puts the output back to the input's type and clears the suggested
      // length to 0.
      config.WantToConvert = false;
      Assert.Equal(DataType.DT_I4, config.OutDataType);
      Assert.Equal(0, config.OutLength);
    }

    /// <summary>
    /// The conversion table: each input family against the outputs it allows, warns about or
    /// refuses. An outLength of -1 keeps the suggested length.
    /// </summary>
    [Theory]
    [InlineData(DataType.DT_BOOL, 0, DataType.DT_WSTR, 4, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_BOOL, 0, DataType.DT_DBDATE, -1, DTSRowDisposition.RD_FailComponent, Result.Error)]
    [InlineData(DataType.DT_DECIMAL, 0, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_DECIMAL, 0, DataType.DT_I4, -1, DTSRowDisposition.RD_RedirectRow, Result.Valid)]
    [InlineData(DataType.DT_DBDATE, 0, DataType.DT_WSTR, 9, DTSRowDisposition.RD_FailComponent, Result.Error)]
    [InlineData(DataType.DT_DBDATE, 0, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Error)]
    [InlineData(DataType.DT_DBTIMESTAMP, 0, DataType.DT_DBDATE, -1, DTSRowDisposition.RD_FailComponent, Result.Valid)]
    [InlineData(DataType.DT_GUID, 0, DataType.DT_STR, 30, DTSRowDisposition.RD_FailComponent, Result.Error)]
    [InlineData(DataType.DT_I8, 0, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_I4, 0, DataType.DT_UI4, -1, DTSRowDisposition.RD_FailComponent, Result.Valid)]
    [InlineData(DataType.DT_R8, 0, DataType.DT_R4, -1, DTSRowDisposition.RD_FailComponent, Result.Valid)]
    [InlineData(DataType.DT_R8, 0, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_WSTR, 20, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_WSTR, 5, DataType.DT_I4, -1, DTSRowDisposition.RD_FailComponent, Result.Valid)]
    [InlineData(DataType.DT_WSTR, 20, DataType.DT_DBDATE, -1, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_WSTR, 20, DataType.DT_WSTR, 10, DTSRowDisposition.RD_FailComponent, Result.Warning)]
    [InlineData(DataType.DT_WSTR, 20, DataType.DT_GUID, -1, DTSRowDisposition.RD_FailComponent, Result.Error)]
    public void TheConversionTableGivesEachConversionItsResult(DataType inDataType, int inLength, DataType outDataType, int outLength, DTSRowDisposition errorRowDisposition, Result expected) {
      // The error disposition is set last, so the grade read at the end reflects it. The
      // DT_DECIMAL to DT_I4 pair shows a redirect turning a Warning into Valid. The two DT_WSTR to
      // DT_I4 rows show a 5-character input graded Valid where a 20-character one warns.
      ColumnConversionConfig config = Config(inDataType, inLength);
      config.OutDataType = outDataType;
      if (outLength >= 0) {
        config.OutLength = outLength;
      }
      config.ErrorRowDisposition = errorRowDisposition;

      Assert.Equal(expected, config.ConversionValidationResult);
      // Only Error grades have their message prefix checked; the Warning text is checked in the
      // first test.
      if (expected == Result.Error) {
        Assert.StartsWith("Error - ", config.ConversionValidationMessage);
      }
    }

    [Fact]
    public void TheSettingsAreSavedAsXmlAndReloadedWithThePackage() {
      // Only Quantity is configured, so Name is the column that must come back unconverted after
      // loading.
      DataFlow flow = Flows.Attached(("Name", DataType.DT_STR, 20), ("Quantity", DataType.DT_I4, 0));
      Flows.Configure(flow, "Quantity", config => {
        config.OutDataType = DataType.DT_WSTR;
        config.OutLength = 15;
        config.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        config.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;
      });
      Flows.Settings(flow).SuppressWarnings = true;
      string xml = (string)Flows.Property(flow, "Column Conversion Data").Value;
      Assert.Contains("OutDataType=\"DT_WSTR\"", xml);

      // A package is loaded: a new data flow over the same columns gets the saved properties.
      DataFlow loaded = Flows.Attached(("Name", DataType.DT_STR, 20), ("Quantity", DataType.DT_I4, 0));
      // Both properties are written directly, before ReinitializeMetaData. The component must
      // therefore rebuild its settings and output columns from the property values alone.
      Flows.Property(loaded, "Column Conversion Data").Value = xml;
      Flows.Property(loaded, "Warnings Suppressed").Value = true;
      loaded.Component.ReinitializeMetaData();

      ReplacingDataConversionConfiguration.ReplacingDataConversionCustomPropertyList settings = Flows.Settings(loaded);
      Assert.True(settings.SuppressWarnings);
      Assert.True(settings.ColumnConversionConfigs.Equals(Flows.Settings(flow).ColumnConversionConfigs));
      ColumnConversionConfig quantity = settings.ColumnConversionConfigs.FindColumnConfigByName("Quantity");
      Assert.Equal(15, quantity.OutLength);
      Assert.Equal(DTSRowDisposition.RD_RedirectRow, quantity.ErrorRowDisposition);
      Assert.Equal(DTSRowDisposition.RD_IgnoreFailure, quantity.TruncationRowDisposition);
      Assert.False(settings.ColumnConversionConfigs.FindColumnConfigByName("Name").WantToConvert);
      Assert.Equal(DataType.DT_WSTR, Flows.Column(Flows.Output(loaded, "Output"), "Quantity").DataType);
      // Reloading must not rewrite the XML: the string after reinitializing is the one that was
      // saved.
      Assert.Equal(xml, (string)Flows.Property(loaded, "Column Conversion Data").Value);
    }
  }
}

/*
 * Shared helpers that build a data flow with the component attached to a source, and that reach
 * its settings, outputs, columns and custom properties by name.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace ZalnoVia.SSIS {
  /// <summary>
  /// Data flows with the component, joined by the SSIS stand-in as the host joins it.
  /// </summary>
  internal static class Flows {
    public static DataFlow Attached(params (string Name, DataType Type, int Length)[] columns) {
      DataFlow flow = new DataFlow(new ReplacingDataConversion());
      // All columns are added before the source is attached, so the component sees them when the
      // path is made. DT_STR columns get code page 1252 and the others 0.
      foreach ((string name, DataType type, int length) in columns) {
        flow.AddSourceColumn(name, type, length, 0, 0, type == DataType.DT_STR ? 1252 : 0);
      }
      flow.AttachSource();
      return flow;
    }

    /// <summary>
    /// Changes a column's conversion as the editor does: on the configuration, which then
    /// reinitializes the metadata.
    /// </summary>
    public static void Configure(DataFlow flow, string columnName, Action<ColumnConversionConfig> change) {
      // The change is made on the config found for the named input column. ReinitializeMetaData
      // then runs at once, so the output columns follow the new settings before the test goes on.
      ReplacingDataConversionConfiguration configuration = new ReplacingDataConversionConfiguration(flow.ComponentMetaData);
      change(configuration.CustomProperties.ColumnConversionConfigs.FindColumnConfigByName(columnName));
      configuration.ReinitializeMetaData();
    }

    public static ReplacingDataConversionConfiguration.ReplacingDataConversionCustomPropertyList Settings(DataFlow flow) {
      // Each call reads a new configuration from the metadata. Tests set SuppressWarnings on the
      // returned list and expect Validate to honour it.
      return new ReplacingDataConversionConfiguration(flow.ComponentMetaData).CustomProperties;
    }

    public static IDTSOutput100 Output(DataFlow flow, string name) {
      // First throws InvalidOperationException when nothing matches, so a misspelt name fails the
      // test at once; Column and Property do the same.
      return flow.ComponentMetaData.OutputCollection.First(output => output.Name == name);
    }

    public static IDTSOutputColumn100 Column(IDTSOutput100 output, string name) {
      return output.OutputColumnCollection.First(column => column.Name == name);
    }

    public static IDTSCustomProperty100 Property(DataFlow flow, string name) {
      return flow.ComponentMetaData.CustomPropertyCollection.First(property => property.Name == name);
    }
  }
}

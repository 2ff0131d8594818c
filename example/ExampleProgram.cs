/*
 * Reads a CSV file whose header line gives each column's SSIS data type, turns its other lines
 * into typed rows of a DataFlow source, and runs a ReplacingDataConversion component over them. A
 * settings XML that is given and exists sets the component's two custom properties before its
 * metadata is reinitialized. With --edit the component's editor opens, and if it returns true and
 * a settings path was given, both properties are written back to that path. Validation comes next,
 * then the run, and the component's events are printed and cleared after each. The exit code is 2
 * with no arguments, 1 when validation fails or the run throws, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZalnoVia.SSIS {
  using Microsoft.SqlServer.Dts.Pipeline;
  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
  using Microsoft.SqlServer.Dts.Runtime.Wrapper;

  /// <summary>
  /// Does the host's part with the SSIS stand-in: runs a data flow over a CSV file through the
  /// Replacing Data Conversion component. Usage: input.csv [settings.xml] [--edit]
  /// </summary>
  public static class ExampleProgram {
    private const string CONVERSION_DATA = "Column Conversion Data";
    private const string WARNINGS_SUPPRESSED = "Warnings Suppressed";

    /// <summary>
    /// The type that the CSV's values of each data type are read as.
    /// </summary>
    private static readonly Dictionary<DataType, Type> ValueTypes = new Dictionary<DataType, Type> {
      { DataType.DT_BOOL, typeof(bool) }, { DataType.DT_CY, typeof(decimal) }, { DataType.DT_DECIMAL, typeof(decimal) },
      { DataType.DT_NUMERIC, typeof(decimal) }, { DataType.DT_FILETIME, typeof(decimal) }, { DataType.DT_DATE, typeof(DateTime) },
      { DataType.DT_DBDATE, typeof(DateTime) }, { DataType.DT_DBTIMESTAMP, typeof(DateTime) }, { DataType.DT_GUID, typeof(Guid) },
      { DataType.DT_I1, typeof(sbyte) }, { DataType.DT_I2, typeof(short) }, { DataType.DT_I4, typeof(int) }, { DataType.DT_I8, typeof(long) },
      { DataType.DT_UI1, typeof(byte) }, { DataType.DT_UI2, typeof(ushort) }, { DataType.DT_UI4, typeof(uint) }, { DataType.DT_UI8, typeof(ulong) },
      { DataType.DT_R4, typeof(float) }, { DataType.DT_R8, typeof(double) }, { DataType.DT_STR, typeof(string) }, { DataType.DT_WSTR, typeof(string) },
    };

    [STAThread]
    public static int Main(string[] args) {
      if (args.Length == 0) {
        Console.Error.WriteLine("Usage: input.csv [settings.xml] [--edit]");
        return 2;
      }
      return Run(args, Console.Out);
    }

    public static int Run(string[] args, TextWriter output) {
      bool edit = args.Contains("--edit");
      // --edit may stand anywhere; of the other arguments the first is the CSV path, a second one
      // is the settings path, and any further ones are ignored.
      string[] files = args.Where(arg => arg != "--edit").ToArray();
      string settingsPath = files.Length > 1 ? files[1] : null;

      DataFlow flow = new DataFlow(new ReplacingDataConversion());
      // Blank lines are dropped, so the first non-blank line is the header; a file with no
      // non-blank line makes lines[0] throw.
      string[] lines = File.ReadAllLines(files[0]).Where(line => line.Length > 0).ToArray();
      List<DataType> types = new List<DataType>();
      foreach (string header in lines[0].Split(',')) {
        // Name:DT_TYPE, with the length of a string: Name:DT_STR:20
        string[] parts = header.Split(':');
        // Enum.Parse is case-sensitive here, so dt_i4 throws ArgumentException, and a header
        // without a colon makes parts[1] throw.
        DataType dataType = (DataType)Enum.Parse(typeof(DataType), parts[1]);
        types.Add(dataType);
        // For Name:DT_STR:20 the column gets length 20 and code page 1252, for Price:DT_NUMERIC
        // length 0 and code page 0; precision and scale are always 0.
        flow.AddSourceColumn(parts[0], dataType, parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 0, 0, 0, dataType == DataType.DT_STR ? 1252 : 0);
      }
      foreach (string line in lines.Skip(1)) {
        // Fields are split on every comma with no quoting, so a value holding a comma shifts the
        // rest, and a row with more fields than the header throws on types[index]; an empty field
        // becomes null.
        flow.SourceRows.Add(line.Split(',').Select((text, index) => ParseValue(text, types[index])).ToArray());
      }
      // This comes after every source column exists, because AttachSource hands Source to the
      // component's input and then calls OnInputPathAttached.
      flow.AttachSource();

      // A saved package is loaded: its settings become the custom properties, and the metadata is
      // brought in line with them.
      if (settingsPath != null && File.Exists(settingsPath)) {
        XElement saved = XElement.Load(settingsPath);
        Property(flow, CONVERSION_DATA).Value = (string)Saved(saved, CONVERSION_DATA);
        Property(flow, WARNINGS_SUPPRESSED).Value = (bool)Saved(saved, WARNINGS_SUPPRESSED);
        flow.Component.ReinitializeMetaData();
      }
      // The editor opens only with --edit; when it returns true the settings are written only if a
      // path was named, and the file is created if it did not exist yet.
      if (edit && flow.Edit(null) && settingsPath != null) {
        // Strings are saved as CDATA and the bool as element text, which the string and bool casts
        // in the loading branch read back.
        new XElement("Properties", new[] { CONVERSION_DATA, WARNINGS_SUPPRESSED }.Select(name => Property(flow, name)).Select(property =>
          new XElement("Property", new XAttribute("Name", property.Name), property.Value is string text ? new XCData(text) : property.Value))).Save(settingsPath);
      }

      DTSValidationStatus status = flow.Component.Validate();
      PrintEvents(flow, output);
      output.WriteLine("Validation: " + status);
      if (status != DTSValidationStatus.VS_ISVALID) {
        return 1;
      }

      try {
        foreach (KeyValuePair<string, PipelineBuffer> result in flow.Run()) {
          output.WriteLine(result.Key + ": " + string.Join(" | ", result.Value.Columns.Select(column => column.Name)));
          foreach (object[] row in result.Value.Rows) {
            output.WriteLine("  " + string.Join(" | ", row.Select(value => value == null ? "NULL" : Convert.ToString(value, CultureInfo.InvariantCulture))));
          }
        }
      } catch (Exception ex) {
        output.WriteLine("Failed: " + ex.Message);
        return 1;
      } finally {
        // Events raised during the run are printed whether it ends normally or through the catch
        // above.
        PrintEvents(flow, output);
      }
      return 0;
    }

    private static IDTSCustomProperty100 Property(DataFlow flow, string name) {
      // First throws InvalidOperationException when no custom property has that name, as Saved
      // does when no Property element has it.
      return flow.ComponentMetaData.CustomPropertyCollection.First(property => property.Name == name);
    }

    /// <summary>
    /// The settings file holds one Property element per custom property, by its name.
    /// </summary>
    private static XElement Saved(XElement saved, string name) {
      return saved.Elements("Property").First(property => (string)property.Attribute("Name") == name);
    }

    private static void PrintEvents(DataFlow flow, TextWriter output) {
      flow.ComponentMetaData.Events.ForEach(output.WriteLine);
      // Clearing limits the second print to the events raised after the first one.
      flow.ComponentMetaData.Events.Clear();
    }

    private static object ParseValue(string text, DataType dataType) {
      if (text.Length == 0) {
        return null;
      }
      Type type = ValueTypes[dataType];
      // Guid does not implement IConvertible, so Convert.ChangeType cannot make one from a string
      // and Guid.Parse is used instead.
      return type == typeof(Guid) ? Guid.Parse(text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
  }
}

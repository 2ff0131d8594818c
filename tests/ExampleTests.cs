/*
 * Runs the example program on sample.csv and settings.xml from the test's base directory and
 * compares its text output line by line. It runs again with warnings suppressed in the settings.
 */
using System;
using System.IO;
using Xunit;

namespace ZalnoVia.SSIS {
  public class ExampleTests {
    [Fact]
    public void TheSampleIsConvertedAndItsBadRowRedirected() {
      StringWriter output = new StringWriter();
      string folder = AppDomain.CurrentDomain.BaseDirectory;

      int exitCode = ExampleProgram.Run(new[] { Path.Combine(folder, "sample.csv"), Path.Combine(folder, "settings.xml") }, output);

      Assert.Equal(0, exitCode);
      string[] expected = {
        "Validation: VS_ISVALID",
        "Output: Name | Amount | Quantity | Joined",
        "  Alice | 12.50 | 3 | 03/04/2021 00:00:00",
        "  Carol | NULL | 40000 | NULL",
        "Replacing Data Conversion Error Output: ErrorCode | ErrorColumn | Name | Amount | Quantity | Joined",
        "  0 | 1 | Bob | abc | 7 | 2020-11-30",
      };
      // Blank lines are dropped before comparing.
      Assert.Equal(expected, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

      // With "Warnings Suppressed" set in the settings file, a conversion that may truncate warns of nothing.
      File.WriteAllText(Path.Combine(folder, "suppressed.xml"), File.ReadAllText(Path.Combine(folder, "settings.xml")).Replace("OutLength=\"11\"", "OutLength=\"3\"").Replace(">false<", ">true<"));
      // A fresh writer is passed, so only the second run's text is searched for warnings.
      ExampleProgram.Run(new[] { Path.Combine(folder, "sample.csv"), Path.Combine(folder, "suppressed.xml") }, output = new StringWriter());
      Assert.DoesNotContain("Warning", output.ToString());
    }
  }
}

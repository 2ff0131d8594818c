using System;
using System.Windows.Forms;

namespace ZalnoVia.SSIS {
  using Microsoft.SqlServer.Dts.Pipeline.Design;
  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
  using Microsoft.SqlServer.Dts.Runtime;

  /// <summary>
  /// The editor that the UITypeName of the component's attribute names. The designer creates it,
  /// calls Initialize, then Edit, and keeps the changes when Edit returns true.
  /// </summary>
  public class ReplacingDataConversionUI : IDtsComponentUI {
    private IDTSComponentMetaData100 _componentMetaData;

    public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider) {
      this._componentMetaData = dtsComponentMetadata;
    }

    /// <summary>
    /// The dialog changes the configuration in memory only; on OK the configuration saves the
    /// settings and retypes the output columns.
    /// </summary>
    public bool Edit(IWin32Window parentWindow, Variables variables, Connections connections) {
      ReplacingDataConversionConfiguration configuration = new ReplacingDataConversionConfiguration(this._componentMetaData);
      using (ReplacingDataConversionForm form = new ReplacingDataConversionForm(configuration)) {
        if (form.ShowDialog(parentWindow) != DialogResult.OK) {
          return false;
        }
        configuration.CustomProperties.SuppressWarnings = form.WarningsSuppressed;
      }
      configuration.ReinitializeMetaData();
      return true;
    }

    public void New(IWin32Window parentWindow) {}

    public void Delete(IWin32Window parentWindow) {}

    public void Help(IWin32Window parentWindow) {}
  }
}

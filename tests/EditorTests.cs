/*
 * Drives the component's editor as a user would. It checks that OK writes the chosen output type
 * to the saved settings and to the output column, while Cancel leaves both unchanged. The helpers
 * find controls by name, so the dialog must keep controls named OutDataType, OK and Cancel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace ZalnoVia.SSIS {
  public class EditorTests {
    /// <summary>
    /// Opens the editor as the designer does, and once the dialog shows, acts on it as a user.
    /// </summary>
    private static bool Edit(DataFlow flow, Action<Form> act) {
      // The handler starts as null so the lambda can refer to itself. Idle can fire before the
      // dialog shows and keeps firing while it is open. The handler therefore waits for a visible
      // form, then unsubscribes before acting, so the action runs once.
      EventHandler idle = null;
      idle = (sender, e) => {
        Form form = System.Windows.Forms.Application.OpenForms.OfType<ReplacingDataConversionForm>().FirstOrDefault();
        if (form != null && form.Visible) {
          System.Windows.Forms.Application.Idle -= idle;
          act(form);
        }
      };
      System.Windows.Forms.Application.Idle += idle;
      return flow.Edit(null);
    }

    private static void ChooseOutputType(Form form, string completeName) {
      ((ComboBox)form.Controls.Find("OutDataType", true).Single()).SelectedItem = completeName;
    }

    private static void Press(Form form, string button) {
      ((Button)form.Controls.Find(button, true).Single()).PerformClick();
    }

    [Fact]
    public void TheEditorKeepsAChangeOnOkAndNoneOnCancel() {
      DataFlow flow = Flows.Attached(("Quantity", DataType.DT_I4, 0));
      string unicodeString = DtsDataTypes.GetDataTypeDescriptionStruct(DataType.DT_WSTR).CompleteName;
      string saved = (string)Flows.Property(flow, "Column Conversion Data").Value;

      // Edit returns false when the dialog is cancelled, and true when it is confirmed with OK.
      Assert.False(Edit(flow, form => { ChooseOutputType(form, unicodeString); Press(form, "Cancel"); }));
      Assert.Equal(saved, (string)Flows.Property(flow, "Column Conversion Data").Value);
      Assert.Equal(DataType.DT_I4, Flows.Column(Flows.Output(flow, "Output"), "Quantity").DataType);

      Assert.True(Edit(flow, form => { ChooseOutputType(form, unicodeString); Press(form, "OK"); }));
      Assert.Contains("OutDataType=\"DT_WSTR\" OutLength=\"11\"", (string)Flows.Property(flow, "Column Conversion Data").Value);
      Assert.Equal(DataType.DT_WSTR, Flows.Column(Flows.Output(flow, "Output"), "Quantity").DataType);
    }
  }
}

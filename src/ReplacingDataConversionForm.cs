/*
 * Shows one row per ColumnConversionConfig and keeps the grid, its three drop-down lists and the
 * configs in step. An edit in the grid, or a pick in a list, which writes the current row's cell,
 * raises CellValueChanged; OnCellValueChanged passes the value to the row's config by column name,
 * and RefreshRow then rewrites the whole row from the config. While RefreshRow writes, _refreshing
 * is set, so neither the cell handler nor the list handlers take those writes for edits. The check
 * box's state is only read by the caller through WarningsSuppressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalnoVia.SSIS {
  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

  /// <summary>
  /// The editor dialog: one grid row per column conversion, under it the current row's output type
  /// and dispositions as drop-down lists, the "Warnings Suppressed" check box, OK and Cancel. A
  /// change in a row goes straight to its ColumnConversionConfig, whose setters validate again, and
  /// the row then shows the config's new values.
  /// </summary>
  public class ReplacingDataConversionForm : Form {
    /// <summary>
    /// Each row's Tag holds its ColumnConversionConfig, and every handler reads the config back
    /// from there.
    /// </summary>
    private readonly DataGridView _grid = new DataGridView();
    /// <summary>
    /// Each list's Name is also the name of the grid column it mirrors, which RefreshRow and the
    /// list's own handler rely on to find the cell.
    /// </summary>
    private readonly List<ComboBox> _lists = new List<ComboBox>();
    private readonly CheckBox _warningsSuppressed = new CheckBox();
    /// <summary>
    /// True only inside RefreshRow; the change handlers return at once while it is set, so
    /// rewriting a row never goes back into its config.
    /// </summary>
    private bool _refreshing;

    public ReplacingDataConversionForm(ReplacingDataConversionConfiguration configuration) {
      this.Text = "Replacing Data Conversion Editor";
      this.Size = new Size(1200, 400);

      this._grid.Name = "Conversions";
      this._grid.Dock = DockStyle.Fill;
      this._grid.AllowUserToAddRows = false;
      this._grid.AllowUserToDeleteRows = false;
      this._grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
      // Column Names are the keys of OnCellValueChanged's switch and of RefreshRow's cell lookups,
      // so a renamed column must change in all three places.
      this._grid.Columns.Add(new DataGridViewImageColumn { Name = "Icon", HeaderText = "", Width = 24 });
      this.AddTextColumn("ColumnName", "Column", true);
      this.AddTextColumn("InputType", "Input Type", true);
      this._grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "WantToConvert", HeaderText = "Convert" });
      this.AddTextColumn("OutDataType", "Output Type", true);
      // Only the four sizes and the Convert check box can be changed in the grid itself; output
      // type and dispositions change through the lists below it.
      this.AddTextColumn("OutLength", "Length", false);
      this.AddTextColumn("OutCodePage", "Code Page", false);
      this.AddTextColumn("OutPrecision", "Precision", false);
      this.AddTextColumn("OutScale", "Scale", false);
      this.AddTextColumn("ErrorRowDisposition", "Error", true);
      this.AddTextColumn("TruncationRowDisposition", "Truncation", true);
      this.AddTextColumn("Message", "Validation", true);
      FlowLayoutPanel lists = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
      // The lists hold the same strings that RefreshRow writes into the cells, which lets IndexOf
      // find the current row's entry.
      this.AddList(lists, "OutDataType", "Output Type", DtsDataTypes.DataTypeDescriptions.Select(description => description.CompleteName));
      // The disposition lists leave out the not-used entry while Description looks in the full
      // list, so a config holding it shows a text no list has, and that list is left with no
      // selection.
      IEnumerable<string> dispositions = DtsRowDispositions.DtsRowDispositionDescriptionsWithoutNotUsed.Select(description => description.Description);
      this.AddList(lists, "ErrorRowDisposition", "Error", dispositions);
      this.AddList(lists, "TruncationRowDisposition", "Truncation", dispositions);
      foreach (ColumnConversionConfig config in configuration.CustomProperties.ColumnConversionConfigs) {
        DataGridViewRow row = this._grid.Rows[this._grid.Rows.Add()];
        row.Tag = config;
        // These refreshes happen before any handler is attached, so filling the grid never writes
        // to a config.
        this.RefreshRow(row);
      }
      // Check boxes take effect as soon as they change, not when the cell is left. Mono tells of a
      // check box's change by its click alone.
      EventHandler commit = (sender, e) => {
        // Text cells stay uncommitted until they are left; other cells, the Convert check box
        // among them, commit at once so CellValueChanged fires on the click.
        if (!(this._grid.CurrentCell is DataGridViewTextBoxCell)) {
          this._grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
      };
      this._grid.CurrentCellDirtyStateChanged += commit;
      this._grid.CellContentClick += (sender, e) => commit(sender, e);
      this._grid.CellValueChanged += this.OnCellValueChanged;
      // Moving to another row refreshes it, which also sets the lists to its values.
      this._grid.CurrentCellChanged += (sender, e) => {
        if (this._grid.CurrentRow != null) {
          this.RefreshRow(this._grid.CurrentRow);
        }
      };

      this._warningsSuppressed.Text = "Warnings Suppressed";
      this._warningsSuppressed.AutoSize = true;
      this._warningsSuppressed.Checked = configuration.CustomProperties.SuppressWarnings;
      Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK };
      Button cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
      FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
      // RightToLeft places Cancel at the right edge, then OK, then the check box.
      bottom.Controls.AddRange(new Control[] { cancel, ok, this._warningsSuppressed });
      // The Fill grid is added before the two bottom panels, so docking gives it only the space
      // they leave, with the button panel at the very bottom and the lists above it.
      this.Controls.Add(this._grid);
      this.Controls.Add(lists);
      this.Controls.Add(bottom);
      // Enter and Escape press OK and Cancel, whose DialogResult closes the form.
      this.AcceptButton = ok;
      this.CancelButton = cancel;
    }

    /// <summary>
    /// Read by the caller after the dialog closes; nothing in the form writes it to the
    /// configuration.
    /// </summary>
    public bool WarningsSuppressed {
      get { return this._warningsSuppressed.Checked; }
    }

    /// <summary>
    /// Editable size cells are typed int, so the grid turns typed text into a number before
    /// OnCellValueChanged converts it.
    /// </summary>
    private void AddTextColumn(string name, string headerText, bool readOnly) {
      // The sizes, the editable text columns, are numbers.
      this._grid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = headerText, ReadOnly = readOnly, ValueType = readOnly ? typeof(string) : typeof(int) });
    }

    /// <summary>
    /// A drop-down list for the grid column of the same name. It follows the current row, and a
    /// pick sets that row's cell, as a change in the grid does.
    /// </summary>
    private void AddList(FlowLayoutPanel panel, string name, string labelText, IEnumerable<string> items) {
      ComboBox list = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
      list.Items.AddRange(items.ToArray<object>());
      list.SelectedIndexChanged += (sender, e) => {
        // The _refreshing test keeps RefreshRow's own SelectedIndex assignments from writing back,
        // and index -1, set when the cell's text is not among the items, writes nothing.
        if (!this._refreshing && this._grid.CurrentRow != null && list.SelectedIndex >= 0) {
          // Writing the cell raises CellValueChanged, so a pick reaches the config by the same
          // path as an edit in the grid.
          this._grid.CurrentRow.Cells[name].Value = list.SelectedItem;
        }
      };
      panel.Controls.Add(new Label { Text = labelText, AutoSize = true, Margin = new Padding(3, 7, 0, 0) });
      panel.Controls.Add(list);
      this._lists.Add(list);
    }

    private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e) {
      // RowIndex is negative for the header row, which has no config.
      if (this._refreshing || e.RowIndex < 0) {
        return;
      }
      DataGridViewRow row = this._grid.Rows[e.RowIndex];
      ColumnConversionConfig config = (ColumnConversionConfig)row.Tag;
      object value = row.Cells[e.ColumnIndex].Value;
      switch (this._grid.Columns[e.ColumnIndex].Name) {
        case "WantToConvert":
          config.WantToConvert = (bool)value;
          break;
        case "OutDataType":
          // The text is matched back to its data type by CompleteName, the form the list and
          // RefreshRow use; First throws when nothing matches.
          config.OutDataType = DtsDataTypes.DataTypeDescriptions.First(description => description.CompleteName == (string)value).DataType;
          break;
        case "OutLength":
          config.OutLength = Convert.ToInt32(value);
          break;
        case "OutCodePage":
          config.OutCodePage = Convert.ToInt32(value);
          break;
        case "OutPrecision":
          config.OutPrecision = Convert.ToInt32(value);
          break;
        case "OutScale":
          config.OutScale = Convert.ToInt32(value);
          break;
        case "ErrorRowDisposition":
          config.ErrorRowDisposition = Disposition((string)value);
          break;
        case "TruncationRowDisposition":
          config.TruncationRowDisposition = Disposition((string)value);
          break;
      }
      // The whole row is read again because a setter can change more than its own value, such as
      // the icon, the message, or which sizes a new output type makes editable.
      this.RefreshRow(row);
    }

    private void RefreshRow(DataGridViewRow row) {
      ColumnConversionConfig config = (ColumnConversionConfig)row.Tag;
      DtsDataTypes.DataTypeDescriptionStruct outType = DtsDataTypes.GetDataTypeDescriptionStruct(config.OutDataType);
      this._refreshing = true;
      row.Cells["Icon"].Value = config.ConversionValidationIcon;
      row.Cells["ColumnName"].Value = config.ColumnName;
      row.Cells["InputType"].Value = DtsDataTypes.SpecificDataTypeTechnicalDescription(config.InDataType, config.InLength, config.InCodePage, config.InPrecision, config.InScale);
      row.Cells["WantToConvert"].Value = config.WantToConvert;
      row.Cells["OutDataType"].Value = outType.CompleteName;
      SetSize(row.Cells["OutLength"], config.OutLength, outType.HasLength);
      SetSize(row.Cells["OutCodePage"], config.OutCodePage, outType.HasCodePage);
      SetSize(row.Cells["OutPrecision"], config.OutPrecision, outType.HasPrecision);
      SetSize(row.Cells["OutScale"], config.OutScale, outType.HasScale);
      row.Cells["ErrorRowDisposition"].Value = Description(config.ErrorRowDisposition);
      row.Cells["TruncationRowDisposition"].Value = Description(config.TruncationRowDisposition);
      row.Cells["Message"].Value = config.ConversionValidationMessage;
      // The lists follow the current row only; refreshing any other row leaves them as they are.
      if (row == this._grid.CurrentRow) {
        this._lists.ForEach(list => list.SelectedIndex = list.Items.IndexOf(row.Cells[list.Name].Value));
      }
      this._refreshing = false;
    }

    /// <summary>
    /// A size is editable only where the output type has it.
    /// </summary>
    private static void SetSize(DataGridViewCell cell, int value, bool editable) {
      // A size the output type lacks still shows the config's value but cannot be edited.
      cell.Value = value;
      cell.ReadOnly = !editable;
    }

    private static string Description(DTSRowDisposition disposition) {
      // Searches the full list, not-used entry included, so every disposition a config can hold
      // finds a description.
      return DtsRowDispositions.DtsRowDispositionDescriptions.First(description => description.DTSRowDisposition == disposition).Description;
    }

    private static DTSRowDisposition Disposition(string description) {
      // Searches the same list the disposition drop-downs were filled from, so every pick maps
      // back to its disposition.
      return DtsRowDispositions.DtsRowDispositionDescriptionsWithoutNotUsed.First(candidate => candidate.Description == description).DTSRowDisposition;
    }
  }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Modeless settings window: the values the Settings sections save (units, replay, analysis,
    /// rally) and the landmark editor. OK applies them, tells the unit listeners and saves SaveData.
    /// </summary>
    internal class SettingsDialog : TTForm
    {
        private TrackPlotter _trackPlot;
        private SaveData _saveData;
        private ComboBox _cmbLength, _cmbSpeed, _cmbHandicap;
        private NumericUpDown _nuDefaultSpeed, _nuNormalReplay, _nuSlowReplay, _nuMaxExport, _nuLineTolerance, _nuStartExpiry, _nuHullRadius;
        private CheckBox _cbRallyDefaultUnits, _cbCol1, _cbCol2;
        private TextBox _tbCol1, _tbCol2;

        public SettingsDialog(TrackDataList tdList, TrackLibrarian trackLibrarian, TrackeeSchedule trackeeSchedule,
            TrackPlotter trackPlot, SaveData saveData)
        {
            _trackPlot = trackPlot;
            _saveData = saveData;
            Text = "Settings";
            ClientSize = new Size(640, 640);
            StartPosition = FormStartPosition.CenterParent;

            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            TableLayoutPanel general = Page(tabs, "General"), analysis = Page(tabs, "Analysis"), rally = Page(tabs, "Rally");
            // LengthUnits has alias names, so its names are listed by hand, one per value.
            string[] lengths = { nameof(Settings.LengthUnits.Meter), nameof(Settings.LengthUnits.Feet) };
            // The array is indexed by the enum value, so Meter must stay 0 and Feet 1. Apply turns
            // the chosen name back with Enum.Parse.
            _cmbLength = Combo(general, "Length units", lengths, lengths[(int)Settings.DefaultLengthUnits]);
            _cmbSpeed = Combo(general, "Speed units", Enum.GetNames(typeof(Settings.SpeedUnits)), Settings.DefaultSpeedUnits.ToString());
            // Handicap modes 0 to 4 appear by display name. Apply casts SelectedIndex back to the
            // enum, so each item's position must equal its mode value.
            _cmbHandicap = Combo(general, "Handicap", Enumerable.Range(0, 5).Select(i => Settings.GetHandicapModeName((Settings.Handicap)i)), Settings.GetHandicapModeName(Settings.HandicapMode));
            _nuDefaultSpeed = Number(general, "Default speed (km/h)", Settings.DefaultSpeedKmh, 0, 100, 1);
            _nuNormalReplay = Number(general, "Normal replay speed", Settings.NormalReplaySpeed, 1, 100, 0);
            _nuSlowReplay = Number(general, "Slow replay speed", Settings.SlowReplaySpeed, 1, 100, 0);
            _nuMaxExport = Number(general, "Max export records", Settings.MaxExportRecords, 1000, 10000000, 0);
            _nuLineTolerance = Number(analysis, "Line end tolerance (m)", Settings.Analysis.LineEndToleranceMeter, 0, 1000, 1);
            _nuStartExpiry = Number(analysis, "Start expiry (min)", Settings.Analysis.StartExpiryLimit.TotalMinutes, 0, 600, 0);
            _nuHullRadius = Number(analysis, "Hull radius (m)", Settings.Analysis.HullRadiusMeter, 0, 100, 1);
            _cbRallyDefaultUnits = Check(rally, "Rally distances in the length units (else NM)", Settings.Rally.UseDefaultLengthUnits);
            _cbCol1 = Check(rally, "Schedule custom column 1", Settings.Rally.ScheduleCustomCol1Enabled);
            _tbCol1 = TextRow(rally, "Column 1 title", Settings.Rally.ScheduleCustomCol1);
            _cbCol2 = Check(rally, "Schedule custom column 2", Settings.Rally.ScheduleCustomCol2Enabled);
            _tbCol2 = TextRow(rally, "Column 2 title", Settings.Rally.ScheduleCustomCol2);

            TabPage landmarks = new TabPage("Landmarks");
            tabs.TabPages.Add(landmarks);
            Panel carrier = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            landmarks.Controls.Add(carrier);
            EditLandmarks editLandmarks = new EditLandmarks(tdList, _trackPlot);
            carrier.Controls.Add(editLandmarks);
            editLandmarks.Populate();

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button btOK = new Button { Text = "OK" };
            // Only OK writes the controls back. Cancel and closing the window drop any edits.
            btOK.Click += delegate { Apply(); Close(); };
            btCancel.Click += delegate { Close(); };
            // Flow runs right to left, so Cancel, added first, sits at the far right with OK to
            // its left.
            buttons.Controls.AddRange(new Control[] { btCancel, btOK });
            // Docking lays out later-added controls first, so the buttons take the bottom strip
            // before the tabs fill the rest. Reversing the adds would let the tabs cover the
            // buttons.
            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = btOK;
            CancelButton = btCancel;
        }

        internal void Apply()
        {
            // Every value is stored before listeners are told, so each listener sees the full new
            // set. Saving and redrawing come last.
            Settings.DefaultLengthUnits = (Settings.LengthUnits)Enum.Parse(typeof(Settings.LengthUnits), (string)_cmbLength.SelectedItem);
            Settings.DefaultSpeedUnits = (Settings.SpeedUnits)Enum.Parse(typeof(Settings.SpeedUnits), (string)_cmbSpeed.SelectedItem);
            Settings.HandicapMode = (Settings.Handicap)_cmbHandicap.SelectedIndex;
            Settings.DefaultSpeedKmh = (double)_nuDefaultSpeed.Value;
            Settings.NormalReplaySpeed = (int)_nuNormalReplay.Value;
            Settings.SlowReplaySpeed = (int)_nuSlowReplay.Value;
            Settings.MaxExportRecords = (int)_nuMaxExport.Value;
            Settings.Analysis.LineEndToleranceMeter = (double)_nuLineTolerance.Value;
            Settings.Analysis.StartExpiryLimit = TimeSpan.FromMinutes((double)_nuStartExpiry.Value);
            Settings.Analysis.HullRadiusMeter = (double)_nuHullRadius.Value;
            Settings.Rally.UseDefaultLengthUnits = _cbRallyDefaultUnits.Checked;
            Settings.Rally.ScheduleCustomCol1Enabled = _cbCol1.Checked;
            // Column titles are kept without surrounding spaces.
            Settings.Rally.ScheduleCustomCol1 = _tbCol1.Text.Trim();
            Settings.Rally.ScheduleCustomCol2Enabled = _cbCol2.Checked;
            Settings.Rally.ScheduleCustomCol2 = _tbCol2.Text.Trim();
            Settings.RaiseSettingsUnitsChanged();
            _saveData.Save();
            _trackPlot.Invalidate();
        }

        private static TableLayoutPanel Page(TabControl tabs, string title)
        {
            TabPage page = new TabPage(title);
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
            // Labels get a fixed 260 px column; each control sits in the second column at 200 px.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260));
            page.Controls.Add(table);
            tabs.TabPages.Add(page);
            return table;
        }

        private static T Row<T>(TableLayoutPanel table, string label, T control) where T : Control
        {
            // Label then control, so with two columns each setting fills one table row.
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Width = 200;
            table.Controls.Add(control);
            return control;
        }

        private static ComboBox Combo(TableLayoutPanel table, string label, System.Collections.Generic.IEnumerable<string> items, string value)
        {
            ComboBox cmb = Row(table, label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cmb.Items.AddRange(items.ToArray());
            // A value not among the items is appended, so the drop-down list always opens on the
            // current setting.
            if (!cmb.Items.Contains(value)) cmb.Items.Add(value);
            cmb.SelectedItem = value;
            return cmb;
        }

        private static NumericUpDown Number(TableLayoutPanel table, string label, double value, decimal min, decimal max, int decimals)
        {
            // The initializer sets Minimum and Maximum before Value. Value is clamped because
            // NumericUpDown rejects values outside its range: a stored default speed of 150 shows
            // as 100. If Value were set first, a max export of 50000 would hit the default maximum
            // of 100.
            return Row(table, label, new NumericUpDown { Minimum = min, Maximum = max, DecimalPlaces = decimals, Value = Math.Min(max, Math.Max(min, (decimal)value)) });
        }

        private static CheckBox Check(TableLayoutPanel table, string label, bool value)
        {
            return Row(table, label, new CheckBox { Checked = value });
        }

        private static TextBox TextRow(TableLayoutPanel table, string label, string value)
        {
            return Row(table, label, new TextBox { Text = value });
        }
    }
}

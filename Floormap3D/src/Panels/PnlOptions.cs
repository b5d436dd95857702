/*
 * Lists the maps from MainForm.ColourMaps and lets the user assign each one a palette loaded from
 * ColourSettings files; the choice is written into frmMain.ColourSettings and saved at once.
 * OnLoad builds the palette and map lists once, and OnParentChanged resets the checkboxes and
 * visibility each time the panel is shown. Selecting a map rebinds colPnlRaw.
 * colPnlRaw_ValueChanged is detached during programmatic updates so that loading a value is never
 * saved back as a user edit. Other handlers change the language and restart, open the service
 * panel after a code check, or save InspectionStat flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using MilaBex;
using Floormap3D.Forms;
using static MilaBex.ExtensionFunctions;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.Controls;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.Controls.Forms;

namespace Floormap3D.Panels
{
    public partial class PnlOptions : UserControl
    {
        /// <summary>
        /// Every palette read from the ConfigurationFiles folder. It is built once in OnLoad and
        /// filtered per map in listBxColours_SelectedValueChanged.
        /// </summary>
        BindingList<ColorSettingEntry> list2;

        /// <summary>
        /// Names of the ColourMaps values allowed in the current program mode, used as the list
        /// box's data source.
        /// </summary>
        List<string> enumList;

        MainForm frmMain;

        BindingList<ColorSettingEntry> colors = new BindingList<ColorSettingEntry>();

        public PnlOptions(MainForm frmMain)
        {
            this.frmMain = frmMain;

            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The null checks let OnLoad run again without duplicating palettes or rebinding the
            // list.
            if (list2 == null)
            {
                list2 = new BindingList<ColorSettingEntry>();
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(MainForm.DataLocation2, "ConfigurationFiles"));
                foreach (FileInfo fileInfo in dir.GetFiles("*.ColourSettings"))
                {
                    var colours = XmlGeneric.LoadFromFile<ColourSettingsList>(fileInfo.FullName);
                    if (colours != null)
                    {
                        // The entry name is the file name with the extension text removed, so
                        // "Thermal.ColourSettings" becomes "Thermal". Files that load as null are
                        // skipped.
                        string name = fileInfo.Name.Replace(".ColourSettings", "");
                        list2.Add(new ColorSettingEntry(name, colours));
                    }
                }

                // Assigning Colors with the handler detached keeps this setup from being saved as
                // a user change.
                colPnlRaw.ValueChanged -= colPnlRaw_ValueChanged;
                colPnlRaw.Colors = list2;
                colPnlRaw.ValueChanged += colPnlRaw_ValueChanged;
            }

            if (enumList == null)
            {
                enumList = new List<string>();
                foreach (int value in Enum.GetValues(typeof(MainForm.ColourMaps)))
                {
                    // Dynamic is hidden in MFLi3000 mode, and Realtime and RealtimeBinary are
                    // shown only in that mode. Here `continue` applies to the foreach, so the
                    // value is skipped before it is added.
                    switch ((MainForm.ColourMaps)value)
                    {
                        case MainForm.ColourMaps.Dynamic:
                            if (MainForm.Mode == MainForm.ProgramMode.MFLi3000)
                            {
                                continue;
                            }
                            break;

                        case MainForm.ColourMaps.Realtime:
                        case MainForm.ColourMaps.RealtimeBinary:
                            if (MainForm.Mode != MainForm.ProgramMode.MFLi3000)
                            {
                                continue;
                            }
                            break;
                    }
                    enumList.Add(Enum.GetName(typeof(MainForm.ColourMaps), value));
                } //foreach

                // A SelectedValueChanged raised by binding runs listBxColours_SelectedValueChanged
                // while this handler is detached. That method then sees it unsubscribed and does
                // not reattach it, which leaves reattachment to the next line.
                colPnlRaw.ValueChanged -= colPnlRaw_ValueChanged;
                listBxColours.DataSource = new BindingSource(enumList, null);
                colPnlRaw.ValueChanged += colPnlRaw_ValueChanged;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Runs when the panel is placed in a container, so each showing starts with the
            // palette editor closed and the checkboxes matching the saved InspectionStat values.
            if (Parent != null)
            {
                cbSuggestedThresholdReset.Checked = frmMain.InspectionStat.ResetThreshold;
                cbSuggestedThresholdReset.Visible = false;
                chkBxSim.Checked = frmMain.InspectionStat.AllowSimulatedScanner;
                btnReprocess.Visible = false;

                BtnPalettes.Checked = false;

                BtnService.Visible = true;

                chkBxSim.Visible = false;
            }
        }

        private void BtnAbout_Click(object sender, EventArgs e)
        {
            AboutBox dlg = new AboutBox(frmMain.ScannerSerial);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Passing null to ShowControl closes this panel. BtnService uses the same call with
            // pnlDebug.
            frmMain.ShowControl(null);
        }

        private void BtnService_Click(object sender, EventArgs e)
        {
            // UnitConverter holds static unit types shared across the program. Both are set to
            // METRE while the dialogs are open, and the previous values are put back at the end of
            // the handler whatever the user chose.
            var temp = UnitConverter.TargetType;
            var temp2 = UnitConverter.SourceType;

            FrmMessageBox msg = new FrmMessageBox();
            UnitConverter.TargetType = UnitType.METRE;
            UnitConverter.SourceType = UnitType.METRE;
            DialogResult resultText = msg.Show(Properties.Resources.PnlOptions_Service, Properties.Resources.Dialog_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            if (resultText == System.Windows.Forms.DialogResult.OK)
            {
                // The TextBox is never displayed. It only receives what is typed on the numeric
                // keyboard. The service panel opens only if the user confirms the warning, accepts
                // the keyboard and enters exactly the fixed code.
                var temp3 = new TextBox();

                FrmNumericKeyboard frm = new FrmNumericKeyboard(temp3);
                resultText = frm.ShowDialog();
                frm.Dispose();
                if (resultText == DialogResult.OK && temp3.Text.Equals("5180"))
                {
                    frmMain.ShowControl(frmMain.pnlDebug);
                }
            }
            UnitConverter.TargetType = temp;
            UnitConverter.SourceType = temp2;
        }

        private void BtnGenerateTankPlate_Click(object sender, EventArgs e)
        {
            frmMain.activeTank = new Tank();
            frmMain.activeTank.MFLi3000 = MainForm.Mode == MainForm.ProgramMode.MFLi3000;

            // Default tank.
            frmMain.activeTank.Diameter = 30000;
            frmMain.activeTank.Operator = "Me";
            frmMain.activeTank.Date = DateTime.Now;
            frmMain.activeTank.EquipmentSerial = "04343";
            frmMain.activeTank.Customer = "Not ME LTD";
            frmMain.activeTank.Location = "There";
            frmMain.activeTank.TankID = "Tank 03";

            // Default plate.
            frmMain.activePlate = new RectangularPlate(4, 2, 2000, 1000, Plate.PlateOrientation.TopToLeft, Plate.PlateReference.BottomRight);
            frmMain.activeTank.Plates.Add(frmMain.activePlate);

            //Default track generation
            Track currTrack;
            TrackDataSet currSeg;

            currTrack = new Track();
            currSeg = new TrackDataSet() { StartX = 300, ScannedLength = 1000, RawData = new byte[850, 256] };
            currSeg.GenerateFilterSandbox(new int[256], new ConfigDetails(), frmMain.RatioFilename, frmMain.activePlate.Thickness, MainForm.MultiplyFilterLength(), currTrack.ChannelsToRemove());
            currTrack.Position = new PointF(25, 300);
            currTrack.End = new PointF(1500, 300);
            currTrack.Segments.Add(currSeg);
            frmMain.activePlate.Tracks.Add(currTrack);

            //Second track, ascending values from 0-255.
            currTrack = new Track();
            currSeg = new TrackDataSet() { StartX = 300, ScannedLength = 1000, RawData = new byte[850, 256] };
            for (int i = 0; i < currSeg.RawData.GetLength(0); i++)
            {
                for (int j = 0; j < currSeg.RawData.GetLength(1); j++)
                {
                    currSeg.RawData[i, j] = Convert.ToByte(j);
                }
            }
            currSeg.GenerateFilterSandbox(new int[256], new ConfigDetails(), frmMain.RatioFilename, frmMain.activePlate.Thickness, MainForm.MultiplyFilterLength(), currTrack.ChannelsToRemove());
            currTrack.Position = new PointF(0, 0);
            currTrack.End = new PointF(1500, 1000);
            currTrack.Segments.Add(currSeg);
            frmMain.activePlate.Tracks.Add(currTrack);

            //Third track.
            currTrack = new Track();
            currSeg = new TrackDataSet() { StartX = 300, ScannedLength = 1000, RawData = new byte[850, 256] };
            currSeg.GenerateFilterSandbox(new int[256], new ConfigDetails(), frmMain.RatioFilename, frmMain.activePlate.Thickness, MainForm.MultiplyFilterLength(), currTrack.ChannelsToRemove());
            currTrack.Position = new PointF(0, 800);
            currTrack.End = new PointF(1000, 800);
            currTrack.Segments.Add(currSeg);
            frmMain.activePlate.Tracks.Add(currTrack);

            TankFileHelper.SaveFullTank(MainForm.DataLocation, frmMain.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
        }

        private void btnLanguage_Click(object sender, EventArgs e)
        {
            var frm = new FrmLanguage();
            frm.TopMost = true;

            // The dialog starts on the current culture. Cancelling leaves the settings unchanged.
            frm.Culture = Application.CurrentCulture;
            DialogResult result = frm.ShowDialog();
            if (result == DialogResult.OK)
            {
                SetLanguage(frm.Culture);
            }
        }

        private void SetLanguage(CultureInfo culture)
        {
            // The settings are saved before Application.Restart, because the restart ends this
            // process.
            Application.CurrentCulture = culture;

            frmMain.UniversalLanguage = false;

            frmMain.InspectionStat.Language = culture.Name;
            frmMain.InspectionStat.UniversalLanguage = "false";
            frmMain.InspectionStat.Save(MainForm.DataLocation);

            Application.Restart();
        }

        private void chkBxSim_CheckedChanged(object sender, EventArgs e)
        {
            frmMain.InspectionStat.AllowSimulatedScanner = chkBxSim.Checked;
            // If a tank is open, its file is saved again, and the equipment serial is refreshed
            // first when the scanner is connected.
            if (frmMain.activeTank != null)
            {
                if (frmMain.Fm3Scanner.CurrentState == ScannerBase.State.Connected)
                {
                    frmMain.activeTank.EquipmentSerial = frmMain.Fm3Scanner.GetSerial();
                }
                TankFileHelper.SaveTank(MainForm.DataLocation, frmMain.activeTank, MainForm.Mode == MainForm.ProgramMode.MFLi3000);
            }

            frmMain.InspectionStat.Save(MainForm.DataLocation);
        }

        private void btnReprocess_Click(object sender, EventArgs e)
        {
            // Reprocessing runs only after the user answers Yes.
            FrmMessageBox msg = new FrmMessageBox();
            DialogResult resultText = msg.Show(Properties.Resources.PnlOptions_Reprocess_Question, Properties.Resources.Dialog_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (resultText == System.Windows.Forms.DialogResult.Yes)
            { frmMain.ReprocessOldInspection(); }
        }

        private void BtnPalettes_CheckedChanged(object sender, EventArgs e)
        {
            // While the palette editor is visible, the language, service and reprocess buttons are
            // disabled, so none of them can act while a palette edit is in progress.
            tableLayoutPanel2.Visible = BtnPalettes.Checked;
            btnReprocess.Enabled = !BtnPalettes.Checked;
            btnLanguage.Enabled = !BtnPalettes.Checked;
            BtnService.Enabled = !BtnPalettes.Checked;
        }

        private void listBxColours_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            Brush textBrush = Brushes.Black;

            // With the Selected flag cleared by XOR, DrawBackground paints the supplied purple
            // back colour instead of the system highlight colour. White text keeps the item
            // readable.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                textBrush = Brushes.White;
                e = new DrawItemEventArgs(
                    e.Graphics, e.Font, e.Bounds,
                    e.Index, e.State ^ DrawItemState.Selected,
                    Color.White, Color.FromArgb(84, 22, 110));
            }

            // Draw the background of the ListBox control for each item
            e.DrawBackground();

            Rectangle bounds = e.Bounds;

            // Display the string
            if (frmMain.ColourSettings.ContainsKey((string)listBxColours.Items[e.Index]))
            {
                ColourSettingsList clr = frmMain.ColourSettings[(string)listBxColours.Items[e.Index]];
                // The swatch is 17 px wide at the right edge. For a 200 px row it spans X+182 to
                // X+198, and the text area is cut to 180 px. The cut is made only when the width
                // is above 21, so the text width stays positive.
                Rectangle rect = new Rectangle(e.Bounds.X + e.Bounds.Width - 18, e.Bounds.Y, 17, e.Bounds.Height);
                // The 90 degree angle makes the gradient vertical. Its two colours are replaced by
                // the palette's blend on the next line.
                LinearGradientBrush linearBrush = new LinearGradientBrush(rect, Color.Red, Color.Green, 90f);
                linearBrush.InterpolationColors = ColourBarGenerator.GetColorBlend(clr);
                e.Graphics.FillRectangle(linearBrush, rect.X, rect.Y + 1, rect.Width, rect.Height - 2);
                linearBrush.Dispose();

                if (bounds.Width > 21)
                {
                    bounds.Width -= 20;
                }
            }

            StringFormat sf = StringFormat.GenericDefault;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            // The text comes from the resource named for the map. If the resource is missing, the
            // bare enum name is drawn.
            MainForm.ColourMaps col = (MainForm.ColourMaps)Enum.Parse(typeof(MainForm.ColourMaps), listBxColours.Items[e.Index].ToString());
            string resString = col.ToResourceName();
            string text = Properties.Resources.ResourceManager.GetString(resString);
            if (text == null) { text = Enum.GetName(typeof(MainForm.ColourMaps), (int)col); }
            e.Graphics.DrawString(text, e.Font, textBrush, bounds, sf);

            // If the ListBox has focus, draw the focus rectangle around the selected item.
            e.DrawFocusRectangle();
        }

        private void listBxColours_SelectedValueChanged(object sender, EventArgs e)
        {
            string s = (string)listBxColours.SelectedItem;

            MainForm.ColourMaps col = (MainForm.ColourMaps)Enum.Parse(typeof(MainForm.ColourMaps), s);

            // The handler's earlier subscription state is recorded so that it is reattached only
            // if it was attached before. During OnLoad's binding it stays detached.
            var subscribed = colPnlRaw.IsSubscribed("ValueChanged");
            colPnlRaw.ValueChanged -= colPnlRaw_ValueChanged;
            // For RealtimeBinary, only palettes with at least one entry whose endRatio is 0.5 are
            // offered. The float.Epsilon tolerance means the value must match almost exactly. Each
            // palette is added at most once because of the break.
            if (col == MainForm.ColourMaps.RealtimeBinary)
            {
                BindingList<ColorSettingEntry> list = new BindingList<ColorSettingEntry>();
                foreach (var entry in list2)
                {
                    for (int i = 0; i < entry.Colors.Count; i++)
                    {
                        if (Math.Abs((entry.Colors[i].endRatio) - 0.5f) < float.Epsilon)
                        {
                            list.Add(entry);
                            break;
                        }
                    }
                }
                colPnlRaw.Colors = list;
            }
            else
            {
                colPnlRaw.Colors = list2;
            }
            colPnlRaw.Enabled = true;
            // Value is assigned before the handler is restored, so any ValueChanged raised
            // here does not reach colPnlRaw_ValueChanged. Maps with no stored setting keep the panel's
            // current value.
            if (frmMain.ColourSettings.ContainsKey(s))
            {
                colPnlRaw.Value = frmMain.ColourSettings[s];
            }
            if (subscribed)
                colPnlRaw.ValueChanged += colPnlRaw_ValueChanged;
        }

        private void colPnlRaw_ValueChanged(object sender, EventArgs e)
        {
            // Only maps that already have an entry are updated. Every change is saved to disk, and
            // the list is repainted so its swatch shows the new palette.
            if (listBxColours.SelectedItem != null && frmMain.ColourSettings.ContainsKey((string)listBxColours.SelectedItem))
            {
                frmMain.ColourSettings[(string)listBxColours.SelectedItem] = colPnlRaw.Value;
                frmMain.SaveColourSettings();
                listBxColours.Invalidate();
            }
        }

        private void cbSuggestedThresholdReset_CheckedChanged(object sender, EventArgs e)
        {
            // This only updates the flag in memory. It is written to disk by later
            // InspectionStat.Save calls, such as those in chkBxSim_CheckedChanged and SetLanguage.
            frmMain.InspectionStat.ResetThreshold = cbSuggestedThresholdReset.Checked;
        }
    }
}

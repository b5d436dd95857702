/*
 * Shows a borderless dialog where the user picks a check category and types a comment, plus a
 * whole-number percentage for the percentage category only. Text is entered through on-screen
 * keyboards that open when a text box is clicked. The combo box is filled in the enum's numeric
 * order, so a selected index casts straight back to a ProveUpType, and index 6 is the percentage
 * entry. Every change re-runs CheckWeAreFilledIn to enable or disable Accept. Accept raises
 * UserFeedback and closes; Cancel only closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MilaBex;
using MilaBex.FileFormats.FMTank;

namespace Floormap3D.Forms
{
    public delegate void ProveUpResponse(string response, ProveUpType type, int percentage);

    public partial class FrmProveUp : Form
    {
        /// <summary>
        /// Win32 call, used when the form loads, to bring this window in front of other windows.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Raised only from Accept, with the comment, the category and the percentage.
        /// </summary>
        public event ProveUpResponse UserFeedback;

        public FrmProveUp()
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            PopulateDropdownList();
        }

        /// <summary>
        /// Adds one display string per enum value, in the enum's numeric order. A value missing
        /// from the switch would add nothing and shift every later index off its enum value.
        /// </summary>
        private void PopulateDropdownList()
        {
            foreach (ProveUpType t in Enum.GetValues(typeof (ProveUpType)).Cast<ProveUpType>())
            {
                switch (t)
                {
                    case ProveUpType.ReScan:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_ReScan);
                        break;
                    case ProveUpType.TopSurfacePits:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Top_Surface_Pits);
                        break;
                    case ProveUpType.Dents:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Dents);
                        break;
                    case ProveUpType.SmallPatchPlates:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Small_Patch_Plates);
                        break;
                    case ProveUpType.Weldments:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Weldments);
                        break;
                    case ProveUpType.CorrosionUHS:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Corrosion_Under_Hand_Scan);
                        break;
                    case ProveUpType.PercentageAdjustment:
                        cbTypes.Items.Add(Properties.Resources.FrmProveUp_PopulateDropdownList_Percentage_Adjustment);
                        break;
                }
            }
        }

        /// <summary>
        /// Pre-fills the dialog to edit an earlier entry. The text boxes are filled before the
        /// category is chosen because setting SelectedIndex fires cbTypes_SelectedIndexChanged.
        /// That handler then sets the percentage box and the Accept button from these values.
        /// </summary>
        public FrmProveUp(string comment, ProveUpType theType, string percentage)
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;
            PopulateDropdownList();
            tbPercent.Text = percentage;
            tbResponse.Text = comment;
            switch (theType)
            {
                case ProveUpType.ReScan:
                    cbTypes.SelectedIndex = 0;
                    break;
                case ProveUpType.TopSurfacePits:
                    cbTypes.SelectedIndex = 1;
                    break;
                case ProveUpType.Dents:
                    cbTypes.SelectedIndex = 2;
                    break;
                case ProveUpType.SmallPatchPlates:
                    cbTypes.SelectedIndex = 3;
                    break;
                case ProveUpType.Weldments:
                    cbTypes.SelectedIndex = 4;
                    break;
                case ProveUpType.CorrosionUHS:
                    cbTypes.SelectedIndex = 5;
                    break;
                case ProveUpType.PercentageAdjustment:
                    cbTypes.SelectedIndex = 6;
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            //Draw a border around the edge of the dialog
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Sets the warning icon, then shows the form modally; the entry itself reaches the caller
        /// through UserFeedback.
        /// </summary>
        public DialogResult Show()
        {
            pBIcon.Image = Icons.exclamation;
            return ShowDialog();
        }

        private void BtnAccept_Click(object sender, EventArgs e)
        {
            // Only PercentageAdjustment (index 6) reads the box: an empty box gives 0, and the
            // text "15" gives 15.
            var percentage = cbTypes.SelectedIndex != 6 || tbPercent.Text == string.Empty ? 0 : int.Parse(tbPercent.Text);
            // The cast relies on the list index equalling the enum value, so index 2 gives Dents.
            UserFeedback(tbResponse.Text, (ProveUpType) cbTypes.SelectedIndex, percentage);
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cbTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only index 6, the percentage entry, takes a percentage.
            tbPercent.Enabled = cbTypes.SelectedIndex == 6;
            BtnAccept.Enabled = CheckWeAreFilledIn();
        }

        /// <summary>
        /// Accept needs a category and a comment. The percentage category also needs a percentage,
        /// so index 6 with a comment but an empty percentage returns false.
        /// </summary>
        private bool CheckWeAreFilledIn()
        {
            if (cbTypes.SelectedIndex == -1)
                return false;
            if (tbResponse.Text == string.Empty)
                return false;
            if (cbTypes.SelectedIndex != 6) return true;
            return tbPercent.Text != string.Empty;
        }

        private void tbResponse_Click(object sender, EventArgs e)
        {
            var txtBox = (TextBox) sender;
            // The keyboard dialog edits the clicked box, and the check runs after it closes so
            // Accept reflects the new text.
            using (var keypad = new MilaBex.Controls.Keyboard.FrmKeyboard(txtBox))
                keypad.ShowDialog();
            BtnAccept.Enabled = CheckWeAreFilledIn();
        }

        private void tbPercent_Click(object sender, EventArgs e)
        {
            var txtBox = (TextBox) sender;
            // A numeric keyboard is used here because the percentage is later read with int.Parse.
            using (var keypad = new MilaBex.Controls.NumericKeyboard.FrmNumericKeyboard(txtBox))
                keypad.ShowDialog();
            BtnAccept.Enabled = CheckWeAreFilledIn();
        }

        private void FrmProveUp_Load(object sender, EventArgs e)
        {
            try
            {
                SetForegroundWindow(Handle);
            }
            catch (EntryPointNotFoundException)
            {
                // Mono's user32 has no SetForegroundWindow.
            }
        }
    }
}

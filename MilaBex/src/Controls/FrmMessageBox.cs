/*
 * Shows a modal dialog and reports which of up to three buttons was pressed, optionally with a
 * typed answer. Show relabels the buttons, stores the DialogResult each button returns in the
 * Btn*Result fields, picks an icon, and then blocks in ShowDialog until a click handler copies one
 * of those results into DialogResult. For a typed answer, EnableDataEntry must be called before
 * Show. Tapping the text box then opens a numeric or full keyboard form over this one, and
 * pressing Btn1 passes the text to UserFeedback. HideDataEntry switches back to a plain message.
 */
using MilaBex.Controls.Keyboard;
using MilaBex.Controls.NumericKeyboard;
using MilaBex.Controls.Universal;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls
{
    public partial class FrmMessageBox : Form
    {
        /// <summary>
        /// Btn1Result, Btn2Result and Btn3Result are set by Show for the chosen button layout and
        /// are read by the matching click handlers.
        /// </summary>
        protected DialogResult Btn1Result;

        protected DialogResult Btn2Result;

        protected DialogResult Btn3Result;
        /// <summary>
        /// Set by EnableDataEntry. When true, tbResponse_Click opens FrmNumericKeyboard; when
        /// false, it opens FrmKeyboard.
        /// </summary>
        protected bool numericKeyboard;

        /// <summary>
        /// Win32 call that the Load handler uses to bring this dialog in front of other windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Initialises a new instance of the FrmMessageBox class.
        /// </summary>
        public FrmMessageBox()
        {
            this.InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            this.UseWaitCursor = false;
            this.DoubleBuffered = true;
            // The label starts with no image; SetLabelImage can add one later.
            this.LblText.Image = null;
        }

        /// <summary>
        /// Event that is raised with the entered response when user presses Btn1 while data entry is shown
        /// </summary>
        public event MessageBoxResponse UserFeedback;

        /// <summary>
        /// The user has selected Btn3 option
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Details of the event</param>
        protected void Btn3_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and makes ShowDialog return that
            // value. In the YesNo and OKCancel layouts, Btn3 carries the second answer, for
            // example No.
            this.DialogResult = this.Btn3Result;
        }

        /// <summary>
        /// Draw a border around the form
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws the outline by hand, because the constructor removes the form border.
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Set the label images
        /// </summary>
        /// <param name="image">The image to use in the label.</param>
        public void SetLabelImage(Image image)
        {
            this.LblText.Image = image;
        }

        /// <summary>
        /// The user has selected Btn2 option
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Details of the event</param>
        protected void Btn2_Click(object sender, EventArgs e)
        {
            this.DialogResult = this.Btn2Result;
        }

        /// <summary>
        /// Shows the message box with the specified text, caption,
        /// buttons and icon.
        /// </summary>
        /// <param name="Text">The text to display in the message box.</param>
        /// <param name="Title">The text to display in the title bar of the message box.</param>
        /// <param name="Buttons">One of the <see cref="System.Windows.Forms.MessageBoxButtons" />
        /// values that specifies which buttons to display in the message box.</param>
        /// <param name="icon">One of the <see cref="System.Windows.Forms.MessageBoxIcon" />
        /// values that specifies which icon to display in the message box.</param>
        /// <returns>One of the <see cref="System.Windows.Forms.DialogResult" />
        /// values.</returns>
        public DialogResult Show(string Text, string Title, MessageBoxButtons Buttons, MessageBoxIcon icon)
        {
            this.scrTYesNo.Text = Title;
            this.LblText.Text = Text;

            this.UseWaitCursor = false;
            Cursor.Current = Cursors.Default;

            // All buttons are made visible again first, because an earlier call may have hidden
            // some of them. Each case then hides the buttons it does not use.
            this.Btn1.Visible = true;
            this.Btn2.Visible = true;
            this.Btn3.Visible = true;
            // Two-button layouts use Btn1 and Btn3, which sit in columns 0 and 2, and leave the
            // middle button hidden. A value with no case, such as RetryCancel, keeps the results
            // and texts from before and shows all three buttons.
            switch (Buttons)
            {
                case MessageBoxButtons.YesNoCancel:
                    this.Btn1Result = DialogResult.Yes;
                    this.Btn1.Text = Icons.FrmMessageBox_Show_Yes;
                    this.Btn2Result = DialogResult.No;
                    this.Btn2.Text = Icons.FrmMessageBox_Show_No;
                    this.Btn3Result = DialogResult.Cancel;
                    this.Btn3.Text = Icons.FrmMessageBox_Show_Cancel;
                    break;

                case MessageBoxButtons.YesNo:
                    this.Btn1Result = DialogResult.Yes;
                    this.Btn1.Text = Icons.FrmMessageBox_Show_Yes;
                    this.Btn2.Visible = false;
                    this.Btn3Result = DialogResult.No;
                    this.Btn3.Text = Icons.FrmMessageBox_Show_No;
                    break;

                case MessageBoxButtons.OKCancel:
                    this.Btn1Result = DialogResult.OK;
                    this.Btn1.Text = Icons.FrmMessageBox_Show_OK;
                    this.Btn3Result = DialogResult.Cancel;
                    this.Btn3.Text = Icons.FrmMessageBox_Show_Cancel;
                    this.Btn2.Visible = false;
                    break;

                case MessageBoxButtons.OK:
                    this.Btn1Result = DialogResult.OK;
                    this.Btn1.Text = Icons.FrmMessageBox_Show_OK;
                    this.Btn2.Visible = false;
                    this.Btn3.Visible = false;
                    break;
            }

            // Error and Stop share Hand's value, Warning shares Exclamation's and Information
            // shares Asterisk's, so those members reach the same cases. Any other value throws
            // before the dialog is shown.
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    this.pBIcon.Image = Icons.error;
                    break;

                case MessageBoxIcon.Exclamation:
                    this.pBIcon.Image = Icons.exclamation;
                    break;

                case MessageBoxIcon.Asterisk:
                    this.pBIcon.Image = Icons.information;
                    break;

                case MessageBoxIcon.None:
                    this.pBIcon.Image = null;
                    break;

                case MessageBoxIcon.Question:
                    this.pBIcon.Image = Icons.help;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("icon");
            }

            // The chosen picture also becomes the form's window icon. With None, the icon set
            // earlier stays in place.
            if (this.pBIcon.Image != null)
            {
                // A temporary bitmap copy is made only to obtain an icon handle, and it is
                // disposed as soon as the icon is created.
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.pBIcon.Image))
                {
                    IntPtr hIcon = bmp.GetHicon();
                    this.Icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
                    try
                    {
                        DestroyIcon(hIcon);
                    }
                    catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
                    {
                        // Not every platform has user32; the form keeps its icon all the same.
                    }
                }
            }

            // Blocks until a button sets DialogResult or the form is closed some other way.
            return this.ShowDialog();
        }

        /// <summary>
        /// The user has selected Btn1 option
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Details of the event</param>
        protected void Btn1_Click(object sender, EventArgs e)
        {
            this.DialogResult = this.Btn1Result;
            // A visible question label is the sign that data entry is on. The answer is passed
            // only in that case, after DialogResult is already set.
            if (this.lblQuestion.Visible)
            {
                this.UserFeedback(this.tbResponse.Text);
            }
        }

        /// <summary>
        /// Call before Show. For example, EnableDataEntry("Qty", "1", true) shows the prompt "Qty",
        /// fills the text box with 1, and opens the numeric keyboard when the box is tapped.
        /// </summary>
        public void EnableDataEntry(string label, string defaultValue, bool numeric)
        {
            this.lblQuestion.Visible = true;
            this.lblQuestion.Text = label;
            this.tbResponse.Visible = true;
            this.tbResponse.Text = defaultValue;
            this.numericKeyboard = numeric;
        }

        /// <summary>
        /// Clears both texts and hides the controls, so Btn1 stops raising UserFeedback.
        /// </summary>
        public void HideDataEntry()
        {
            this.lblQuestion.Visible = false;
            this.lblQuestion.Text = string.Empty;
            this.tbResponse.Visible = false;
            this.tbResponse.Text = string.Empty;
        }

        /// <summary>
        /// Only tbResponse's Click is wired to this handler, so sender is always the text box. It
        /// is handed to the keyboard form as its target, and the keyboard opens modally over the
        /// dialog.
        /// </summary>
        protected void tbResponse_Click(object sender, EventArgs e)
        {

            if (this.numericKeyboard)
            {
                using (FrmNumericKeyboard Keyboard = new FrmNumericKeyboard((Control)sender))
                {
                    Keyboard.ShowDialog();
                }
            }
            else
            {
                using (FrmKeyboard Keyboard = new FrmKeyboard((Control)sender))
                {
                    Keyboard.ShowDialog();
                }
            }
        }

        private void FrmMessageBox_Load(object sender, EventArgs e)
        {
            // TopMost is set again and the window asks for the foreground when it loads, so the
            // dialog is not left hidden behind other windows.
            this.TopMost = true;
            try
            {
                SetForegroundWindow(this.Handle);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Not every platform has user32; TopMost still brings the dialog up.
            }
        }
    }
}

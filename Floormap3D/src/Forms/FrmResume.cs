/*
 * Shows a reusable, borderless, topmost modal question box. Each Show call sets the captions of up
 * to three buttons, the DialogResult each one returns and the icon, all from MessageBox enum
 * values. Before calling Show, a caller can turn on a data-entry row with a question label, a
 * response text box and a reverse check box, and can set the keyboard bounds. Btn1 then raises
 * UserFeedback with the text and the check state. In the AbortRetryIgnore layout, Btn2 raises
 * LaterResume. Fields stored by EnableDataEntry are read later by the bounds methods and the check
 * box handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Floormap3D.Properties;
using MilaBex.Controls.Keyboard;
using MilaBex.Controls.NumericKeyboard;
using MilaBex;

#pragma warning disable 0618 // disable the 'is obsolete' warning

namespace Floormap3D.Forms
{
    public delegate void ResumeLater();
    public delegate void ResumeBoxResponse(string response, bool reverse);

    public class FrmResume : Form
    {
        /// <summary>
        /// Invoked directly from Btn1_Click whenever data entry is visible, so it must have a
        /// subscriber by then.
        /// </summary>
        public event ResumeBoxResponse UserFeedback;
        /// <summary>
        /// Invoked directly when Btn2 maps to Retry, so the resume-later layout needs a subscriber.
        /// </summary>
        public event ResumeLater LaterResume;
        
        /// <summary>
        /// Show sets these per layout; a button hidden by a layout keeps the result from an earlier
        /// call.
        /// </summary>
        protected DialogResult Btn1Result;
        protected DialogResult Btn2Result;
        protected DialogResult Btn3Result;

        protected bool numericKeyboard;

        protected string reverseDefaultValue;
        protected string forwardDefaultValue;

        protected double lengthOfPlate;
        protected double existingDefault;

        /// <summary>
        /// Minimum starts as UnitConverter.ConvertTo(160) and drops to zero only in
        /// SetKeyboardBounds. Maximum stays zero until SetKeyboardBounds or SetKeyboardMaximum
        /// runs.
        /// </summary>
        public decimal KeyboardMaximum;
        public decimal KeyboardMinimum = (decimal)UnitConverter.ConvertTo(160);

        /// <summary>
        /// Set on the first tap of the text box and never cleared. After that, toggling the check
        /// box no longer overwrites what the operator typed.
        /// </summary>
        bool change;

        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected global::MilaBex.Controls.Universal.LocalisedButton Btn1;
        protected global::MilaBex.Controls.Universal.LocalisedButton Btn2;
        protected global::MilaBex.Controls.Universal.LocalisedButton Btn3;
        protected global::MilaBex.Controls.ScreenTitle scrTYesNo;
        protected System.Windows.Forms.Label LblText;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        protected System.Windows.Forms.PictureBox pBIcon;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.TextBox tbResponse;
        private System.ComponentModel.IContainer components;
        private global::MilaBex.Controls.Universal.LocalisedCheckBox cbChecking;

        public FrmResume()
        {
            InitializeComponent();
            // With no border, OnPaint draws the only outline.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            change = false;
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        public DialogResult Show(string Text, string Title, MessageBoxButtons Buttons, MessageBoxIcon icon)
        {
            // Changes the text on this message box so it can be reused.

            scrTYesNo.Text = Title;
            LblText.Text = Text;

            // All three buttons are made visible again because a reused form may still have some
            // hidden from an earlier layout.
            Btn1.Visible = true;
            Btn2.Visible = true;
            Btn3.Visible = true;

            switch (Buttons)
            {
                case MessageBoxButtons.YesNoCancel:
                    Btn1Result = DialogResult.Yes;
                    Btn1.Text = Resources.FrmResume_Show_Yes;
                    Btn2Result = DialogResult.No;
                    Btn2.Text = Resources.FrmResume_Show_No;
                    Btn3Result = DialogResult.Cancel;
                    Btn3.Text = Resources.FrmResume_Show_Cancel;
                    break;
                // Uses Btn1 and Btn3, so the answers sit at the outer positions and the middle
                // slot is empty.
                case MessageBoxButtons.YesNo:
                    Btn1Result = DialogResult.Yes;
                    Btn1.Text = Resources.FrmResume_Show_Yes;
                    Btn2.Visible = false;
                    Btn3Result = DialogResult.No;
                    Btn3.Text = Resources.FrmResume_Show_No;
                    break;
                case MessageBoxButtons.OKCancel:
                    Btn1Result = DialogResult.OK;
                    Btn1.Text = Resources.FrmResume_Show_OK;
                    Btn3Result = DialogResult.Cancel;
                    Btn3.Text = Resources.FrmResume_Show_Cancel;
                    Btn2.Visible = false;
                    break;
                case MessageBoxButtons.OK:
                    Btn1Result = DialogResult.OK;
                    Btn1.Text = Resources.FrmResume_Show_OK;
                    Btn2.Visible = false;
                    Btn3.Visible = false;
                    break;
                // Returns OK, Retry or Cancel, never Abort or Ignore. Btn2 gets the resume-later
                // caption. RetryCancel matches no case, so it keeps the previous captions and
                // results.
                case MessageBoxButtons.AbortRetryIgnore:
                    Btn1Result = DialogResult.OK;
                    Btn1.Text = Resources.FrmResume_Show_OK;
                    Btn2Result = DialogResult.Retry;
                    Btn2.Text = Resources.FrmResume_Show_Resume_Later;
                    Btn3Result = DialogResult.Cancel;
                    Btn3.Text = Resources.FrmResume_Show_Cancel;
                    break;
            }
            // add icon
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    pBIcon.Image = global::MilaBex.Icons.error;
                    break;
                case MessageBoxIcon.Exclamation:
                    pBIcon.Image = global::MilaBex.Icons.exclamation;
                    break;
                case MessageBoxIcon.Asterisk:
                    pBIcon.Image = global::MilaBex.Icons.information;
                    break;
                case MessageBoxIcon.None:
                    pBIcon.Image = null;
                    break;
                case MessageBoxIcon.Question:
                    pBIcon.Image = global::MilaBex.Icons.help;
                    break;
                // Error and Stop share Hand's value, Warning shares Exclamation's and Information
                // shares Asterisk's. Only a cast integer reaches this, and by then the text and
                // buttons have already changed.
                default:
                    throw new NotImplementedException();
            }

            // Blocks until a click assigns DialogResult, which closes the modal form.
            return ShowDialog();
        }

        protected void Btn3_Click(object sender, EventArgs e)
        {
            DialogResult = Btn3Result;
        }

        protected void Btn2_Click(object sender, EventArgs e)
        {

            DialogResult = Btn2Result;
            if (Btn2Result == DialogResult.Retry)
                LaterResume();
        }

        protected void Btn1_Click(object sender, EventArgs e)
        {
            DialogResult = Btn1Result;
            // lblQuestion's visibility serves as the data-entry flag; only EnableDataEntry and
            // HideDataEntry change it.
            if (lblQuestion.Visible)
            {
                UserFeedback(tbResponse.Text, cbChecking.Checked);
            }
        }

        public void EnableDataEntry(string label, string defaultValue, string checkboxValue, bool numeric, string reverseDefault, double fullLength, double exDefault, bool reverseChecked)
        {
            // allows for some extra data to be entered when the user
            // is checking out a plate


            lblQuestion.Visible = true;
            lblQuestion.Text = label;
            tbResponse.Visible = true;
            tbResponse.Text = reverseChecked ? reverseDefault : defaultValue;
            cbChecking.Visible = true;
            cbChecking.Text = checkboxValue;
            forwardDefaultValue = defaultValue;
            reverseDefaultValue = reverseDefault;
            // Both defaults are stored before this line because setting Checked can raise
            // CheckedChanged. While change is false, that handler swaps the text to the default
            // matching the new state, e.g. reverseChecked true puts reverseDefault in the box.
            cbChecking.Checked = reverseChecked;

            numericKeyboard = numeric;
            // Read only by GetMaximum, so call this before SetKeyboardBounds or
            // SetKeyboardMaximum.
            lengthOfPlate = fullLength;
            existingDefault = exDefault;
        }

        public void DisableResume()
        {
            Btn2.Enabled = false;
        }

        public void EnableReverseCheckbox(bool enabled)
        {
            cbChecking.Enabled = enabled;
            cbChecking.Visible = enabled;
        }

        /// <summary>
        /// Also hides the check box that EnableReverseCheckbox may have shown.
        /// </summary>
        public void HideDataEntry()
        {
            // sister method to above method (see its comments)

            lblQuestion.Visible = false;
            lblQuestion.Text = string.Empty;
            tbResponse.Visible = false;
            tbResponse.Text = string.Empty;
            cbChecking.Visible = false;
            cbChecking.Text = string.Empty;
        }

        /// <summary>
        /// Passes GetMaximum's already converted value through ConvertFrom and then ConvertTo
        /// again, and allows entries down to zero.
        /// </summary>
        public void SetKeyboardBounds()
        {
            KeyboardMaximum = (decimal)UnitConverter.ConvertTo(UnitConverter.ConvertFrom(GetMaximum()));
            KeyboardMinimum = (decimal)0;
        }

        /// <summary>
        /// Uses GetMaximum directly and leaves the minimum unchanged, initially the converted 160.
        /// </summary>
        public void SetKeyboardMaximum()
        {
            KeyboardMaximum = (decimal)GetMaximum();
        }

        protected void tbResponse_Click(object sender, EventArgs e)
        {
            change = true;
            if (numericKeyboard)
            {
                // Opened modally on the tapped text box with the bounds as they stand now. Bounds
                // set after the tap do not apply until the next tap.
                FrmNumericKeyboard t = new FrmNumericKeyboard((Control)sender);
                t.Maximum = KeyboardMaximum;
                t.Minimum = KeyboardMinimum;
                t.CheckBounds = true;
                t.ShowDialog();
                t.Dispose();
            }
            else
            {
                FrmKeyboard t = new FrmKeyboard((Control)sender);
                t.ShowDialog();
                t.Dispose();
            }
        }

        private double GetMaximum()
        {
            // Abs makes the order irrelevant: plate 2000 with existing 2500 gives 500, the same as
            // 2500 with 2000.
            double x = Math.Abs(lengthOfPlate - (existingDefault));
            return MilaBex.UnitConverter.ConvertTo(x);
        }

        private void cbChecking_CheckedChanged(object sender, EventArgs e)
        {
            // Swaps between the two defaults stored by EnableDataEntry until the operator has
            // tapped the text box.
            if (!change)
                tbResponse.Text = cbChecking.Checked ? reverseDefaultValue : forwardDefaultValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Btn1 to Btn3 fill row 2 of the outer table, and the title and inner table span all three
        /// columns above them. The inner table holds the icon, message, check box and the question
        /// and response pair.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmResume));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.Btn1 = new global::MilaBex.Controls.Universal.LocalisedButton();
            this.Btn2 = new global::MilaBex.Controls.Universal.LocalisedButton();
            this.Btn3 = new global::MilaBex.Controls.Universal.LocalisedButton();
            this.scrTYesNo = new global::MilaBex.Controls.ScreenTitle(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.LblText = new System.Windows.Forms.Label();
            this.pBIcon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tbResponse = new System.Windows.Forms.TextBox();
            this.lblQuestion = new System.Windows.Forms.Label();
            this.cbChecking = new global::MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.Btn1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.Btn2, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.Btn3, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.scrTYesNo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Btn1
            // 
            this.Btn1.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn1, "Btn1");
            this.Btn1.ForeColor = System.Drawing.Color.White;
            this.Btn1.Name = "Btn1";
            this.Btn1.UseVisualStyleBackColor = false;
            this.Btn1.Click += new System.EventHandler(this.Btn1_Click);
            // 
            // Btn2
            // 
            this.Btn2.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn2, "Btn2");
            this.Btn2.ForeColor = System.Drawing.Color.White;
            this.Btn2.Name = "Btn2";
            this.Btn2.UseVisualStyleBackColor = false;
            this.Btn2.Click += new System.EventHandler(this.Btn2_Click);
            // 
            // Btn3
            // 
            this.Btn3.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn3, "Btn3");
            this.Btn3.ForeColor = System.Drawing.Color.White;
            this.Btn3.Name = "Btn3";
            this.Btn3.UseVisualStyleBackColor = false;
            this.Btn3.Click += new System.EventHandler(this.Btn3_Click);
            // 
            // scrTYesNo
            // 
            resources.ApplyResources(this.scrTYesNo, "scrTYesNo");
            this.scrTYesNo.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTYesNo, 3);
            this.scrTYesNo.ForeColor = System.Drawing.Color.White;
            this.scrTYesNo.Name = "scrTYesNo";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
            this.tableLayoutPanel2.Controls.Add(this.LblText, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.pBIcon, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.cbChecking, 1, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // LblText
            // 
            resources.ApplyResources(this.LblText, "LblText");
            this.LblText.Name = "LblText";
            // 
            // pBIcon
            // 
            resources.ApplyResources(this.pBIcon, "pBIcon");
            this.pBIcon.Name = "pBIcon";
            this.pBIcon.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.tbResponse, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblQuestion, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tbResponse
            // 
            resources.ApplyResources(this.tbResponse, "tbResponse");
            this.tbResponse.Name = "tbResponse";
            this.tbResponse.Click += new System.EventHandler(this.tbResponse_Click);
            // 
            // lblQuestion
            // 
            resources.ApplyResources(this.lblQuestion, "lblQuestion");
            this.lblQuestion.Name = "lblQuestion";
            // 
            // cbChecking
            // 
            resources.ApplyResources(this.cbChecking, "cbChecking");
            this.cbChecking.Name = "cbChecking";
            this.cbChecking.UseVisualStyleBackColor = true;
            this.cbChecking.CheckedChanged += new System.EventHandler(this.cbChecking_CheckedChanged);
            // 
            // FrmResume
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FrmResume";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

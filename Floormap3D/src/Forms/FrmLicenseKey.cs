/*
 * Collects a license key from the user and shows this machine's fingerprint so that it can be
 * copied out. The key can be typed through an on-screen keyboard dialog or pasted from the
 * clipboard. Both routes end in CheckActivationKey, which enables OK only while the text fits the
 * key pattern and otherwise flags the box through the error provider. OK and Cancel only set
 * DialogResult and close, and the caller then reads Key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MilaBex.Controls.Keyboard;

using Floormap3D.Properties;

namespace Floormap3D.Forms
{
    /// <summary>
    /// Asks the user for their license key. This is in the short form e.g. AAAA-BBBB-CCCC-DDDD-EEEE
    /// </summary>
    public partial class FrmLicenseKey : Form
    {
        /// <summary>
        /// Returns the key with surrounding whitespace removed.
        /// </summary>
        public string Key
        {
            get
            {
                // The getter only trims the text. The pattern check lives in CheckActivationKey,
                // so a caller reading Key after Cancel still gets whatever text is in the box.
                return this.txtBxActivationKey.Text.Trim();
            }

            set
            {
            }
        }

        /// <summary>
        /// The pattern is five groups of four hex digits joined by hyphens, e.g.
        /// 1A2B-3C4D-5E6F-7A8B-9C0D. Because IsMatch runs without anchors, the match may sit
        /// anywhere inside longer text.
        /// </summary>
        Regex licRegEx = new Regex(@"([0-9a-fA-F]{4}-){4}[0-9a-fA-F]{4}");
        
        public FrmLicenseKey()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            TopMost = true; // Some of the larger keypads are obscured by the parent window.

            // Shows the first entry of the fingerprint value so that btnCopy can put it on the
            // clipboard.
            txtBxHid.Text = ZENRITIX.LicenseServer.Data.FingerPrint.Value()[0];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // DrawRectangle covers one pixel more than the size it is given, so subtracting 1
            // keeps the right and bottom edges inside the form. On a 400-wide form the line runs
            // from x 0 to 399.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height-1);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void txtBxActivationKey_Click(object sender, EventArgs e)
        {
            FrmKeyboard k = new FrmKeyboard((Control)sender);
            k.WindowState = FormWindowState.Normal;
            k.Text = string.Empty;
            if (k.WindowState == FormWindowState.Normal)
            {
                k.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }
            // The form stays disabled while the keyboard dialog is open. It is re-enabled only
            // after the typed key has been checked.
            this.Enabled = false;
            k.ShowDialog();
            CheckActivationKey();
            this.Enabled = true;
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtBxHid.Text);
        }

        /// <summary>
        /// Determines if the activation key is valid - if it is, enable the OK button
        /// </summary>
        void CheckActivationKey()
        {
            if (!this.licRegEx.IsMatch(this.txtBxActivationKey.Text))
            {
                this.BtnOK.Enabled = false;
                this.errorProvider1.SetError(this.txtBxActivationKey, Resources.FrmLicenseKey_Invalid);
            }
            else
            {
                this.BtnOK.Enabled = true;
                this.errorProvider1.SetError(this.txtBxActivationKey, "");
            }
        }

        private void txtBxActivationKey_Validating(object sender, CancelEventArgs e)
        {
            CheckActivationKey();
        }

        private void BtnPasteKey_Click(object sender, EventArgs e)
        {
            this.txtBxActivationKey.Text = Clipboard.GetText();
            CheckActivationKey();
        }
    }
}

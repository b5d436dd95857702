namespace Floormap3D.Forms
{
    partial class FrmLicenseKey
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLicenseKey));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnOK = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.txtBxActivationKey = new System.Windows.Forms.TextBox();
            this.txtBxHid = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCopy = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnPasteKey = new MilaBex.Controls.Universal.LocalisedButton();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnOK, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtBxActivationKey, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtBxHid, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnCopy, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.BtnPasteKey, 2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnOK
            // 
            this.BtnOK.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnOK, "BtnOK");
            this.BtnOK.ForeColor = System.Drawing.Color.White;
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.UseVisualStyleBackColor = false;
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.ForeColor = System.Drawing.Color.White;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.screenTitle1, 3);
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // txtBxActivationKey
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.txtBxActivationKey, 2);
            resources.ApplyResources(this.txtBxActivationKey, "txtBxActivationKey");
            this.txtBxActivationKey.Name = "txtBxActivationKey";
            this.txtBxActivationKey.Click += new System.EventHandler(this.txtBxActivationKey_Click);
            this.txtBxActivationKey.Validating += new System.ComponentModel.CancelEventHandler(this.txtBxActivationKey_Validating);
            // 
            // txtBxHid
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.txtBxHid, 2);
            resources.ApplyResources(this.txtBxHid, "txtBxHid");
            this.txtBxHid.Name = "txtBxHid";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnCopy
            // 
            this.btnCopy.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.ForeColor = System.Drawing.Color.White;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.UseVisualStyleBackColor = false;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // BtnPasteKey
            // 
            this.BtnPasteKey.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnPasteKey, "BtnPasteKey");
            this.BtnPasteKey.ForeColor = System.Drawing.Color.White;
            this.BtnPasteKey.Name = "BtnPasteKey";
            this.BtnPasteKey.UseVisualStyleBackColor = false;
            this.BtnPasteKey.Click += new System.EventHandler(this.BtnPasteKey_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FrmLicenseKey
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmLicenseKey";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.Universal.LocalisedButton BtnOK;
        private MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private System.Windows.Forms.TextBox txtBxActivationKey;
        private System.Windows.Forms.TextBox txtBxHid;
        private System.Windows.Forms.Label label1;
        private MilaBex.Controls.Universal.LocalisedButton btnCopy;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private MilaBex.Controls.Universal.LocalisedButton BtnPasteKey;
    }
}

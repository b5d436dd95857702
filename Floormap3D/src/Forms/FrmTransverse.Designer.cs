namespace Floormap3D.Forms
{
    partial class FrmTransverse
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTransverse));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTransverseDetails = new MilaBex.Controls.Universal.LocalisedLabel();
            this.LrbCentreToOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.LrbAwayToOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.tbOffset = new System.Windows.Forms.TextBox();
            this.LlblOffset = new MilaBex.Controls.Universal.LocalisedLabel();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.LrbNearFromOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.scrTransverse = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnOK = new MilaBex.Controls.Universal.LocalisedButton();
            this.LrbAwayFromOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.LrbCentreFromOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.LrbNearToOrigin = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRBFreeScan = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblTransverseDetails, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.LrbCentreToOrigin, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.LrbAwayToOrigin, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.tbOffset, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.LlblOffset, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.LrbNearFromOrigin, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.scrTransverse, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnOK, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.LrbAwayFromOrigin, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.LrbCentreFromOrigin, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.LrbNearToOrigin, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lRBFreeScan, 1, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblTransverseDetails
            // 
            resources.ApplyResources(this.lblTransverseDetails, "lblTransverseDetails");
            this.lblTransverseDetails.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblTransverseDetails.Name = "lblTransverseDetails";
            // 
            // LrbCentreToOrigin
            // 
            resources.ApplyResources(this.LrbCentreToOrigin, "LrbCentreToOrigin");
            this.LrbCentreToOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbCentreToOrigin.Name = "LrbCentreToOrigin";
            this.LrbCentreToOrigin.TabStop = true;
            this.LrbCentreToOrigin.Tag = "Origin";
            this.LrbCentreToOrigin.UseVisualStyleBackColor = true;
            this.LrbCentreToOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // LrbAwayToOrigin
            // 
            resources.ApplyResources(this.LrbAwayToOrigin, "LrbAwayToOrigin");
            this.LrbAwayToOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbAwayToOrigin.Name = "LrbAwayToOrigin";
            this.LrbAwayToOrigin.TabStop = true;
            this.LrbAwayToOrigin.Tag = "Origin";
            this.LrbAwayToOrigin.UseVisualStyleBackColor = true;
            this.LrbAwayToOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // tbOffset
            // 
            resources.ApplyResources(this.tbOffset, "tbOffset");
            this.tbOffset.Name = "tbOffset";
            this.tbOffset.Click += new System.EventHandler(this.tbOffset_Click);
            // 
            // LlblOffset
            // 
            resources.ApplyResources(this.LlblOffset, "LlblOffset");
            this.LlblOffset.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LlblOffset.Name = "LlblOffset";
            // 
            // BtnCancel
            // 
            this.BtnCancel.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.ForeColor = System.Drawing.Color.White;
            this.BtnCancel.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // LrbNearFromOrigin
            // 
            resources.ApplyResources(this.LrbNearFromOrigin, "LrbNearFromOrigin");
            this.LrbNearFromOrigin.Checked = true;
            this.LrbNearFromOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbNearFromOrigin.Name = "LrbNearFromOrigin";
            this.LrbNearFromOrigin.TabStop = true;
            this.LrbNearFromOrigin.Tag = "Origin";
            this.LrbNearFromOrigin.UseVisualStyleBackColor = true;
            this.LrbNearFromOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // scrTransverse
            // 
            resources.ApplyResources(this.scrTransverse, "scrTransverse");
            this.scrTransverse.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTransverse, 3);
            this.scrTransverse.ForeColor = System.Drawing.Color.White;
            this.scrTransverse.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.scrTransverse.Name = "scrTransverse";
            // 
            // BtnOK
            // 
            this.BtnOK.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnOK, "BtnOK");
            this.BtnOK.ForeColor = System.Drawing.Color.White;
            this.BtnOK.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.UseVisualStyleBackColor = false;
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // LrbAwayFromOrigin
            // 
            resources.ApplyResources(this.LrbAwayFromOrigin, "LrbAwayFromOrigin");
            this.LrbAwayFromOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbAwayFromOrigin.Name = "LrbAwayFromOrigin";
            this.LrbAwayFromOrigin.Tag = "Origin";
            this.LrbAwayFromOrigin.UseVisualStyleBackColor = true;
            this.LrbAwayFromOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // LrbCentreFromOrigin
            // 
            resources.ApplyResources(this.LrbCentreFromOrigin, "LrbCentreFromOrigin");
            this.LrbCentreFromOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbCentreFromOrigin.Name = "LrbCentreFromOrigin";
            this.LrbCentreFromOrigin.TabStop = true;
            this.LrbCentreFromOrigin.Tag = "Origin";
            this.LrbCentreFromOrigin.UseVisualStyleBackColor = true;
            this.LrbCentreFromOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // LrbNearToOrigin
            // 
            resources.ApplyResources(this.LrbNearToOrigin, "LrbNearToOrigin");
            this.LrbNearToOrigin.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LrbNearToOrigin.Name = "LrbNearToOrigin";
            this.LrbNearToOrigin.TabStop = true;
            this.LrbNearToOrigin.Tag = "Origin";
            this.LrbNearToOrigin.UseVisualStyleBackColor = true;
            this.LrbNearToOrigin.CheckedChanged += new System.EventHandler(this.Lrb_CheckedChanged);
            // 
            // lRBFreeScan
            // 
            resources.ApplyResources(this.lRBFreeScan, "lRBFreeScan");
            this.lRBFreeScan.Name = "lRBFreeScan";
            this.lRBFreeScan.TabStop = true;
            this.lRBFreeScan.UseVisualStyleBackColor = true;
            // 
            // FrmTransverse
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmTransverse";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected MilaBex.Controls.Universal.LocalisedButton BtnOK;
        protected MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        protected MilaBex.Controls.ScreenTitle scrTransverse;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbAwayFromOrigin;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbNearFromOrigin;
        private MilaBex.Controls.Universal.LocalisedLabel LlblOffset;
        private System.Windows.Forms.TextBox tbOffset;
        private MilaBex.Controls.Universal.LocalisedLabel lblTransverseDetails;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbNearToOrigin;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbAwayToOrigin;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbCentreToOrigin;
        private MilaBex.Controls.Universal.LocalisedRadioButton LrbCentreFromOrigin;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBFreeScan;
    }
}

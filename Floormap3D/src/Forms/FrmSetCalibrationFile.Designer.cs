namespace Floormap3D.Forms
{
    partial class FrmSetCalibrationFile
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetCalibrationFile));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cbThickness = new System.Windows.Forms.ComboBox();
            this.cbCoating = new System.Windows.Forms.ComboBox();
            this.grpBxGains = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblMFL = new System.Windows.Forms.Label();
            this.lblStars = new System.Windows.Forms.Label();
            this.grpBxPlate = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtBxThickness = new System.Windows.Forms.TextBox();
            this.txtBxCoating = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBxMFL = new System.Windows.Forms.TextBox();
            this.txtBxSTARS = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblThickness = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblCoating = new MilaBex.Controls.Universal.LocalisedLabel();
            this.chkBoxAllThicknesses = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.nLRMFLGain = new MilaBex.Controls.NumericLeftRight();
            this.nLRSTARSGain = new MilaBex.Controls.NumericLeftRight();
            this.scrTYesNo = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnAccept = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.chkBxAdvanced = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.grpBxGains.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.grpBxPlate.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
            this.tableLayoutPanel2.Controls.Add(this.cbThickness, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.cbCoating, 2, 2);
            this.tableLayoutPanel2.Controls.Add(this.lblThickness, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblCoating, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.chkBoxAllThicknesses, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.grpBxGains, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.grpBxPlate, 2, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // cbThickness
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.cbThickness, 2);
            resources.ApplyResources(this.cbThickness, "cbThickness");
            this.cbThickness.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbThickness.FormattingEnabled = true;
            this.cbThickness.Name = "cbThickness";
            this.cbThickness.SelectedIndexChanged += new System.EventHandler(this.cbThickness_SelectedIndexChanged);
            this.cbThickness.SelectedValueChanged += new System.EventHandler(this.cbThickness_SelectedIndexChanged);
            // 
            // cbCoating
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.cbCoating, 2);
            resources.ApplyResources(this.cbCoating, "cbCoating");
            this.cbCoating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCoating.FormattingEnabled = true;
            this.cbCoating.Name = "cbCoating";
            this.cbCoating.SelectedIndexChanged += new System.EventHandler(this.cbCoating_SelectedIndexChanged);
            // 
            // grpBxGains
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.grpBxGains, 4);
            this.grpBxGains.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.grpBxGains, "grpBxGains");
            this.grpBxGains.Name = "grpBxGains";
            this.grpBxGains.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.lblMFL, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblStars, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.nLRMFLGain, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.nLRSTARSGain, 3, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lblMFL
            // 
            resources.ApplyResources(this.lblMFL, "lblMFL");
            this.lblMFL.Name = "lblMFL";
            // 
            // lblStars
            // 
            resources.ApplyResources(this.lblStars, "lblStars");
            this.lblStars.Name = "lblStars";
            // 
            // grpBxPlate
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.grpBxPlate, 2);
            this.grpBxPlate.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.grpBxPlate, "grpBxPlate");
            this.grpBxPlate.Name = "grpBxPlate";
            this.grpBxPlate.TabStop = false;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.txtBxThickness, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.txtBxCoating, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.txtBxMFL, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.txtBxSTARS, 2, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtBxThickness
            // 
            resources.ApplyResources(this.txtBxThickness, "txtBxThickness");
            this.txtBxThickness.Name = "txtBxThickness";
            this.txtBxThickness.Click += new System.EventHandler(this.txtBxThicknessCoat_Click);
            // 
            // txtBxCoating
            // 
            resources.ApplyResources(this.txtBxCoating, "txtBxCoating");
            this.txtBxCoating.Name = "txtBxCoating";
            this.txtBxCoating.Click += new System.EventHandler(this.txtBxThicknessCoat_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtBxMFL
            // 
            resources.ApplyResources(this.txtBxMFL, "txtBxMFL");
            this.txtBxMFL.Name = "txtBxMFL";
            this.txtBxMFL.Click += new System.EventHandler(this.txtBxGain_Click);
            // 
            // txtBxSTARS
            // 
            resources.ApplyResources(this.txtBxSTARS, "txtBxSTARS");
            this.txtBxSTARS.Name = "txtBxSTARS";
            this.txtBxSTARS.Click += new System.EventHandler(this.txtBxGain_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.scrTYesNo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnAccept, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.chkBxAdvanced, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblThickness
            // 
            resources.ApplyResources(this.lblThickness, "lblThickness");
            this.tableLayoutPanel2.SetColumnSpan(this.lblThickness, 2);
            this.lblThickness.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblThickness.Name = "lblThickness";
            // 
            // lblCoating
            // 
            resources.ApplyResources(this.lblCoating, "lblCoating");
            this.tableLayoutPanel2.SetColumnSpan(this.lblCoating, 2);
            this.lblCoating.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblCoating.Name = "lblCoating";
            // 
            // chkBoxAllThicknesses
            // 
            resources.ApplyResources(this.chkBoxAllThicknesses, "chkBoxAllThicknesses");
            this.tableLayoutPanel2.SetColumnSpan(this.chkBoxAllThicknesses, 2);
            this.chkBoxAllThicknesses.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.chkBoxAllThicknesses.Name = "chkBoxAllThicknesses";
            this.chkBoxAllThicknesses.UseVisualStyleBackColor = true;
            this.chkBoxAllThicknesses.CheckedChanged += new System.EventHandler(this.chkBoxAllThicknesses_CheckedChanged);
            // 
            // nLRMFLGain
            // 
            resources.ApplyResources(this.nLRMFLGain, "nLRMFLGain");
            this.nLRMFLGain.Max = 40;
            this.nLRMFLGain.Min = 0;
            this.nLRMFLGain.Name = "nLRMFLGain";
            this.nLRMFLGain.Value = 0;
            this.nLRMFLGain.ValueChanged += new MilaBex.Controls.NumericLeftRight.NumericLeftRightUpdate(this.nLRGain_ValueChanged);
            // 
            // nLRSTARSGain
            // 
            resources.ApplyResources(this.nLRSTARSGain, "nLRSTARSGain");
            this.nLRSTARSGain.Max = 40;
            this.nLRSTARSGain.Min = 0;
            this.nLRSTARSGain.Name = "nLRSTARSGain";
            this.nLRSTARSGain.Value = 0;
            this.nLRSTARSGain.ValueChanged += new MilaBex.Controls.NumericLeftRight.NumericLeftRightUpdate(this.nLRGain_ValueChanged);
            // 
            // scrTYesNo
            // 
            resources.ApplyResources(this.scrTYesNo, "scrTYesNo");
            this.scrTYesNo.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTYesNo, 3);
            this.scrTYesNo.ForeColor = System.Drawing.Color.White;
            this.scrTYesNo.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.scrTYesNo.Name = "scrTYesNo";
            // 
            // BtnAccept
            // 
            this.BtnAccept.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnAccept, "BtnAccept");
            this.BtnAccept.ForeColor = System.Drawing.Color.White;
            this.BtnAccept.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnAccept.Name = "BtnAccept";
            this.BtnAccept.UseVisualStyleBackColor = false;
            this.BtnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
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
            // chkBxAdvanced
            // 
            resources.ApplyResources(this.chkBxAdvanced, "chkBxAdvanced");
            this.chkBxAdvanced.Name = "chkBxAdvanced";
            this.chkBxAdvanced.UseVisualStyleBackColor = true;
            this.chkBxAdvanced.CheckedChanged += new System.EventHandler(this.chkBxGain_CheckedChanged);
            // 
            // FrmSetCalibrationFile
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmSetCalibrationFile";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmSetCalibrationFile_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.grpBxGains.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.grpBxPlate.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        protected MilaBex.Controls.ScreenTitle scrTYesNo;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected MilaBex.Controls.Universal.LocalisedButton BtnAccept;
        protected MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ComboBox cbThickness;
        private System.Windows.Forms.ComboBox cbCoating;
        private MilaBex.Controls.Universal.LocalisedLabel lblThickness;
        private MilaBex.Controls.Universal.LocalisedLabel lblCoating;
        private MilaBex.Controls.Universal.LocalisedCheckBox chkBoxAllThicknesses;
        private System.Windows.Forms.TextBox txtBxMFL;
        private System.Windows.Forms.TextBox txtBxSTARS;
        private MilaBex.Controls.Universal.LocalisedCheckBox chkBxAdvanced;
        private System.Windows.Forms.GroupBox grpBxGains;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblMFL;
        private System.Windows.Forms.Label lblStars;
        private System.Windows.Forms.GroupBox grpBxPlate;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtBxThickness;
        private System.Windows.Forms.TextBox txtBxCoating;
        private MilaBex.Controls.NumericLeftRight nLRMFLGain;
        private MilaBex.Controls.NumericLeftRight nLRSTARSGain;
    }
}

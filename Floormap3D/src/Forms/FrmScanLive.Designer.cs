namespace Floormap3D.Forms
{
    partial class FrmScanLive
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmScanLive));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.scrTReady = new MilaBex.Controls.ScreenTitle(this.components);
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnAccept = new MilaBex.Controls.Universal.LocalisedButton();
            this.ChkBxAutoStop = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.thresholding1 = new MilaBex.Controls.Thresholding();
            this.liveDataDisplay1 = new MilaBex.Controls.LiveDataDisplay();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.lRBBiLevel = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRBGradient = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRB300 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRB250 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.scrTReady, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnAccept, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.ChkBxAutoStop, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.thresholding1, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.liveDataDisplay1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lRBBiLevel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lRBGradient, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 2, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
            this.groupBox1.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lRB300, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lRB250, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // scrTReady
            // 
            resources.ApplyResources(this.scrTReady, "scrTReady");
            this.scrTReady.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTReady, 3);
            this.scrTReady.ForeColor = System.Drawing.Color.White;
            this.scrTReady.Name = "scrTReady";
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // BtnAccept
            // 
            this.BtnAccept.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnAccept, "BtnAccept");
            this.tableLayoutPanel1.SetColumnSpan(this.BtnAccept, 2);
            this.BtnAccept.ForeColor = System.Drawing.Color.White;
            this.BtnAccept.Name = "BtnAccept";
            this.BtnAccept.UseVisualStyleBackColor = false;
            this.BtnAccept.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // ChkBxAutoStop
            // 
            resources.ApplyResources(this.ChkBxAutoStop, "ChkBxAutoStop");
            this.tableLayoutPanel1.SetColumnSpan(this.ChkBxAutoStop, 2);
            this.ChkBxAutoStop.Name = "ChkBxAutoStop";
            this.ChkBxAutoStop.UseVisualStyleBackColor = true;
            this.ChkBxAutoStop.CheckedChanged += new System.EventHandler(this.ChkBxAutoStop_CheckedChanged);
            // 
            // thresholding1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.thresholding1, 2);
            resources.ApplyResources(this.thresholding1, "thresholding1");
            this.thresholding1.DrawBar = false;
            this.thresholding1.DrawThreshold = false;
            this.thresholding1.DrawValue = false;
            this.thresholding1.Inverted = true;
            this.thresholding1.Maximum = 256;
            this.thresholding1.Name = "thresholding1";
            this.thresholding1.PreviousValue = 49;
            this.tableLayoutPanel1.SetRowSpan(this.thresholding1, 2);
            this.thresholding1.ScaleSteps = 4;
            this.thresholding1.Value = 25;
            // 
            // liveDataDisplay1
            // 
            this.liveDataDisplay1.Colours = null;
            this.tableLayoutPanel1.SetColumnSpan(this.liveDataDisplay1, 2);
            resources.ApplyResources(this.liveDataDisplay1, "liveDataDisplay1");
            this.liveDataDisplay1.Name = "liveDataDisplay1";
            this.tableLayoutPanel1.SetRowSpan(this.liveDataDisplay1, 7);
            // 
            // BtnCancel
            // 
            this.BtnCancel.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.tableLayoutPanel1.SetColumnSpan(this.BtnCancel, 2);
            this.BtnCancel.ForeColor = System.Drawing.Color.White;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // lRBBiLevel
            // 
            resources.ApplyResources(this.lRBBiLevel, "lRBBiLevel");
            this.lRBBiLevel.Name = "lRBBiLevel";
            this.lRBBiLevel.UseVisualStyleBackColor = true;
            this.lRBBiLevel.CheckedChanged += new System.EventHandler(this.lRBGradient_CheckedChanged);
            // 
            // lRBGradient
            // 
            resources.ApplyResources(this.lRBGradient, "lRBGradient");
            this.lRBGradient.Checked = true;
            this.lRBGradient.Name = "lRBGradient";
            this.lRBGradient.TabStop = true;
            this.lRBGradient.UseVisualStyleBackColor = true;
            this.lRBGradient.CheckedChanged += new System.EventHandler(this.lRBGradient_CheckedChanged);
            // 
            // lRB300
            // 
            resources.ApplyResources(this.lRB300, "lRB300");
            this.lRB300.Checked = true;
            this.lRB300.Name = "lRB300";
            this.lRB300.TabStop = true;
            this.lRB300.UseVisualStyleBackColor = true;
            // 
            // lRB250
            // 
            resources.ApplyResources(this.lRB250, "lRB250");
            this.lRB250.Name = "lRB250";
            this.lRB250.UseVisualStyleBackColor = true;
            // 
            // FrmScanLive
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmScanLive";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private MilaBex.Controls.Universal.LocalisedButton BtnAccept;
        private MilaBex.Controls.Universal.LocalisedCheckBox ChkBxAutoStop;
        private MilaBex.Controls.Thresholding thresholding1;
        private MilaBex.Controls.LiveDataDisplay liveDataDisplay1;
        private MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBBiLevel;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBGradient;
        private MilaBex.Controls.ScreenTitle scrTReady;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRB300;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRB250;
    }
}

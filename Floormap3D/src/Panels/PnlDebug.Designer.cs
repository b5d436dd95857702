namespace Floormap3D.Panels
{
    partial class PnlDebug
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlDebug));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnSerial = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnStop = new MilaBex.Controls.Universal.LocalisedButton();
            this.LblSerial = new System.Windows.Forms.Label();
            this.BtnScan = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnReset = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.realTimeClock1 = new MilaBex.Controls.RealTimeClock();
            this.txtBxLog = new System.Windows.Forms.TextBox();
            this.BtnEncoderRatio = new MilaBex.Controls.Universal.LocalisedButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnSerial, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.BtnStop, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.LblSerial, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.BtnScan, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.BtnReset, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.BtnClose, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.realTimeClock1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtBxLog, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnEncoderRatio, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnSerial
            // 
            resources.ApplyResources(this.BtnSerial, "BtnSerial");
            this.BtnSerial.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnSerial.ForeColor = System.Drawing.Color.White;
            this.BtnSerial.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnSerial.Name = "BtnSerial";
            this.BtnSerial.UseVisualStyleBackColor = false;
            this.BtnSerial.Click += new System.EventHandler(this.BtnSerialClick);
            // 
            // BtnStop
            // 
            resources.ApplyResources(this.BtnStop, "BtnStop");
            this.BtnStop.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnStop.ForeColor = System.Drawing.Color.White;
            this.BtnStop.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnStop.Name = "BtnStop";
            this.BtnStop.UseVisualStyleBackColor = false;
            this.BtnStop.Click += new System.EventHandler(this.BtnStopClick);
            // 
            // LblSerial
            // 
            resources.ApplyResources(this.LblSerial, "LblSerial");
            this.LblSerial.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblSerial.Name = "LblSerial";
            // 
            // BtnScan
            // 
            resources.ApplyResources(this.BtnScan, "BtnScan");
            this.BtnScan.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnScan.ForeColor = System.Drawing.Color.White;
            this.BtnScan.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnScan.Name = "BtnScan";
            this.BtnScan.UseVisualStyleBackColor = false;
            this.BtnScan.Click += new System.EventHandler(this.BtnScanClick);
            // 
            // BtnReset
            // 
            resources.ApplyResources(this.BtnReset, "BtnReset");
            this.BtnReset.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnReset.ForeColor = System.Drawing.Color.White;
            this.BtnReset.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.UseVisualStyleBackColor = false;
            this.BtnReset.Click += new System.EventHandler(this.BtnResetClick);
            // 
            // BtnClose
            // 
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnCloseClick);
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // realTimeClock1
            // 
            resources.ApplyResources(this.realTimeClock1, "realTimeClock1");
            this.realTimeClock1.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.realTimeClock1.ForeColor = System.Drawing.Color.White;
            this.realTimeClock1.Name = "realTimeClock1";
            // 
            // txtBxLog
            // 
            resources.ApplyResources(this.txtBxLog, "txtBxLog");
            this.txtBxLog.Name = "txtBxLog";
            this.tableLayoutPanel1.SetRowSpan(this.txtBxLog, 7);
            // 
            // BtnEncoderRatio
            // 
            resources.ApplyResources(this.BtnEncoderRatio, "BtnEncoderRatio");
            this.BtnEncoderRatio.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnEncoderRatio.ForeColor = System.Drawing.Color.White;
            this.BtnEncoderRatio.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnEncoderRatio.Name = "BtnEncoderRatio";
            this.BtnEncoderRatio.UseVisualStyleBackColor = false;
            this.BtnEncoderRatio.Click += new System.EventHandler(this.BtnEncoderRatio_Click);
            // 
            // PnlDebug
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PnlDebug";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private MilaBex.Controls.Universal.LocalisedButton BtnReset;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private MilaBex.Controls.Universal.LocalisedButton BtnScan;
        private System.Windows.Forms.TextBox txtBxLog;
        private MilaBex.Controls.Universal.LocalisedButton BtnStop;
        private MilaBex.Controls.Universal.LocalisedButton BtnSerial;
        private MilaBex.Controls.RealTimeClock realTimeClock1;
        private MilaBex.Controls.Universal.LocalisedButton BtnEncoderRatio;
        private System.Windows.Forms.Label LblSerial;
    }
}

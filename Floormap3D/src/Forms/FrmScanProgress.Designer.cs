namespace Floormap3D.Forms
{
    partial class FrmScanProgress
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmScanProgress));
            this.tblLayFrm = new System.Windows.Forms.TableLayoutPanel();
            this.scrTitle = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnResume = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnAccept = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.tblLayRunning = new System.Windows.Forms.TableLayoutPanel();
            this.LblStatusRun = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.LblDistanceRun = new System.Windows.Forms.Label();
            this.tblLayFinished = new System.Windows.Forms.TableLayoutPanel();
            this.LblStatusHead = new System.Windows.Forms.Label();
            this.LblMaximum = new System.Windows.Forms.Label();
            this.LblDistance = new System.Windows.Forms.Label();
            this.LblStatus = new System.Windows.Forms.Label();
            this.tblLayFrm.SuspendLayout();
            this.tblLayRunning.SuspendLayout();
            this.tblLayFinished.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblLayFrm
            // 
            this.tblLayFrm.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tblLayFrm, "tblLayFrm");
            this.tblLayFrm.Controls.Add(this.scrTitle, 0, 0);
            this.tblLayFrm.Controls.Add(this.BtnResume, 0, 2);
            this.tblLayFrm.Controls.Add(this.BtnAccept, 1, 2);
            this.tblLayFrm.Controls.Add(this.BtnCancel, 2, 2);
            this.tblLayFrm.Controls.Add(this.tblLayRunning, 0, 1);
            this.tblLayFrm.Controls.Add(this.tblLayFinished, 1, 1);
            this.tblLayFrm.Name = "tblLayFrm";
            // 
            // scrTitle
            // 
            resources.ApplyResources(this.scrTitle, "scrTitle");
            this.tblLayFrm.SetColumnSpan(this.scrTitle, 3);
            this.scrTitle.ForeColor = System.Drawing.Color.White;
            this.scrTitle.Name = "scrTitle";
            // 
            // BtnResume
            // 
            resources.ApplyResources(this.BtnResume, "BtnResume");
            this.BtnResume.ForeColor = System.Drawing.Color.White;
            this.BtnResume.Name = "BtnResume";
            this.BtnResume.UseVisualStyleBackColor = false;
            this.BtnResume.Click += new System.EventHandler(this.BtnResume_Click);
            // 
            // BtnAccept
            // 
            resources.ApplyResources(this.BtnAccept, "BtnAccept");
            this.BtnAccept.ForeColor = System.Drawing.Color.White;
            this.BtnAccept.Name = "BtnAccept";
            this.BtnAccept.UseVisualStyleBackColor = false;
            this.BtnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
            // 
            // BtnCancel
            // 
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.ForeColor = System.Drawing.Color.White;
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // tblLayRunning
            // 
            resources.ApplyResources(this.tblLayRunning, "tblLayRunning");
            this.tblLayRunning.Controls.Add(this.LblStatusRun, 0, 0);
            this.tblLayRunning.Controls.Add(this.progressBar1, 0, 3);
            this.tblLayRunning.Controls.Add(this.LblDistanceRun, 0, 1);
            this.tblLayRunning.Name = "tblLayRunning";
            // 
            // LblStatusRun
            // 
            resources.ApplyResources(this.LblStatusRun, "LblStatusRun");
            this.LblStatusRun.Name = "LblStatusRun";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // LblDistanceRun
            // 
            resources.ApplyResources(this.LblDistanceRun, "LblDistanceRun");
            this.LblDistanceRun.Name = "LblDistanceRun";
            // 
            // tblLayFinished
            // 
            resources.ApplyResources(this.tblLayFinished, "tblLayFinished");
            this.tblLayFinished.Controls.Add(this.LblStatusHead, 0, 0);
            this.tblLayFinished.Controls.Add(this.LblMaximum, 0, 4);
            this.tblLayFinished.Controls.Add(this.LblDistance, 0, 3);
            this.tblLayFinished.Controls.Add(this.LblStatus, 0, 2);
            this.tblLayFinished.Name = "tblLayFinished";
            // 
            // LblStatusHead
            // 
            resources.ApplyResources(this.LblStatusHead, "LblStatusHead");
            this.LblStatusHead.Name = "LblStatusHead";
            // 
            // LblMaximum
            // 
            resources.ApplyResources(this.LblMaximum, "LblMaximum");
            this.LblMaximum.Name = "LblMaximum";
            // 
            // LblDistance
            // 
            resources.ApplyResources(this.LblDistance, "LblDistance");
            this.LblDistance.Name = "LblDistance";
            // 
            // LblStatus
            // 
            resources.ApplyResources(this.LblStatus, "LblStatus");
            this.LblStatus.Name = "LblStatus";
            // 
            // FrmScanProgress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblLayFrm);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmScanProgress";
            this.TopMost = true;
            this.tblLayFrm.ResumeLayout(false);
            this.tblLayFrm.PerformLayout();
            this.tblLayRunning.ResumeLayout(false);
            this.tblLayRunning.PerformLayout();
            this.tblLayFinished.ResumeLayout(false);
            this.tblLayFinished.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tblLayFrm;
        private MilaBex.Controls.ScreenTitle scrTitle;
        private MilaBex.Controls.Universal.LocalisedButton BtnResume;
        private MilaBex.Controls.Universal.LocalisedButton BtnAccept;
        private MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TableLayoutPanel tblLayRunning;
        private System.Windows.Forms.Label LblStatusRun;
        private System.Windows.Forms.TableLayoutPanel tblLayFinished;
        private System.Windows.Forms.Label LblStatusHead;
        private System.Windows.Forms.Label LblMaximum;
        private System.Windows.Forms.Label LblDistance;
        private System.Windows.Forms.Label LblStatus;
        public System.Windows.Forms.Label LblDistanceRun;
    }
}

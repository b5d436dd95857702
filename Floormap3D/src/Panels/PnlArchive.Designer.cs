namespace Floormap3D.Panels
{
    partial class PnlArchive
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlArchive));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnArchive = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnFinish = new MilaBex.Controls.Universal.LocalisedButton();
            this.scrTArchive = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnListPlates = new MilaBex.Controls.Universal.LocalisedButton();
            this.gBInspectionOverview = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.LblFileName = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.TxtBxTotalData = new System.Windows.Forms.TextBox();
            this.TxtBxServiceCompany = new System.Windows.Forms.TextBox();
            this.TxtBxOperator = new System.Windows.Forms.TextBox();
            this.LblFileNameLabel = new System.Windows.Forms.Label();
            this.TxtBxDestLocation = new System.Windows.Forms.TextBox();
            this.TxtBxInspectionLocation = new System.Windows.Forms.TextBox();
            this.cbCompressed = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.LblCompany = new MilaBex.Controls.Universal.LocalisedLabel();
            this.LblOperator = new MilaBex.Controls.Universal.LocalisedLabel();
            this.LblLocation = new MilaBex.Controls.Universal.LocalisedLabel();
            this.LblTotalData = new MilaBex.Controls.Universal.LocalisedLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.gBInspectionOverview.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnClose, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnArchive, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.BtnFinish, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.scrTArchive, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnListPlates, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.gBInspectionOverview, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbCompressed, 1, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnClose
            // 
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnArchive
            // 
            resources.ApplyResources(this.BtnArchive, "BtnArchive");
            this.BtnArchive.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnArchive.ForeColor = System.Drawing.Color.White;
            this.BtnArchive.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnArchive.Name = "BtnArchive";
            this.BtnArchive.UseVisualStyleBackColor = false;
            this.BtnArchive.Click += new System.EventHandler(this.BtnArchive_Click);
            // 
            // BtnFinish
            // 
            resources.ApplyResources(this.BtnFinish, "BtnFinish");
            this.BtnFinish.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnFinish.ForeColor = System.Drawing.Color.White;
            this.BtnFinish.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnFinish.Name = "BtnFinish";
            this.BtnFinish.UseVisualStyleBackColor = false;
            this.BtnFinish.Click += new System.EventHandler(this.BtnFinish_Click);
            // 
            // scrTArchive
            // 
            resources.ApplyResources(this.scrTArchive, "scrTArchive");
            this.scrTArchive.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTArchive, 2);
            this.scrTArchive.ForeColor = System.Drawing.Color.White;
            this.scrTArchive.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.scrTArchive.Name = "scrTArchive";
            // 
            // BtnListPlates
            // 
            resources.ApplyResources(this.BtnListPlates, "BtnListPlates");
            this.BtnListPlates.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnListPlates.ForeColor = System.Drawing.Color.White;
            this.BtnListPlates.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnListPlates.Name = "BtnListPlates";
            this.BtnListPlates.UseVisualStyleBackColor = false;
            this.BtnListPlates.Click += new System.EventHandler(this.BtnListPlates_Click);
            // 
            // gBInspectionOverview
            // 
            resources.ApplyResources(this.gBInspectionOverview, "gBInspectionOverview");
            this.gBInspectionOverview.Controls.Add(this.tableLayoutPanel3);
            this.gBInspectionOverview.Name = "gBInspectionOverview";
            this.tableLayoutPanel1.SetRowSpan(this.gBInspectionOverview, 6);
            this.gBInspectionOverview.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.LblCompany, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.LblOperator, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.LblLocation, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.LblTotalData, 0, 6);
            this.tableLayoutPanel3.Controls.Add(this.LblFileName, 0, 10);
            this.tableLayoutPanel3.Controls.Add(this.progressBar2, 0, 11);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxTotalData, 0, 7);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxServiceCompany, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxOperator, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.LblFileNameLabel, 0, 8);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxDestLocation, 0, 9);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxInspectionLocation, 0, 5);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // LblFileName
            // 
            resources.ApplyResources(this.LblFileName, "LblFileName");
            this.tableLayoutPanel3.SetColumnSpan(this.LblFileName, 2);
            this.LblFileName.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblFileName.Name = "LblFileName";
            // 
            // progressBar2
            // 
            resources.ApplyResources(this.progressBar2, "progressBar2");
            this.tableLayoutPanel3.SetColumnSpan(this.progressBar2, 2);
            this.progressBar2.Name = "progressBar2";
            // 
            // TxtBxTotalData
            // 
            resources.ApplyResources(this.TxtBxTotalData, "TxtBxTotalData");
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxTotalData, 2);
            this.TxtBxTotalData.Name = "TxtBxTotalData";
            // 
            // TxtBxServiceCompany
            // 
            resources.ApplyResources(this.TxtBxServiceCompany, "TxtBxServiceCompany");
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxServiceCompany, 2);
            this.TxtBxServiceCompany.Name = "TxtBxServiceCompany";
            // 
            // TxtBxOperator
            // 
            resources.ApplyResources(this.TxtBxOperator, "TxtBxOperator");
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxOperator, 2);
            this.TxtBxOperator.Name = "TxtBxOperator";
            // 
            // LblFileNameLabel
            // 
            resources.ApplyResources(this.LblFileNameLabel, "LblFileNameLabel");
            this.LblFileNameLabel.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblFileNameLabel.Name = "LblFileNameLabel";
            // 
            // TxtBxDestLocation
            // 
            resources.ApplyResources(this.TxtBxDestLocation, "TxtBxDestLocation");
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxDestLocation, 2);
            this.TxtBxDestLocation.Name = "TxtBxDestLocation";
            // 
            // TxtBxInspectionLocation
            // 
            resources.ApplyResources(this.TxtBxInspectionLocation, "TxtBxInspectionLocation");
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxInspectionLocation, 2);
            this.TxtBxInspectionLocation.Name = "TxtBxInspectionLocation";
            // 
            // cbCompressed
            // 
            resources.ApplyResources(this.cbCompressed, "cbCompressed");
            this.cbCompressed.Checked = true;
            this.cbCompressed.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCompressed.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.cbCompressed.Name = "cbCompressed";
            this.cbCompressed.UseVisualStyleBackColor = true;
            this.cbCompressed.CheckedChanged += new System.EventHandler(this.cbCompressed_CheckedChanged);
            // 
            // LblCompany
            // 
            resources.ApplyResources(this.LblCompany, "LblCompany");
            this.LblCompany.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblCompany.Name = "LblCompany";
            // 
            // LblOperator
            // 
            resources.ApplyResources(this.LblOperator, "LblOperator");
            this.LblOperator.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblOperator.Name = "LblOperator";
            // 
            // LblLocation
            // 
            resources.ApplyResources(this.LblLocation, "LblLocation");
            this.LblLocation.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblLocation.Name = "LblLocation";
            // 
            // LblTotalData
            // 
            resources.ApplyResources(this.LblTotalData, "LblTotalData");
            this.LblTotalData.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.LblTotalData.Name = "LblTotalData";
            // 
            // PnlArchive
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PnlArchive";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gBInspectionOverview.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private MilaBex.Controls.Universal.LocalisedButton BtnFinish;
        private MilaBex.Controls.ScreenTitle scrTArchive;
        private MilaBex.Controls.Universal.LocalisedButton BtnListPlates;
        private System.Windows.Forms.GroupBox gBInspectionOverview;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private MilaBex.Controls.Universal.LocalisedLabel LblCompany;
        private MilaBex.Controls.Universal.LocalisedLabel LblOperator;
        private MilaBex.Controls.Universal.LocalisedLabel LblLocation;
        private MilaBex.Controls.Universal.LocalisedLabel LblTotalData;
        private System.Windows.Forms.TextBox TxtBxServiceCompany;
        private System.Windows.Forms.TextBox TxtBxOperator;
        private System.Windows.Forms.TextBox TxtBxDestLocation;
        private System.Windows.Forms.TextBox TxtBxTotalData;
        private MilaBex.Controls.Universal.LocalisedButton BtnArchive;
        private System.Windows.Forms.Label LblFileNameLabel;
        private System.Windows.Forms.Label LblFileName;
        private System.Windows.Forms.ProgressBar progressBar2;
        private MilaBex.Controls.Universal.LocalisedCheckBox cbCompressed;
        private System.Windows.Forms.TextBox TxtBxInspectionLocation;
    }
}

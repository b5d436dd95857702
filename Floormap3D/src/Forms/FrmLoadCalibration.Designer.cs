namespace Floormap3D.Forms
{
    partial class FrmLoadCalibration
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLoadCalibration));
            CommonTools.NodesSelection nodesSelection1 = new CommonTools.NodesSelection();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.loadCalibration1 = new Floormap3D.Forms.Controls.LoadCalibration();
            this.scrTitle = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnLoad = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnDelete = new MilaBex.Controls.Universal.LocalisedButton();
            this.tabStopLabelCalibrationInfo = new MilaBex.Controls.TabstopLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.loadCalibration1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.scrTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnClose, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnLoad, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.BtnDelete, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.tabStopLabelCalibrationInfo, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // loadCalibration1
            // 
            resources.ApplyResources(this.loadCalibration1, "loadCalibration1");
            this.loadCalibration1.Name = "loadCalibration1";
            this.loadCalibration1.NodesSelection = nodesSelection1;
            this.tableLayoutPanel1.SetRowSpan(this.loadCalibration1, 5);
            this.loadCalibration1.SelectedFile = null;
            this.loadCalibration1.SelectedCalibrationChanged += new System.EventHandler<Floormap3D.Forms.Controls.LoadCalibrationEventArgs>(this.loadCalibration1_SelectedCalibrationChanged);
            // 
            // scrTitle
            // 
            resources.ApplyResources(this.scrTitle, "scrTitle");
            this.scrTitle.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTitle, 2);
            this.scrTitle.ForeColor = System.Drawing.Color.White;
            this.scrTitle.Name = "scrTitle";
            // 
            // BtnClose
            // 
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnLoad
            // 
            this.BtnLoad.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnLoad, "BtnLoad");
            this.BtnLoad.ForeColor = System.Drawing.Color.White;
            this.BtnLoad.Name = "BtnLoad";
            this.BtnLoad.UseVisualStyleBackColor = false;
            this.BtnLoad.Click += new System.EventHandler(this.BtnLoad_Click);
            // 
            // BtnDelete
            // 
            this.BtnDelete.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.BtnDelete, "BtnDelete");
            this.BtnDelete.ForeColor = System.Drawing.Color.White;
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.UseVisualStyleBackColor = false;
            // 
            // tabStopLabelCalibrationInfo
            // 
            resources.ApplyResources(this.tabStopLabelCalibrationInfo, "tabStopLabelCalibrationInfo");
            this.tabStopLabelCalibrationInfo.Name = "tabStopLabelCalibrationInfo";
            this.tabStopLabelCalibrationInfo.TabStopOffset = 0F;
            this.tabStopLabelCalibrationInfo.TabStops = new float[] { 80F };
            // 
            // FrmLoadCalibration
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FrmLoadCalibration";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Floormap3D.Forms.Controls.LoadCalibration loadCalibration1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private MilaBex.Controls.ScreenTitle scrTitle;
        private MilaBex.Controls.Universal.LocalisedButton BtnLoad;
        private MilaBex.Controls.Universal.LocalisedButton BtnDelete;
        private MilaBex.Controls.TabstopLabel tabStopLabelCalibrationInfo;
    }
}

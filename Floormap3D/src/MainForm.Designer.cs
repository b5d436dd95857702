using System;

namespace Floormap3D
{
	partial class MainForm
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.tblLayoutMain = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tblLayoutMainButton = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.LblFileLocation = new System.Windows.Forms.Label();
			this.LblDate = new System.Windows.Forms.Label();
			this.LblTankID = new System.Windows.Forms.Label();
			this.LblOperator = new System.Windows.Forms.Label();
			this.LblDateLbl = new System.Windows.Forms.Label();
			this.LblLocation = new System.Windows.Forms.Label();
			this.LblLocationLbl = new System.Windows.Forms.Label();
			this.LblOperatorLbl = new System.Windows.Forms.Label();
			this.LblTankIdLbl = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.pbStatus = new System.Windows.Forms.PictureBox();
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.BtnExit = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnLoadInspection = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnReset = new MilaBex.Controls.Universal.LocalisedButton();
			this.btnRegen = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnFreeScan = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnNewInspection = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnScan = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnArchive = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnOptions = new MilaBex.Controls.Universal.LocalisedButton();
			this.BtnCalibrate = new MilaBex.Controls.Universal.LocalisedButton();
			this.lblCalibration = new MilaBex.Controls.Universal.LocalisedLabel();
			this.floormapLogo1 = new MilaBex.Controls.FloormapLogo();
			this.LblFM3Status = new MilaBex.Controls.Universal.LocalisedLabel();
			this.tblLayoutMain.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tblLayoutMainButton.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// tblLayoutMain
			// 
			this.tblLayoutMain.BackColor = System.Drawing.Color.Transparent;
			this.tblLayoutMain.BackgroundImage = global::Floormap3D.Properties.Resources.main_back;
			resources.ApplyResources(this.tblLayoutMain, "tblLayoutMain");
			this.tblLayoutMain.Controls.Add(this.BtnExit, 1, 0);
			this.tblLayoutMain.Controls.Add(this.tableLayoutPanel1, 1, 1);
			this.tblLayoutMain.Controls.Add(this.tblLayoutMainButton, 0, 0);
			this.tblLayoutMain.Controls.Add(this.tableLayoutPanel3, 0, 1);
			this.tblLayoutMain.Controls.Add(this.tableLayoutPanel2, 0, 2);
			this.tblLayoutMain.Name = "tblLayoutMain";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.BtnLoadInspection, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.BtnReset, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnRegen, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.BtnFreeScan, 0, 4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tblLayoutMain.SetRowSpan(this.tableLayoutPanel1, 2);
			// 
			// tblLayoutMainButton
			// 
			this.tblLayoutMainButton.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.tblLayoutMainButton, "tblLayoutMainButton");
			this.tblLayoutMainButton.Controls.Add(this.BtnNewInspection, 0, 0);
			this.tblLayoutMainButton.Controls.Add(this.BtnScan, 2, 0);
			this.tblLayoutMainButton.Controls.Add(this.BtnArchive, 3, 0);
			this.tblLayoutMainButton.Controls.Add(this.BtnOptions, 4, 0);
			this.tblLayoutMainButton.Controls.Add(this.BtnCalibrate, 1, 0);
			this.tblLayoutMainButton.Name = "tblLayoutMainButton";
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.LblFileLocation, 1, 6);
			this.tableLayoutPanel3.Controls.Add(this.LblDate, 1, 5);
			this.tableLayoutPanel3.Controls.Add(this.lblCalibration, 0, 6);
			this.tableLayoutPanel3.Controls.Add(this.LblTankID, 1, 4);
			this.tableLayoutPanel3.Controls.Add(this.LblOperator, 1, 3);
			this.tableLayoutPanel3.Controls.Add(this.LblDateLbl, 0, 5);
			this.tableLayoutPanel3.Controls.Add(this.LblLocation, 1, 2);
			this.tableLayoutPanel3.Controls.Add(this.LblLocationLbl, 0, 2);
			this.tableLayoutPanel3.Controls.Add(this.LblOperatorLbl, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.LblTankIdLbl, 0, 4);
			this.tableLayoutPanel3.Controls.Add(this.floormapLogo1, 0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// LblFileLocation
			// 
			resources.ApplyResources(this.LblFileLocation, "LblFileLocation");
			this.LblFileLocation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblFileLocation.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblFileLocation.Name = "LblFileLocation";
			// 
			// LblDate
			// 
			resources.ApplyResources(this.LblDate, "LblDate");
			this.LblDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblDate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblDate.Name = "LblDate";
			// 
			// LblTankID
			// 
			resources.ApplyResources(this.LblTankID, "LblTankID");
			this.LblTankID.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblTankID.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblTankID.Name = "LblTankID";
			// 
			// LblOperator
			// 
			resources.ApplyResources(this.LblOperator, "LblOperator");
			this.LblOperator.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblOperator.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblOperator.Name = "LblOperator";
			// 
			// LblDateLbl
			// 
			resources.ApplyResources(this.LblDateLbl, "LblDateLbl");
			this.LblDateLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblDateLbl.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblDateLbl.Name = "LblDateLbl";
			// 
			// LblLocation
			// 
			resources.ApplyResources(this.LblLocation, "LblLocation");
			this.LblLocation.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblLocation.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblLocation.Name = "LblLocation";
			// 
			// LblLocationLbl
			// 
			resources.ApplyResources(this.LblLocationLbl, "LblLocationLbl");
			this.LblLocationLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblLocationLbl.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblLocationLbl.Name = "LblLocationLbl";
			// 
			// LblOperatorLbl
			// 
			resources.ApplyResources(this.LblOperatorLbl, "LblOperatorLbl");
			this.LblOperatorLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblOperatorLbl.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblOperatorLbl.Name = "LblOperatorLbl";
			// 
			// LblTankIdLbl
			// 
			resources.ApplyResources(this.LblTankIdLbl, "LblTankIdLbl");
			this.LblTankIdLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblTankIdLbl.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblTankIdLbl.Name = "LblTankIdLbl";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.pbStatus, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.LblFM3Status, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// pbStatus
			// 
			this.pbStatus.Image = global::Floormap3D.Properties.Resources.red_light;
			resources.ApplyResources(this.pbStatus, "pbStatus");
			this.pbStatus.Name = "pbStatus";
			this.pbStatus.TabStop = false;
			// 
			// BtnExit
			// 
			this.BtnExit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnExit, "BtnExit");
			this.BtnExit.ForeColor = System.Drawing.Color.White;
			this.BtnExit.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnExit.Name = "BtnExit";
			this.BtnExit.UseVisualStyleBackColor = false;
			this.BtnExit.Click += new System.EventHandler(this.BtnExit_Click);
			// 
			// BtnLoadInspection
			// 
			this.BtnLoadInspection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnLoadInspection, "BtnLoadInspection");
			this.BtnLoadInspection.ForeColor = System.Drawing.Color.White;
			this.BtnLoadInspection.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnLoadInspection.Name = "BtnLoadInspection";
			this.BtnLoadInspection.UseVisualStyleBackColor = false;
			this.BtnLoadInspection.Click += new System.EventHandler(this.BtnLoadInspection_Click);
			// 
			// BtnReset
			// 
			this.BtnReset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnReset, "BtnReset");
			this.BtnReset.ForeColor = System.Drawing.Color.White;
			this.BtnReset.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnReset.Name = "BtnReset";
			this.BtnReset.UseVisualStyleBackColor = false;
			this.BtnReset.Click += new System.EventHandler(this.BtnResetScanner);
			// 
			// btnRegen
			// 
			this.btnRegen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.btnRegen, "btnRegen");
			this.btnRegen.ForeColor = System.Drawing.Color.White;
			this.btnRegen.Name = "btnRegen";
			this.btnRegen.UseVisualStyleBackColor = false;
			this.btnRegen.Click += new System.EventHandler(this.btnRegen_Click);
			// 
			// BtnFreeScan
			// 
			this.BtnFreeScan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnFreeScan, "BtnFreeScan");
			this.BtnFreeScan.ForeColor = System.Drawing.Color.White;
			this.BtnFreeScan.Name = "BtnFreeScan";
			this.BtnFreeScan.UseVisualStyleBackColor = false;
			this.BtnFreeScan.Click += new System.EventHandler(this.BtnFreeScan_Click);
			// 
			// BtnNewInspection
			// 
			this.BtnNewInspection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnNewInspection, "BtnNewInspection");
			this.BtnNewInspection.ForeColor = System.Drawing.Color.White;
			this.BtnNewInspection.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnNewInspection.Name = "BtnNewInspection";
			this.BtnNewInspection.UseVisualStyleBackColor = false;
			this.BtnNewInspection.Click += new System.EventHandler(this.BtnInspection_Click);
			// 
			// BtnScan
			// 
			this.BtnScan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnScan, "BtnScan");
			this.BtnScan.ForeColor = System.Drawing.Color.White;
			this.BtnScan.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnScan.Name = "BtnScan";
			this.BtnScan.UseVisualStyleBackColor = false;
			this.BtnScan.Click += new System.EventHandler(this.BtnScan_Click);
			// 
			// BtnArchive
			// 
			this.BtnArchive.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnArchive, "BtnArchive");
			this.BtnArchive.ForeColor = System.Drawing.Color.White;
			this.BtnArchive.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnArchive.Name = "BtnArchive";
			this.BtnArchive.UseVisualStyleBackColor = false;
			this.BtnArchive.Click += new System.EventHandler(this.BtnArchive_Click);
			// 
			// BtnOptions
			// 
			this.BtnOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnOptions, "BtnOptions");
			this.BtnOptions.ForeColor = System.Drawing.Color.White;
			this.BtnOptions.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnOptions.Name = "BtnOptions";
			this.BtnOptions.UseVisualStyleBackColor = false;
			this.BtnOptions.Click += new System.EventHandler(this.BtnOptions_Click);
			// 
			// BtnCalibrate
			// 
			this.BtnCalibrate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			resources.ApplyResources(this.BtnCalibrate, "BtnCalibrate");
			this.BtnCalibrate.ForeColor = System.Drawing.Color.White;
			this.BtnCalibrate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.BtnCalibrate.Name = "BtnCalibrate";
			this.BtnCalibrate.UseVisualStyleBackColor = false;
			this.BtnCalibrate.Click += new System.EventHandler(this.BtnCalibrate_Click);
			// 
			// lblCalibration
			// 
			resources.ApplyResources(this.lblCalibration, "lblCalibration");
			this.lblCalibration.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.lblCalibration.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.lblCalibration.Name = "lblCalibration";
			// 
			// floormapLogo1
			// 
			this.floormapLogo1.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel3.SetColumnSpan(this.floormapLogo1, 2);
			resources.ApplyResources(this.floormapLogo1, "floormapLogo1");
			this.floormapLogo1.Logo = MilaBex.Controls.FloormapLogo.LogoE.MFLi3000;
			this.floormapLogo1.Name = "floormapLogo1";
			// 
			// LblFM3Status
			// 
			resources.ApplyResources(this.LblFM3Status, "LblFM3Status");
			this.LblFM3Status.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
			this.LblFM3Status.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
			this.LblFM3Status.Name = "LblFM3Status";
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = global::Floormap3D.Properties.Resources.main_back;
			this.Controls.Add(this.tblLayoutMain);
			this.DoubleBuffered = true;
			this.Name = "MainForm";
			this.tblLayoutMain.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tblLayoutMainButton.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbStatus)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.TableLayoutPanel tblLayoutMain;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private MilaBex.Controls.Universal.LocalisedButton BtnExit;
		private System.Windows.Forms.TableLayoutPanel tblLayoutMainButton;
		private MilaBex.Controls.Universal.LocalisedButton BtnArchive;
		private MilaBex.Controls.Universal.LocalisedButton BtnOptions;
		public MilaBex.Controls.Universal.LocalisedButton BtnCalibrate;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private MilaBex.Controls.Universal.LocalisedButton BtnLoadInspection;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private MilaBex.Controls.Universal.LocalisedLabel LblFM3Status;
		private MilaBex.Controls.Universal.LocalisedButton BtnReset;
		public MilaBex.Controls.Universal.LocalisedButton BtnScan;
		public MilaBex.Controls.Universal.LocalisedButton BtnNewInspection;
		private System.Windows.Forms.Label LblLocation;
		private System.Windows.Forms.Label LblOperator;
		private System.Windows.Forms.Label LblTankID;
		private System.Windows.Forms.Label LblDate;
		public System.Windows.Forms.Label LblFileLocation;
		private System.Windows.Forms.Label LblLocationLbl;
		private System.Windows.Forms.Label LblOperatorLbl;
		private System.Windows.Forms.Label LblTankIdLbl;
		private System.Windows.Forms.Label LblDateLbl;
		private System.Windows.Forms.PictureBox pbStatus;
		private MilaBex.Controls.Universal.LocalisedLabel lblCalibration;
		private MilaBex.Controls.FloormapLogo floormapLogo1;
		private MilaBex.Controls.Universal.LocalisedButton btnRegen;
		public MilaBex.Controls.Universal.LocalisedButton BtnFreeScan;
	}
}

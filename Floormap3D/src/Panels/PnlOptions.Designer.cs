namespace Floormap3D.Panels
{
    partial class PnlOptions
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlOptions));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnService = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.scrTOptions = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnAbout = new MilaBex.Controls.Universal.LocalisedButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.colPnlRaw = new Floormap3D.Panels.ColorPalettePanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.listBxColours = new System.Windows.Forms.ListBox();
            this.btnLanguage = new MilaBex.Controls.Universal.LocalisedButton();
            this.chkBxSim = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.btnReprocess = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnPalettes = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.cbSuggestedThresholdReset = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnService, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.BtnClose, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.scrTOptions, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.BtnAbout, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnLanguage, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.chkBxSim, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.btnReprocess, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.BtnPalettes, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbSuggestedThresholdReset, 1, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnService
            // 
            this.BtnService.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnService, "BtnService");
            this.BtnService.ForeColor = System.Drawing.Color.White;
            this.BtnService.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnService.Name = "BtnService";
            this.BtnService.UseVisualStyleBackColor = false;
            this.BtnService.Click += new System.EventHandler(this.BtnService_Click);
            // 
            // BtnClose
            // 
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // scrTOptions
            // 
            resources.ApplyResources(this.scrTOptions, "scrTOptions");
            this.scrTOptions.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTOptions, 2);
            this.scrTOptions.ForeColor = System.Drawing.Color.White;
            this.scrTOptions.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.scrTOptions.Name = "scrTOptions";
            // 
            // BtnAbout
            // 
            this.BtnAbout.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnAbout, "BtnAbout");
            this.BtnAbout.ForeColor = System.Drawing.Color.White;
            this.BtnAbout.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnAbout.Name = "BtnAbout";
            this.BtnAbout.UseVisualStyleBackColor = false;
            this.BtnAbout.Click += new System.EventHandler(this.BtnAbout_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBox1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 9);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.colPnlRaw);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.tableLayoutPanel2.SetRowSpan(this.groupBox1, 2);
            this.groupBox1.TabStop = false;
            // 
            // colPnlRaw
            // 
            this.colPnlRaw.Colors = null;
            resources.ApplyResources(this.colPnlRaw, "colPnlRaw");
            this.colPnlRaw.Maximum = ((ushort)(255));
            this.colPnlRaw.Name = "colPnlRaw";
            this.colPnlRaw.Value = null;
            this.colPnlRaw.ValueChanged += new System.EventHandler(this.colPnlRaw_ValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.listBxColours);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // listBxColours
            // 
            resources.ApplyResources(this.listBxColours, "listBxColours");
            this.listBxColours.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBxColours.FormattingEnabled = true;
            this.listBxColours.Name = "listBxColours";
            this.listBxColours.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBxColours_DrawItem);
            this.listBxColours.SelectedValueChanged += new System.EventHandler(this.listBxColours_SelectedValueChanged);
            // 
            // btnLanguage
            // 
            this.btnLanguage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnLanguage, "btnLanguage");
            this.btnLanguage.ForeColor = System.Drawing.Color.White;
            this.btnLanguage.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnLanguage.Name = "btnLanguage";
            this.btnLanguage.UseVisualStyleBackColor = false;
            this.btnLanguage.Click += new System.EventHandler(this.btnLanguage_Click);
            // 
            // chkBxSim
            // 
            resources.ApplyResources(this.chkBxSim, "chkBxSim");
            this.chkBxSim.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.chkBxSim.Name = "chkBxSim";
            this.chkBxSim.UseVisualStyleBackColor = true;
            this.chkBxSim.CheckedChanged += new System.EventHandler(this.chkBxSim_CheckedChanged);
            // 
            // btnReprocess
            // 
            this.btnReprocess.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnReprocess, "btnReprocess");
            this.btnReprocess.ForeColor = System.Drawing.Color.White;
            this.btnReprocess.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnReprocess.Name = "btnReprocess";
            this.btnReprocess.UseVisualStyleBackColor = false;
            this.btnReprocess.Click += new System.EventHandler(this.btnReprocess_Click);
            // 
            // BtnPalettes
            // 
            resources.ApplyResources(this.BtnPalettes, "BtnPalettes");
            this.BtnPalettes.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            this.BtnPalettes.ForeColor = System.Drawing.Color.White;
            this.BtnPalettes.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnPalettes.Name = "BtnPalettes";
            this.BtnPalettes.UseVisualStyleBackColor = false;
            this.BtnPalettes.CheckedChanged += new System.EventHandler(this.BtnPalettes_CheckedChanged);
            // 
            // cbSuggestedThresholdReset
            // 
            resources.ApplyResources(this.cbSuggestedThresholdReset, "cbSuggestedThresholdReset");
            this.cbSuggestedThresholdReset.Name = "cbSuggestedThresholdReset";
            this.cbSuggestedThresholdReset.UseVisualStyleBackColor = true;
            this.cbSuggestedThresholdReset.CheckedChanged += new System.EventHandler(this.cbSuggestedThresholdReset_CheckedChanged);
            // 
            // PnlOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PnlOptions";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private MilaBex.Controls.Universal.LocalisedButton BtnAbout;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.ScreenTitle scrTOptions;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MilaBex.Controls.Universal.LocalisedButton BtnService;
        private MilaBex.Controls.Universal.LocalisedButton btnLanguage;
        private MilaBex.Controls.Universal.LocalisedButton btnReprocess;
        public MilaBex.Controls.Universal.LocalisedCheckBox chkBxSim;
        private ColorPalettePanel colPnlRaw;
        private System.Windows.Forms.GroupBox groupBox1;
        private MilaBex.Controls.Universal.LocalisedCheckBox BtnPalettes;
        private System.Windows.Forms.ListBox listBxColours;
        private System.Windows.Forms.GroupBox groupBox2;
        public MilaBex.Controls.Universal.LocalisedCheckBox cbSuggestedThresholdReset;
    }
}

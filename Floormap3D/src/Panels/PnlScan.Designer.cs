namespace Floormap3D.Panels
{
    partial class PnlScan
    {
        ///<summary>
        /// Required designer variable.
        ///</summary>
        private System.ComponentModel.IContainer components = null;

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlScan));
            this.tblLayScan = new System.Windows.Forms.TableLayoutPanel();
            this.tblLayMenu = new System.Windows.Forms.TableLayoutPanel();
            this.BtnNewPlate = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnTransverse = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnScan = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnViewMenu = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnPlateMenu = new MilaBex.Controls.Universal.LocalisedButton();
            this.localisedCheckBox1 = new MilaBex.Controls.Universal.LocalisedCheckBox(this.components);
            this.plateDisplay1 = new Floormap3D.Controls.PlateDisplay();
            this.tblLayViewMenu = new System.Windows.Forms.TableLayoutPanel();
            this.BtnBack = new MilaBex.Controls.Universal.LocalisedButton();
            this.screenTitle2 = new MilaBex.Controls.ScreenTitle(this.components);
            this.btnPaletteAll = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnThreshold = new MilaBex.Controls.Universal.LocalisedButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.rBBoth = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rbMFL_RAW = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rbSTARS_RAW = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rbMFLshaded = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBBottom = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBTop = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnZoomIn = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnZoomOut = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnZoomFit = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblReadings = new MilaBex.Controls.TabstopLabel();
            this.tblLayTrackMenu = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle3 = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnBackTrack = new MilaBex.Controls.Universal.LocalisedButton();
            this.nlrSelectTrack = new MilaBex.Controls.NumericLeftRight();
            this.btnResume = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblSelectedTrack = new MilaBex.Controls.Universal.LocalisedLabel();
            this.nlrSelectScan = new MilaBex.Controls.NumericLeftRight();
            this.lblScanPart = new MilaBex.Controls.Universal.LocalisedLabel();
            this.btnDelTrack = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnDelScanPart = new MilaBex.Controls.Universal.LocalisedButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.BtnSavePlate = new MilaBex.Controls.Universal.LocalisedButton();
            this.tblLayThreshold = new System.Windows.Forms.TableLayoutPanel();
            this.scrTitleThreshold = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnBackThreshold = new MilaBex.Controls.Universal.LocalisedButton();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.CtlThresholding = new MilaBex.Controls.Thresholding();
            this.thresholdButtons1 = new MilaBex.Controls.ThresholdButtons();
            this.btnPaletteMFL = new MilaBex.Controls.Universal.LocalisedButton();
            this.tblLayLabeling = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle4 = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnBackLabeling = new MilaBex.Controls.Universal.LocalisedButton();
            this.localisedLabel1 = new MilaBex.Controls.Universal.LocalisedLabel();
            this.NlrListItem = new MilaBex.Controls.NumericLeftRight();
            this.BtnAddItem = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnRemoveItem = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnEditItem = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnLabelling = new MilaBex.Controls.Universal.LocalisedButton();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.realTimeClock1 = new MilaBex.Controls.RealTimeClock();
            this.LblCoordinates = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblStatus = new MilaBex.Controls.Universal.LocalisedLabel();
            this.tblLayPalette = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle5 = new MilaBex.Controls.ScreenTitle(this.components);
            this.BtnBackPalette = new MilaBex.Controls.Universal.LocalisedButton();
            this.colorPalettePanel1 = new ColorPalettePanel();
            this.tblLayFreescan = new System.Windows.Forms.TableLayoutPanel();
            this.BtnZoomFitFree = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCloseFreescan = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnScanFree = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblReadingsFreescan = new MilaBex.Controls.TabstopLabel();
            this.BtnZoomOutF = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnZoomInF = new MilaBex.Controls.Universal.LocalisedButton();
            this.tblLayFreeDataset = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.lRBFwd = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRBRev = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRBStop = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.BtnExport = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnMFLThreshold = new MilaBex.Controls.Universal.LocalisedButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.lRBFree300 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.lRBFree250 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.tblLayScan.SuspendLayout();
            this.tblLayMenu.SuspendLayout();
            this.tblLayViewMenu.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tblLayTrackMenu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tblLayThreshold.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tblLayLabeling.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tblLayPalette.SuspendLayout();
            this.tblLayFreescan.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblLayScan
            // 
            resources.ApplyResources(this.tblLayScan, "tblLayScan");
            this.tblLayScan.Controls.Add(this.tblLayMenu, 9, 1);
            this.tblLayScan.Controls.Add(this.plateDisplay1, 0, 1);
            this.tblLayScan.Controls.Add(this.tblLayViewMenu, 2, 1);
            this.tblLayScan.Controls.Add(this.tblLayTrackMenu, 1, 1);
            this.tblLayScan.Controls.Add(this.tblLayThreshold, 3, 1);
            this.tblLayScan.Controls.Add(this.tblLayLabeling, 4, 1);
            this.tblLayScan.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tblLayScan.Controls.Add(this.tblLayPalette, 5, 1);
            this.tblLayScan.Controls.Add(this.tblLayFreescan, 6, 1);
            this.tblLayScan.Name = "tblLayScan";
            // 
            // tblLayMenu
            // 
            resources.ApplyResources(this.tblLayMenu, "tblLayMenu");
            this.tblLayMenu.Controls.Add(this.BtnNewPlate, 0, 1);
            this.tblLayMenu.Controls.Add(this.BtnClose, 0, 0);
            this.tblLayMenu.Controls.Add(this.BtnTransverse, 0, 6);
            this.tblLayMenu.Controls.Add(this.BtnScan, 0, 7);
            this.tblLayMenu.Controls.Add(this.BtnViewMenu, 0, 2);
            this.tblLayMenu.Controls.Add(this.BtnPlateMenu, 0, 3);
            this.tblLayMenu.Controls.Add(this.localisedCheckBox1, 0, 5);
            this.tblLayMenu.Name = "tblLayMenu";
            // 
            // BtnNewPlate
            // 
            this.BtnNewPlate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnNewPlate, "BtnNewPlate");
            this.BtnNewPlate.ForeColor = System.Drawing.Color.White;
            this.BtnNewPlate.Name = "BtnNewPlate";
            this.BtnNewPlate.UseVisualStyleBackColor = false;
            this.BtnNewPlate.Click += new System.EventHandler(this.BtnNewPlateClick);
            // 
            // BtnClose
            // 
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnTransverse
            // 
            this.BtnTransverse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnTransverse, "BtnTransverse");
            this.BtnTransverse.ForeColor = System.Drawing.Color.White;
            this.BtnTransverse.Name = "BtnTransverse";
            this.BtnTransverse.UseVisualStyleBackColor = false;
            this.BtnTransverse.Click += new System.EventHandler(this.BtnTransverseClick);
            // 
            // BtnScan
            // 
            this.BtnScan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnScan, "BtnScan");
            this.BtnScan.ForeColor = System.Drawing.Color.White;
            this.BtnScan.Name = "BtnScan";
            this.BtnScan.UseVisualStyleBackColor = false;
            this.BtnScan.Click += new System.EventHandler(this.BtnScanClick);
            // 
            // BtnViewMenu
            // 
            this.BtnViewMenu.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnViewMenu, "BtnViewMenu");
            this.BtnViewMenu.ForeColor = System.Drawing.Color.White;
            this.BtnViewMenu.Name = "BtnViewMenu";
            this.BtnViewMenu.UseVisualStyleBackColor = false;
            this.BtnViewMenu.Click += new System.EventHandler(this.BtnViewMenuClick);
            // 
            // BtnPlateMenu
            // 
            this.BtnPlateMenu.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnPlateMenu, "BtnPlateMenu");
            this.BtnPlateMenu.ForeColor = System.Drawing.Color.White;
            this.BtnPlateMenu.Name = "BtnPlateMenu";
            this.BtnPlateMenu.UseVisualStyleBackColor = false;
            this.BtnPlateMenu.Click += new System.EventHandler(this.BtnPlateMenuClick);
            // 
            // localisedCheckBox1
            // 
            resources.ApplyResources(this.localisedCheckBox1, "localisedCheckBox1");
            this.localisedCheckBox1.Checked = true;
            this.localisedCheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.localisedCheckBox1.Name = "localisedCheckBox1";
            this.localisedCheckBox1.UseVisualStyleBackColor = true;
            this.localisedCheckBox1.CheckedChanged += new System.EventHandler(this.localisedCheckBox1_CheckedChanged);
            // 
            // plateDisplay1
            // 
            resources.ApplyResources(this.plateDisplay1, "plateDisplay1");
            this.plateDisplay1.FreescanModePosition = 0F;
            this.plateDisplay1.FreescanThreshold = 0;
            this.plateDisplay1.LockedMove = false;
            this.plateDisplay1.MiniView = false;
            this.plateDisplay1.Name = "plateDisplay1";
            // 
            // tblLayViewMenu
            // 
            resources.ApplyResources(this.tblLayViewMenu, "tblLayViewMenu");
            this.tblLayViewMenu.Controls.Add(this.BtnBack, 0, 5);
            this.tblLayViewMenu.Controls.Add(this.screenTitle2, 0, 0);
            this.tblLayViewMenu.Controls.Add(this.btnPaletteAll, 0, 4);
            this.tblLayViewMenu.Controls.Add(this.BtnThreshold, 0, 3);
            this.tblLayViewMenu.Controls.Add(this.groupBox2, 0, 2);
            this.tblLayViewMenu.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tblLayViewMenu.Name = "tblLayViewMenu";
            // 
            // BtnBack
            // 
            this.BtnBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnBack, "BtnBack");
            this.BtnBack.ForeColor = System.Drawing.Color.White;
            this.BtnBack.Name = "BtnBack";
            this.BtnBack.UseVisualStyleBackColor = false;
            this.BtnBack.Click += new System.EventHandler(this.BtnBackClick);
            // 
            // screenTitle2
            // 
            resources.ApplyResources(this.screenTitle2, "screenTitle2");
            this.screenTitle2.BackColor = System.Drawing.Color.Purple;
            this.screenTitle2.ForeColor = System.Drawing.Color.White;
            this.screenTitle2.Name = "screenTitle2";
            // 
            // btnPaletteAll
            // 
            this.btnPaletteAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnPaletteAll, "btnPaletteAll");
            this.btnPaletteAll.ForeColor = System.Drawing.Color.White;
            this.btnPaletteAll.Image = global::Floormap3D.Properties.Resources.gradient_select;
            this.btnPaletteAll.Name = "btnPaletteAll";
            this.btnPaletteAll.UseVisualStyleBackColor = false;
            this.btnPaletteAll.Click += new System.EventHandler(this.btnPaletteAll_Click);
            // 
            // BtnThreshold
            // 
            this.BtnThreshold.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnThreshold, "BtnThreshold");
            this.BtnThreshold.ForeColor = System.Drawing.Color.White;
            this.BtnThreshold.Name = "BtnThreshold";
            this.BtnThreshold.UseVisualStyleBackColor = false;
            this.BtnThreshold.Click += new System.EventHandler(this.BtnThresholdClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rBBoth, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rbMFL_RAW, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.rbSTARS_RAW, 4, 3);
            this.tableLayoutPanel1.Controls.Add(this.rbMFLshaded, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.rBBottom, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.rBTop, 2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.tableLayoutPanel1.SetColumnSpan(this.label2, 5);
            this.label2.Name = "label2";
            // 
            // rBBoth
            // 
            resources.ApplyResources(this.rBBoth, "rBBoth");
            this.rBBoth.Checked = true;
            this.rBBoth.Image = global::Floormap3D.Properties.Resources.sides_both;
            this.rBBoth.Name = "rBBoth";
            this.rBBoth.TabStop = true;
            this.rBBoth.Tag = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBBoth.UseVisualStyleBackColor = true;
            this.rBBoth.CheckedChanged += new System.EventHandler(this.RBBothCheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoEllipsis = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 5);
            this.label1.Name = "label1";
            // 
            // rbMFL_RAW
            // 
            resources.ApplyResources(this.rbMFL_RAW, "rbMFL_RAW");
            this.rbMFL_RAW.BackColor = System.Drawing.Color.DarkMagenta;
            this.rbMFL_RAW.ForeColor = System.Drawing.Color.White;
            this.rbMFL_RAW.Name = "rbMFL_RAW";
            this.rbMFL_RAW.TabStop = true;
            this.rbMFL_RAW.Tag = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rbMFL_RAW.UseVisualStyleBackColor = true;
            this.rbMFL_RAW.CheckedChanged += new System.EventHandler(this.RbMflRawCheckedChanged);
            // 
            // rbSTARS_RAW
            // 
            resources.ApplyResources(this.rbSTARS_RAW, "rbSTARS_RAW");
            this.rbSTARS_RAW.BackColor = System.Drawing.Color.DarkMagenta;
            this.rbSTARS_RAW.ForeColor = System.Drawing.Color.White;
            this.rbSTARS_RAW.Name = "rbSTARS_RAW";
            this.rbSTARS_RAW.TabStop = true;
            this.rbSTARS_RAW.Tag = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rbSTARS_RAW.UseVisualStyleBackColor = true;
            this.rbSTARS_RAW.CheckedChanged += new System.EventHandler(this.RbStarsRawCheckedChanged);
            // 
            // rbMFLshaded
            // 
            resources.ApplyResources(this.rbMFLshaded, "rbMFLshaded");
            this.rbMFLshaded.Name = "rbMFLshaded";
            this.rbMFLshaded.TabStop = true;
            this.rbMFLshaded.UseVisualStyleBackColor = true;
            this.rbMFLshaded.CheckedChanged += new System.EventHandler(this.rbMFLshaded_CheckedChanged);
            // 
            // rBBottom
            // 
            resources.ApplyResources(this.rBBottom, "rBBottom");
            this.rBBottom.Image = global::Floormap3D.Properties.Resources.sides_bottom;
            this.rBBottom.Name = "rBBottom";
            this.rBBottom.TabStop = true;
            this.rBBottom.Tag = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBBottom.UseVisualStyleBackColor = true;
            this.rBBottom.CheckedChanged += new System.EventHandler(this.RBBottomCheckedChanged);
            // 
            // rBTop
            // 
            resources.ApplyResources(this.rBTop, "rBTop");
            this.rBTop.Image = global::Floormap3D.Properties.Resources.sides_top;
            this.rBTop.Name = "rBTop";
            this.rBTop.TabStop = true;
            this.rBTop.Tag = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBTop.UseVisualStyleBackColor = true;
            this.rBTop.CheckedChanged += new System.EventHandler(this.RbTopCheckedChanged);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.BtnZoomIn, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.BtnZoomOut, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.BtnZoomFit, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblReadings, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // BtnZoomIn
            // 
            this.BtnZoomIn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomIn, "BtnZoomIn");
            this.BtnZoomIn.ForeColor = System.Drawing.Color.White;
            this.BtnZoomIn.Image = global::Floormap3D.Properties.Resources.magnifier_zoom_in;
            this.BtnZoomIn.Name = "BtnZoomIn";
            this.BtnZoomIn.UseVisualStyleBackColor = true;
            this.BtnZoomIn.Click += new System.EventHandler(this.BtnZoomInClick);
            // 
            // BtnZoomOut
            // 
            this.BtnZoomOut.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomOut, "BtnZoomOut");
            this.BtnZoomOut.ForeColor = System.Drawing.Color.White;
            this.BtnZoomOut.Image = global::Floormap3D.Properties.Resources.magnifier_zoom_out;
            this.BtnZoomOut.Name = "BtnZoomOut";
            this.BtnZoomOut.UseVisualStyleBackColor = true;
            this.BtnZoomOut.Click += new System.EventHandler(this.BtnZoomOutClick);
            // 
            // BtnZoomFit
            // 
            this.BtnZoomFit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomFit, "BtnZoomFit");
            this.BtnZoomFit.ForeColor = System.Drawing.Color.White;
            this.BtnZoomFit.Image = global::Floormap3D.Properties.Resources.arrow_out;
            this.BtnZoomFit.Name = "BtnZoomFit";
            this.BtnZoomFit.UseVisualStyleBackColor = true;
            this.BtnZoomFit.Click += new System.EventHandler(this.BtnZoomFitClick);
            // 
            // lblReadings
            // 
            resources.ApplyResources(this.lblReadings, "lblReadings");
            this.tableLayoutPanel2.SetColumnSpan(this.lblReadings, 5);
            this.lblReadings.Name = "lblReadings";
            this.lblReadings.TabStopOffset = 0F;
            this.lblReadings.TabStops = new float[] {
        55F};
            // 
            // tblLayTrackMenu
            // 
            resources.ApplyResources(this.tblLayTrackMenu, "tblLayTrackMenu");
            this.tblLayTrackMenu.Controls.Add(this.screenTitle3, 0, 0);
            this.tblLayTrackMenu.Controls.Add(this.BtnBackTrack, 0, 9);
            this.tblLayTrackMenu.Controls.Add(this.nlrSelectTrack, 0, 2);
            this.tblLayTrackMenu.Controls.Add(this.btnResume, 0, 7);
            this.tblLayTrackMenu.Controls.Add(this.lblSelectedTrack, 0, 1);
            this.tblLayTrackMenu.Controls.Add(this.nlrSelectScan, 0, 4);
            this.tblLayTrackMenu.Controls.Add(this.lblScanPart, 0, 3);
            this.tblLayTrackMenu.Controls.Add(this.btnDelTrack, 0, 5);
            this.tblLayTrackMenu.Controls.Add(this.btnDelScanPart, 0, 6);
            this.tblLayTrackMenu.Controls.Add(this.panel1, 0, 8);
            this.tblLayTrackMenu.Name = "tblLayTrackMenu";
            // 
            // screenTitle3
            // 
            resources.ApplyResources(this.screenTitle3, "screenTitle3");
            this.screenTitle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            this.screenTitle3.ForeColor = System.Drawing.Color.White;
            this.screenTitle3.Name = "screenTitle3";
            // 
            // BtnBackTrack
            // 
            this.BtnBackTrack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnBackTrack, "BtnBackTrack");
            this.BtnBackTrack.ForeColor = System.Drawing.Color.White;
            this.BtnBackTrack.Name = "BtnBackTrack";
            this.BtnBackTrack.UseVisualStyleBackColor = false;
            this.BtnBackTrack.Click += new System.EventHandler(this.BtnBackClick);
            // 
            // nlrSelectTrack
            // 
            resources.ApplyResources(this.nlrSelectTrack, "nlrSelectTrack");
            this.nlrSelectTrack.Max = 1000;
            this.nlrSelectTrack.Min = 1;
            this.nlrSelectTrack.Name = "nlrSelectTrack";
            this.nlrSelectTrack.Value = 1;
            this.nlrSelectTrack.ValueChanged += new MilaBex.Controls.NumericLeftRight.NumericLeftRightUpdate(this.nlrSelectTrack_ValueChanged);
            // 
            // btnResume
            // 
            this.btnResume.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnResume, "btnResume");
            this.btnResume.ForeColor = System.Drawing.Color.White;
            this.btnResume.Name = "btnResume";
            this.btnResume.UseVisualStyleBackColor = false;
            this.btnResume.Click += new System.EventHandler(this.LbResumeClick);
            // 
            // lblSelectedTrack
            // 
            resources.ApplyResources(this.lblSelectedTrack, "lblSelectedTrack");
            this.lblSelectedTrack.Name = "lblSelectedTrack";
            // 
            // nlrSelectScan
            // 
            resources.ApplyResources(this.nlrSelectScan, "nlrSelectScan");
            this.nlrSelectScan.Max = 1000;
            this.nlrSelectScan.Min = 1;
            this.nlrSelectScan.Name = "nlrSelectScan";
            this.nlrSelectScan.Value = 1;
            this.nlrSelectScan.ValueChanged += new MilaBex.Controls.NumericLeftRight.NumericLeftRightUpdate(this.NlrSelectScanValueChanged);
            // 
            // lblScanPart
            // 
            resources.ApplyResources(this.lblScanPart, "lblScanPart");
            this.lblScanPart.Name = "lblScanPart";
            // 
            // btnDelTrack
            // 
            this.btnDelTrack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnDelTrack, "btnDelTrack");
            this.btnDelTrack.ForeColor = System.Drawing.Color.White;
            this.btnDelTrack.Name = "btnDelTrack";
            this.btnDelTrack.UseVisualStyleBackColor = false;
            this.btnDelTrack.Click += new System.EventHandler(this.BtnDelTrackClick);
            // 
            // btnDelScanPart
            // 
            this.btnDelScanPart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnDelScanPart, "btnDelScanPart");
            this.btnDelScanPart.ForeColor = System.Drawing.Color.White;
            this.btnDelScanPart.Name = "btnDelScanPart";
            this.btnDelScanPart.UseVisualStyleBackColor = false;
            this.btnDelScanPart.Click += new System.EventHandler(this.BtnDelScanPartClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.BtnSavePlate);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // BtnSavePlate
            // 
            this.BtnSavePlate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnSavePlate, "BtnSavePlate");
            this.BtnSavePlate.ForeColor = System.Drawing.Color.White;
            this.BtnSavePlate.Name = "BtnSavePlate";
            this.BtnSavePlate.UseVisualStyleBackColor = false;
            this.BtnSavePlate.Click += new System.EventHandler(this.BtnSavePlateClick);
            // 
            // tblLayThreshold
            // 
            resources.ApplyResources(this.tblLayThreshold, "tblLayThreshold");
            this.tblLayThreshold.Controls.Add(this.scrTitleThreshold, 0, 0);
            this.tblLayThreshold.Controls.Add(this.BtnBackThreshold, 0, 3);
            this.tblLayThreshold.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tblLayThreshold.Controls.Add(this.btnPaletteMFL, 0, 2);
            this.tblLayThreshold.Name = "tblLayThreshold";
            // 
            // scrTitleThreshold
            // 
            resources.ApplyResources(this.scrTitleThreshold, "scrTitleThreshold");
            this.scrTitleThreshold.BackColor = System.Drawing.Color.Purple;
            this.scrTitleThreshold.ForeColor = System.Drawing.Color.White;
            this.scrTitleThreshold.Name = "scrTitleThreshold";
            // 
            // BtnBackThreshold
            // 
            this.BtnBackThreshold.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnBackThreshold, "BtnBackThreshold");
            this.BtnBackThreshold.ForeColor = System.Drawing.Color.White;
            this.BtnBackThreshold.Name = "BtnBackThreshold";
            this.BtnBackThreshold.UseVisualStyleBackColor = false;
            this.BtnBackThreshold.Click += new System.EventHandler(this.BtnBackThresholdClick);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.CtlThresholding, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.thresholdButtons1, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // CtlThresholding
            // 
            resources.ApplyResources(this.CtlThresholding, "CtlThresholding");
            this.CtlThresholding.DrawThreshold = false;
            this.CtlThresholding.DrawValue = false;
            this.CtlThresholding.Name = "CtlThresholding";
            this.CtlThresholding.PreviousValue = new int?(49);
            this.CtlThresholding.RecommendedThreshold = 25;
            this.CtlThresholding.ScaleSteps = 10;
            // 
            // thresholdButtons1
            // 
            resources.ApplyResources(this.thresholdButtons1, "thresholdButtons1");
            this.thresholdButtons1.Name = "thresholdButtons1";
            this.thresholdButtons1.Value = 256;
            // 
            // btnPaletteMFL
            // 
            this.btnPaletteMFL.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnPaletteMFL, "btnPaletteMFL");
            this.btnPaletteMFL.ForeColor = System.Drawing.Color.White;
            this.btnPaletteMFL.Image = global::Floormap3D.Properties.Resources.gradient_select;
            this.btnPaletteMFL.Name = "btnPaletteMFL";
            this.btnPaletteMFL.UseVisualStyleBackColor = false;
            this.btnPaletteMFL.Click += new System.EventHandler(this.btnPaletteAll_Click);
            // 
            // tblLayLabeling
            // 
            resources.ApplyResources(this.tblLayLabeling, "tblLayLabeling");
            this.tblLayLabeling.Controls.Add(this.screenTitle4, 0, 0);
            this.tblLayLabeling.Controls.Add(this.BtnBackLabeling, 0, 8);
            this.tblLayLabeling.Controls.Add(this.localisedLabel1, 0, 1);
            this.tblLayLabeling.Controls.Add(this.NlrListItem, 0, 2);
            this.tblLayLabeling.Controls.Add(this.BtnAddItem, 0, 3);
            this.tblLayLabeling.Controls.Add(this.BtnRemoveItem, 0, 4);
            this.tblLayLabeling.Controls.Add(this.BtnEditItem, 0, 5);
            this.tblLayLabeling.Controls.Add(this.BtnLabelling, 0, 6);
            this.tblLayLabeling.Name = "tblLayLabeling";
            // 
            // screenTitle4
            // 
            resources.ApplyResources(this.screenTitle4, "screenTitle4");
            this.screenTitle4.BackColor = System.Drawing.Color.Purple;
            this.screenTitle4.ForeColor = System.Drawing.Color.White;
            this.screenTitle4.Name = "screenTitle4";
            // 
            // BtnBackLabeling
            // 
            this.BtnBackLabeling.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnBackLabeling, "BtnBackLabeling");
            this.BtnBackLabeling.ForeColor = System.Drawing.Color.White;
            this.BtnBackLabeling.Name = "BtnBackLabeling";
            this.BtnBackLabeling.UseVisualStyleBackColor = false;
            this.BtnBackLabeling.Click += new System.EventHandler(this.BtnBackClick);
            // 
            // localisedLabel1
            // 
            resources.ApplyResources(this.localisedLabel1, "localisedLabel1");
            this.localisedLabel1.Name = "localisedLabel1";
            // 
            // NlrListItem
            // 
            resources.ApplyResources(this.NlrListItem, "NlrListItem");
            this.NlrListItem.Max = 1000;
            this.NlrListItem.Min = 1;
            this.NlrListItem.Name = "NlrListItem";
            this.NlrListItem.Value = 1;
            this.NlrListItem.ValueChanged += new MilaBex.Controls.NumericLeftRight.NumericLeftRightUpdate(this.NlrListItemValueChanged);
            // 
            // BtnAddItem
            // 
            this.BtnAddItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnAddItem, "BtnAddItem");
            this.BtnAddItem.ForeColor = System.Drawing.Color.White;
            this.BtnAddItem.Name = "BtnAddItem";
            this.BtnAddItem.UseVisualStyleBackColor = false;
            this.BtnAddItem.Click += new System.EventHandler(this.BtnAddItemClick);
            // 
            // BtnRemoveItem
            // 
            this.BtnRemoveItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnRemoveItem, "BtnRemoveItem");
            this.BtnRemoveItem.ForeColor = System.Drawing.Color.White;
            this.BtnRemoveItem.Name = "BtnRemoveItem";
            this.BtnRemoveItem.UseVisualStyleBackColor = false;
            this.BtnRemoveItem.Click += new System.EventHandler(this.BtnRemoveItemClick);
            // 
            // BtnEditItem
            // 
            this.BtnEditItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnEditItem, "BtnEditItem");
            this.BtnEditItem.ForeColor = System.Drawing.Color.White;
            this.BtnEditItem.Name = "BtnEditItem";
            this.BtnEditItem.UseVisualStyleBackColor = false;
            this.BtnEditItem.Click += new System.EventHandler(this.BtnEditItemClick);
            // 
            // BtnLabelling
            // 
            this.BtnLabelling.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnLabelling, "BtnLabelling");
            this.BtnLabelling.ForeColor = System.Drawing.Color.White;
            this.BtnLabelling.Name = "BtnLabelling";
            this.BtnLabelling.UseVisualStyleBackColor = false;
            this.BtnLabelling.Click += new System.EventHandler(this.BtnLabellingClick);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tblLayScan.SetColumnSpan(this.tableLayoutPanel3, 8);
            this.tableLayoutPanel3.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel1, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // screenTitle1
            // 
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            this.flowLayoutPanel1.Controls.Add(this.realTimeClock1);
            this.flowLayoutPanel1.Controls.Add(this.LblCoordinates);
            this.flowLayoutPanel1.Controls.Add(this.lblStatus);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // realTimeClock1
            // 
            this.realTimeClock1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.realTimeClock1, "realTimeClock1");
            this.realTimeClock1.ForeColor = System.Drawing.Color.White;
            this.realTimeClock1.Name = "realTimeClock1";
            // 
            // LblCoordinates
            // 
            resources.ApplyResources(this.LblCoordinates, "LblCoordinates");
            this.LblCoordinates.ForeColor = System.Drawing.Color.White;
            this.LblCoordinates.Name = "LblCoordinates";
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.ForeColor = System.Drawing.Color.White;
            this.lblStatus.Name = "lblStatus";
            // 
            // tblLayPalette
            // 
            resources.ApplyResources(this.tblLayPalette, "tblLayPalette");
            this.tblLayPalette.Controls.Add(this.screenTitle5, 0, 0);
            this.tblLayPalette.Controls.Add(this.BtnBackPalette, 0, 2);
            this.tblLayPalette.Controls.Add(this.colorPalettePanel1, 0, 1);
            this.tblLayPalette.Name = "tblLayPalette";
            // 
            // screenTitle5
            // 
            resources.ApplyResources(this.screenTitle5, "screenTitle5");
            this.screenTitle5.BackColor = System.Drawing.Color.Purple;
            this.screenTitle5.ForeColor = System.Drawing.Color.White;
            this.screenTitle5.Name = "screenTitle5";
            // 
            // BtnBackPalette
            // 
            this.BtnBackPalette.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnBackPalette, "BtnBackPalette");
            this.BtnBackPalette.ForeColor = System.Drawing.Color.White;
            this.BtnBackPalette.Name = "BtnBackPalette";
            this.BtnBackPalette.UseVisualStyleBackColor = false;
            this.BtnBackPalette.Click += new System.EventHandler(this.BtnBackPalette_Click);
            // 
            // colorPalettePanel1
            // 
            this.colorPalettePanel1.Colors = null;
            resources.ApplyResources(this.colorPalettePanel1, "colorPalettePanel1");
            this.colorPalettePanel1.Name = "colorPalettePanel1";
            this.colorPalettePanel1.Value = null;
            this.colorPalettePanel1.Vertical = true;
            this.colorPalettePanel1.ValueChanged += new System.EventHandler(this.colorPalettePanel1_ValueChanged);
            // 
            // tblLayFreescan
            // 
            resources.ApplyResources(this.tblLayFreescan, "tblLayFreescan");
            this.tblLayFreescan.Controls.Add(this.BtnZoomFitFree, 1, 1);
            this.tblLayFreescan.Controls.Add(this.BtnCloseFreescan, 0, 0);
            this.tblLayFreescan.Controls.Add(this.BtnScanFree, 0, 8);
            this.tblLayFreescan.Controls.Add(this.lblReadingsFreescan, 0, 3);
            this.tblLayFreescan.Controls.Add(this.BtnZoomOutF, 0, 1);
            this.tblLayFreescan.Controls.Add(this.BtnZoomInF, 2, 1);
            this.tblLayFreescan.Controls.Add(this.tblLayFreeDataset, 0, 2);
            this.tblLayFreescan.Controls.Add(this.tableLayoutPanel5, 0, 7);
            this.tblLayFreescan.Controls.Add(this.BtnExport, 0, 5);
            this.tblLayFreescan.Controls.Add(this.BtnMFLThreshold, 0, 4);
            this.tblLayFreescan.Controls.Add(this.groupBox1, 0, 6);
            this.tblLayFreescan.Name = "tblLayFreescan";
            // 
            // BtnZoomFitFree
            // 
            this.BtnZoomFitFree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomFitFree, "BtnZoomFitFree");
            this.BtnZoomFitFree.ForeColor = System.Drawing.Color.White;
            this.BtnZoomFitFree.Image = global::Floormap3D.Properties.Resources.arrow_out;
            this.BtnZoomFitFree.Name = "BtnZoomFitFree";
            this.BtnZoomFitFree.UseVisualStyleBackColor = false;
            this.BtnZoomFitFree.Click += new System.EventHandler(this.BtnZoomFitClick);
            // 
            // BtnCloseFreescan
            // 
            this.BtnCloseFreescan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCloseFreescan, "BtnCloseFreescan");
            this.tblLayFreescan.SetColumnSpan(this.BtnCloseFreescan, 3);
            this.BtnCloseFreescan.ForeColor = System.Drawing.Color.White;
            this.BtnCloseFreescan.Name = "BtnCloseFreescan";
            this.BtnCloseFreescan.UseVisualStyleBackColor = false;
            this.BtnCloseFreescan.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnScanFree
            // 
            this.BtnScanFree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnScanFree, "BtnScanFree");
            this.tblLayFreescan.SetColumnSpan(this.BtnScanFree, 3);
            this.BtnScanFree.ForeColor = System.Drawing.Color.White;
            this.BtnScanFree.Name = "BtnScanFree";
            this.BtnScanFree.UseVisualStyleBackColor = false;
            this.BtnScanFree.Click += new System.EventHandler(this.BtnScanClickFreeScan);
            // 
            // lblReadingsFreescan
            // 
            resources.ApplyResources(this.lblReadingsFreescan, "lblReadingsFreescan");
            this.tblLayFreescan.SetColumnSpan(this.lblReadingsFreescan, 3);
            this.lblReadingsFreescan.Name = "lblReadingsFreescan";
            this.lblReadingsFreescan.TabStopOffset = 0F;
            this.lblReadingsFreescan.TabStops = new float[] {
        55F};
            // 
            // BtnZoomOutF
            // 
            this.BtnZoomOutF.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomOutF, "BtnZoomOutF");
            this.BtnZoomOutF.ForeColor = System.Drawing.Color.White;
            this.BtnZoomOutF.Image = global::Floormap3D.Properties.Resources.magnifier_zoom_out;
            this.BtnZoomOutF.Name = "BtnZoomOutF";
            this.BtnZoomOutF.UseVisualStyleBackColor = false;
            this.BtnZoomOutF.Click += new System.EventHandler(this.BtnZoomOutClick);
            // 
            // BtnZoomInF
            // 
            this.BtnZoomInF.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnZoomInF, "BtnZoomInF");
            this.BtnZoomInF.ForeColor = System.Drawing.Color.White;
            this.BtnZoomInF.Image = global::Floormap3D.Properties.Resources.magnifier_zoom_in;
            this.BtnZoomInF.Name = "BtnZoomInF";
            this.BtnZoomInF.UseVisualStyleBackColor = false;
            this.BtnZoomInF.Click += new System.EventHandler(this.BtnZoomInClick);
            // 
            // tblLayFreeDataset
            // 
            resources.ApplyResources(this.tblLayFreeDataset, "tblLayFreeDataset");
            this.tblLayFreescan.SetColumnSpan(this.tblLayFreeDataset, 3);
            this.tblLayFreeDataset.Name = "tblLayFreeDataset";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tblLayFreescan.SetColumnSpan(this.tableLayoutPanel5, 3);
            this.tableLayoutPanel5.Controls.Add(this.lRBFwd, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.lRBRev, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.lRBStop, 0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // lRBFwd
            // 
            resources.ApplyResources(this.lRBFwd, "lRBFwd");
            this.lRBFwd.Image = global::Floormap3D.Properties.Resources.arrow_up;
            this.lRBFwd.Name = "lRBFwd";
            this.lRBFwd.TabStop = true;
            this.lRBFwd.UseVisualStyleBackColor = true;
            this.lRBFwd.CheckedChanged += new System.EventHandler(this.lRBMove_CheckedChanged);
            // 
            // lRBRev
            // 
            resources.ApplyResources(this.lRBRev, "lRBRev");
            this.lRBRev.Image = global::Floormap3D.Properties.Resources.arrow_down;
            this.lRBRev.Name = "lRBRev";
            this.lRBRev.TabStop = true;
            this.lRBRev.UseVisualStyleBackColor = true;
            this.lRBRev.CheckedChanged += new System.EventHandler(this.lRBMove_CheckedChanged);
            // 
            // lRBStop
            // 
            resources.ApplyResources(this.lRBStop, "lRBStop");
            this.lRBStop.Image = global::Floormap3D.Properties.Resources.stop;
            this.lRBStop.Name = "lRBStop";
            this.lRBStop.TabStop = true;
            this.lRBStop.UseVisualStyleBackColor = true;
            this.lRBStop.CheckedChanged += new System.EventHandler(this.lRBMove_CheckedChanged);
            // 
            // BtnExport
            // 
            this.BtnExport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnExport, "BtnExport");
            this.tblLayFreescan.SetColumnSpan(this.BtnExport, 3);
            this.BtnExport.ForeColor = System.Drawing.Color.White;
            this.BtnExport.Name = "BtnExport";
            this.BtnExport.UseVisualStyleBackColor = false;
            this.BtnExport.Click += new System.EventHandler(this.BtnPlateMenuClickFreeScan);
            // 
            // BtnMFLThreshold
            // 
            this.BtnMFLThreshold.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnMFLThreshold, "BtnMFLThreshold");
            this.tblLayFreescan.SetColumnSpan(this.BtnMFLThreshold, 3);
            this.BtnMFLThreshold.ForeColor = System.Drawing.Color.White;
            this.BtnMFLThreshold.Name = "BtnMFLThreshold";
            this.BtnMFLThreshold.UseVisualStyleBackColor = false;
            this.BtnMFLThreshold.Click += new System.EventHandler(this.BtnThresholdClick);
            // 
            // groupBox1
            // 
            this.tblLayFreescan.SetColumnSpan(this.groupBox1, 3);
            this.groupBox1.Controls.Add(this.tableLayoutPanel6);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.lRBFree300, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.lRBFree250, 1, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // lRBFree300
            // 
            resources.ApplyResources(this.lRBFree300, "lRBFree300");
            this.lRBFree300.Checked = true;
            this.lRBFree300.Name = "lRBFree300";
            this.lRBFree300.TabStop = true;
            this.lRBFree300.UseVisualStyleBackColor = true;
            // 
            // lRBFree250
            // 
            resources.ApplyResources(this.lRBFree250, "lRBFree250");
            this.lRBFree250.Name = "lRBFree250";
            this.lRBFree250.UseVisualStyleBackColor = true;
            // 
            // PnlScan
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblLayScan);
            this.DoubleBuffered = true;
            this.Name = "PnlScan";
            this.tblLayScan.ResumeLayout(false);
            this.tblLayMenu.ResumeLayout(false);
            this.tblLayMenu.PerformLayout();
            this.tblLayViewMenu.ResumeLayout(false);
            this.tblLayViewMenu.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tblLayTrackMenu.ResumeLayout(false);
            this.tblLayTrackMenu.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.tblLayThreshold.ResumeLayout(false);
            this.tblLayThreshold.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tblLayLabeling.ResumeLayout(false);
            this.tblLayLabeling.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tblLayPalette.ResumeLayout(false);
            this.tblLayPalette.PerformLayout();
            this.tblLayFreescan.ResumeLayout(false);
            this.tblLayFreescan.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tblLayScan;
        private System.Windows.Forms.TableLayoutPanel tblLayMenu;
        private MilaBex.Controls.Universal.LocalisedButton BtnNewPlate;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        public MilaBex.Controls.Universal.LocalisedButton BtnTransverse;
        public MilaBex.Controls.Universal.LocalisedButton BtnScan;
        private MilaBex.Controls.Universal.LocalisedButton BtnViewMenu;
        private MilaBex.Controls.Universal.LocalisedButton BtnPlateMenu;
        private MilaBex.Controls.Universal.LocalisedCheckBox localisedCheckBox1;
        public Floormap3D.Controls.PlateDisplay plateDisplay1;
        private System.Windows.Forms.TableLayoutPanel tblLayViewMenu;
        private MilaBex.Controls.Universal.LocalisedButton BtnBack;
        private MilaBex.Controls.ScreenTitle screenTitle2;
        private MilaBex.Controls.Universal.LocalisedButton btnPaletteAll;
        private MilaBex.Controls.Universal.LocalisedButton BtnThreshold;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label2;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBBoth;
        private System.Windows.Forms.Label label1;
        private MilaBex.Controls.Universal.LocalisedRadioButton rbMFL_RAW;
        private MilaBex.Controls.Universal.LocalisedRadioButton rbSTARS_RAW;
        private MilaBex.Controls.Universal.LocalisedRadioButton rbMFLshaded;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBBottom;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBTop;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomIn;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomOut;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomFit;
        private MilaBex.Controls.TabstopLabel lblReadings;
        private System.Windows.Forms.TableLayoutPanel tblLayTrackMenu;
        private MilaBex.Controls.ScreenTitle screenTitle3;
        private MilaBex.Controls.Universal.LocalisedButton BtnBackTrack;
        private MilaBex.Controls.NumericLeftRight nlrSelectTrack;
        private MilaBex.Controls.Universal.LocalisedButton btnResume;
        private MilaBex.Controls.Universal.LocalisedLabel lblSelectedTrack;
        private MilaBex.Controls.NumericLeftRight nlrSelectScan;
        private MilaBex.Controls.Universal.LocalisedLabel lblScanPart;
        private MilaBex.Controls.Universal.LocalisedButton btnDelTrack;
        private MilaBex.Controls.Universal.LocalisedButton btnDelScanPart;
        private System.Windows.Forms.Panel panel1;
        private MilaBex.Controls.Universal.LocalisedButton BtnSavePlate;
        private System.Windows.Forms.TableLayoutPanel tblLayThreshold;
        private MilaBex.Controls.ScreenTitle scrTitleThreshold;
        private MilaBex.Controls.Universal.LocalisedButton BtnBackThreshold;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private MilaBex.Controls.Thresholding CtlThresholding;
        private MilaBex.Controls.ThresholdButtons thresholdButtons1;
        private MilaBex.Controls.Universal.LocalisedButton btnPaletteMFL;
        private System.Windows.Forms.TableLayoutPanel tblLayLabeling;
        private MilaBex.Controls.ScreenTitle screenTitle4;
        private MilaBex.Controls.Universal.LocalisedButton BtnBackLabeling;
        private MilaBex.Controls.Universal.LocalisedLabel localisedLabel1;
        private MilaBex.Controls.NumericLeftRight NlrListItem;
        private MilaBex.Controls.Universal.LocalisedButton BtnAddItem;
        private MilaBex.Controls.Universal.LocalisedButton BtnRemoveItem;
        private MilaBex.Controls.Universal.LocalisedButton BtnEditItem;
        private MilaBex.Controls.Universal.LocalisedButton BtnLabelling;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private MilaBex.Controls.RealTimeClock realTimeClock1;
        private MilaBex.Controls.Universal.LocalisedLabel LblCoordinates;
        private MilaBex.Controls.Universal.LocalisedLabel lblStatus;
        private System.Windows.Forms.TableLayoutPanel tblLayPalette;
        private MilaBex.Controls.ScreenTitle screenTitle5;
        private MilaBex.Controls.Universal.LocalisedButton BtnBackPalette;
        private ColorPalettePanel colorPalettePanel1;
        private System.Windows.Forms.TableLayoutPanel tblLayFreescan;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomFitFree;
        private MilaBex.Controls.Universal.LocalisedButton BtnCloseFreescan;
        private MilaBex.Controls.Universal.LocalisedButton BtnScanFree;
        private MilaBex.Controls.TabstopLabel lblReadingsFreescan;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomOutF;
        private MilaBex.Controls.Universal.LocalisedButton BtnZoomInF;
        private System.Windows.Forms.TableLayoutPanel tblLayFreeDataset;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBFwd;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBRev;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBStop;
        private MilaBex.Controls.Universal.LocalisedButton BtnExport;
        private MilaBex.Controls.Universal.LocalisedButton BtnMFLThreshold;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBFree300;
        private MilaBex.Controls.Universal.LocalisedRadioButton lRBFree250;
    }
}

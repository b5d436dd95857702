namespace Floormap3D.Panels
{
    partial class PnlCalibrate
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlCalibrate));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCalibrate = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnLoadCalibration = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnSaveCalibration = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblCalibration = new MilaBex.Controls.Universal.LocalisedLabel();
            this.BtnExportCurve = new MilaBex.Controls.Universal.LocalisedButton();
            this.tabGraphs = new MilaBex.Controls.Universal.LocalisedTabControl();
            this.tabYAxis = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.graphYAxis = new ZedGraph.ZedGraphControl();
            this.graphMFLReference = new ZedGraph.ZedGraphControl();
            this.tabXAxis = new System.Windows.Forms.TabPage();
            this.graphXAxis = new ZedGraph.ZedGraphControl();
            this.tpFreeScan = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.zedFreeMFLi = new ZedGraph.ZedGraphControl();
            this.threshReporting = new MilaBex.Controls.Thresholding();
            this.zedFreeY = new ZedGraph.ZedGraphControl();
            this.threshMFLi = new MilaBex.Controls.Thresholding();
            this.tabUnderpole = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.graphUnderpole = new ZedGraph.ZedGraphControl();
            this.graphStarsReference = new ZedGraph.ZedGraphControl();
            this.imageScan = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.pbScanImage = new System.Windows.Forms.PictureBox();
            this.lblSensorsU = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblSensorsY = new MilaBex.Controls.Universal.LocalisedLabel();
            this.lblUSensors = new System.Windows.Forms.Label();
            this.tpGainTesting = new System.Windows.Forms.TabPage();
            this.zgPeaks = new ZedGraph.ZedGraphControl();
            this.tbUGain = new System.Windows.Forms.TextBox();
            this.tbYGain = new System.Windows.Forms.TextBox();
            this.tbXGain = new System.Windows.Forms.TextBox();
            this.tbZGain = new System.Windows.Forms.TextBox();
            this.pbGainImage = new System.Windows.Forms.PictureBox();
            this.btnScanPlate = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnSaveGainCalibration = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnShowMaxGraphs = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnRectify = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnShowAutobiased = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnSaveScan = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblURange = new MilaBex.Controls.Universal.LocalisedLabel();
            this.btnUMinus = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblYRange = new MilaBex.Controls.Universal.LocalisedLabel();
            this.btnYMinus = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblXRange = new MilaBex.Controls.Universal.LocalisedLabel();
            this.btnUPlus = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnXMinus = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnYPlus = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblZRange = new MilaBex.Controls.Universal.LocalisedLabel();
            this.btnXPlus = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnZMinus = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnZPlus = new MilaBex.Controls.Universal.LocalisedButton();
            this.tabHidden = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.dGVUValues = new System.Windows.Forms.DataGridView();
            this.btnSaveCalToDB = new MilaBex.Controls.Universal.LocalisedButton();
            this.dGVUValuesReference = new System.Windows.Forms.DataGridView();
            this.LblDGVUReference = new System.Windows.Forms.Label();
            this.LblDGVU = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tabGraphs.SuspendLayout();
            this.tabYAxis.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tabXAxis.SuspendLayout();
            this.tpFreeScan.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tabUnderpole.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.imageScan.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbScanImage)).BeginInit();
            this.tpGainTesting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbGainImage)).BeginInit();
            this.tabHidden.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGVUValues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dGVUValuesReference)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tabGraphs, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.screenTitle1, 2);
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.BtnClose, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.BtnCalibrate, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.BtnLoadCalibration, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.BtnSaveCalibration, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.lblCalibration, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.BtnExportCurve, 0, 4);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 2);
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
            // BtnLoadCalibration
            // 
            this.BtnLoadCalibration.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnLoadCalibration, "BtnLoadCalibration");
            this.BtnLoadCalibration.ForeColor = System.Drawing.Color.White;
            this.BtnLoadCalibration.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnLoadCalibration.Name = "BtnLoadCalibration";
            this.BtnLoadCalibration.UseVisualStyleBackColor = false;
            this.BtnLoadCalibration.Click += new System.EventHandler(this.BtnLoadCalibration_Click);
            // 
            // BtnSaveCalibration
            // 
            this.BtnSaveCalibration.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnSaveCalibration, "BtnSaveCalibration");
            this.BtnSaveCalibration.ForeColor = System.Drawing.Color.White;
            this.BtnSaveCalibration.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnSaveCalibration.Name = "BtnSaveCalibration";
            this.BtnSaveCalibration.UseVisualStyleBackColor = false;
            this.BtnSaveCalibration.Click += new System.EventHandler(this.BtnSaveCalibration_Click);
            // 
            // lblCalibration
            // 
            resources.ApplyResources(this.lblCalibration, "lblCalibration");
            this.lblCalibration.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblCalibration.Name = "lblCalibration";
            // 
            // BtnExportCurve
            // 
            this.BtnExportCurve.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnExportCurve, "BtnExportCurve");
            this.BtnExportCurve.ForeColor = System.Drawing.Color.White;
            this.BtnExportCurve.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnExportCurve.Name = "BtnExportCurve";
            this.BtnExportCurve.UseVisualStyleBackColor = false;
            this.BtnExportCurve.Click += new System.EventHandler(this.BtnExportCurve_Click);
            // 
            // tabGraphs
            // 
            resources.ApplyResources(this.tabGraphs, "tabGraphs");
            this.tabGraphs.Controls.Add(this.tabYAxis);
            this.tabGraphs.Controls.Add(this.tabXAxis);
            this.tabGraphs.Controls.Add(this.tpFreeScan);
            this.tabGraphs.Controls.Add(this.tabUnderpole);
            this.tabGraphs.Controls.Add(this.imageScan);
            this.tabGraphs.Controls.Add(this.tpGainTesting);
            this.tabGraphs.Controls.Add(this.tabHidden);
            this.tabGraphs.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabGraphs.Name = "tabGraphs";
            this.tableLayoutPanel1.SetRowSpan(this.tabGraphs, 2);
            this.tabGraphs.SelectedIndex = 0;
            this.tabGraphs.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabGraphs_Selected);
            // 
            // tabYAxis
            // 
            this.tabYAxis.Controls.Add(this.tableLayoutPanel5);
            resources.ApplyResources(this.tabYAxis, "tabYAxis");
            this.tabYAxis.Name = "tabYAxis";
            this.tabYAxis.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabYAxis.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.graphYAxis, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.graphMFLReference, 0, 1);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // graphYAxis
            // 
            resources.ApplyResources(this.graphYAxis, "graphYAxis");
            this.graphYAxis.ForeColor = System.Drawing.SystemColors.ControlText;
            this.graphYAxis.IsEnableHPan = false;
            this.graphYAxis.IsEnableHZoom = false;
            this.graphYAxis.IsEnableVPan = false;
            this.graphYAxis.IsEnableVZoom = false;
            this.graphYAxis.IsEnableWheelZoom = false;
            this.graphYAxis.IsShowContextMenu = false;
            this.graphYAxis.IsShowCopyMessage = false;
            this.graphYAxis.Name = "graphYAxis";
            this.graphYAxis.ScrollGrace = 0D;
            this.graphYAxis.ScrollMaxX = 0D;
            this.graphYAxis.ScrollMaxY = 0D;
            this.graphYAxis.ScrollMaxY2 = 0D;
            this.graphYAxis.ScrollMinX = 0D;
            this.graphYAxis.ScrollMinY = 0D;
            this.graphYAxis.ScrollMinY2 = 0D;
            // 
            // graphMFLReference
            // 
            resources.ApplyResources(this.graphMFLReference, "graphMFLReference");
            this.graphMFLReference.IsEnableHPan = false;
            this.graphMFLReference.IsEnableHZoom = false;
            this.graphMFLReference.IsEnableVPan = false;
            this.graphMFLReference.IsEnableVZoom = false;
            this.graphMFLReference.IsEnableWheelZoom = false;
            this.graphMFLReference.IsPrintFillPage = false;
            this.graphMFLReference.IsPrintKeepAspectRatio = false;
            this.graphMFLReference.IsPrintScaleAll = false;
            this.graphMFLReference.IsShowContextMenu = false;
            this.graphMFLReference.IsShowCopyMessage = false;
            this.graphMFLReference.Name = "graphMFLReference";
            this.graphMFLReference.ScrollGrace = 0D;
            this.graphMFLReference.ScrollMaxX = 0D;
            this.graphMFLReference.ScrollMaxY = 0D;
            this.graphMFLReference.ScrollMaxY2 = 0D;
            this.graphMFLReference.ScrollMinX = 0D;
            this.graphMFLReference.ScrollMinY = 0D;
            this.graphMFLReference.ScrollMinY2 = 0D;
            // 
            // tabXAxis
            // 
            this.tabXAxis.Controls.Add(this.graphXAxis);
            resources.ApplyResources(this.tabXAxis, "tabXAxis");
            this.tabXAxis.Name = "tabXAxis";
            this.tabXAxis.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabXAxis.UseVisualStyleBackColor = true;
            // 
            // graphXAxis
            // 
            resources.ApplyResources(this.graphXAxis, "graphXAxis");
            this.graphXAxis.ForeColor = System.Drawing.SystemColors.ControlText;
            this.graphXAxis.IsEnableHPan = false;
            this.graphXAxis.IsEnableHZoom = false;
            this.graphXAxis.IsEnableVPan = false;
            this.graphXAxis.IsEnableVZoom = false;
            this.graphXAxis.IsEnableWheelZoom = false;
            this.graphXAxis.IsShowContextMenu = false;
            this.graphXAxis.IsShowCopyMessage = false;
            this.graphXAxis.Name = "graphXAxis";
            this.graphXAxis.ScrollGrace = 0D;
            this.graphXAxis.ScrollMaxX = 0D;
            this.graphXAxis.ScrollMaxY = 0D;
            this.graphXAxis.ScrollMaxY2 = 0D;
            this.graphXAxis.ScrollMinX = 0D;
            this.graphXAxis.ScrollMinY = 0D;
            this.graphXAxis.ScrollMinY2 = 0D;
            // 
            // tpFreeScan
            // 
            this.tpFreeScan.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.tpFreeScan, "tpFreeScan");
            this.tpFreeScan.Name = "tpFreeScan";
            this.tpFreeScan.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.zedFreeMFLi, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.threshReporting, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.zedFreeY, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.threshMFLi, 1, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // zedFreeMFLi
            // 
            resources.ApplyResources(this.zedFreeMFLi, "zedFreeMFLi");
            this.zedFreeMFLi.EditButtons = System.Windows.Forms.MouseButtons.None;
            this.zedFreeMFLi.IsEnableHPan = false;
            this.zedFreeMFLi.IsEnableHZoom = false;
            this.zedFreeMFLi.IsEnableVPan = false;
            this.zedFreeMFLi.IsEnableVZoom = false;
            this.zedFreeMFLi.IsEnableWheelZoom = false;
            this.zedFreeMFLi.IsShowContextMenu = false;
            this.zedFreeMFLi.Name = "zedFreeMFLi";
            this.zedFreeMFLi.ScrollGrace = 0D;
            this.zedFreeMFLi.ScrollMaxX = 0D;
            this.zedFreeMFLi.ScrollMaxY = 0D;
            this.zedFreeMFLi.ScrollMaxY2 = 0D;
            this.zedFreeMFLi.ScrollMinX = 0D;
            this.zedFreeMFLi.ScrollMinY = 0D;
            this.zedFreeMFLi.ScrollMinY2 = 0D;
            this.zedFreeMFLi.Click += new System.EventHandler(this.zedFreeMFLi_Click);
            // 
            // threshReporting
            // 
            resources.ApplyResources(this.threshReporting, "threshReporting");
            this.threshReporting.DrawBar = false;
            this.threshReporting.DrawThreshold = false;
            this.threshReporting.DrawValue = false;
            this.threshReporting.Inverted = true;
            this.threshReporting.Maximum = 256;
            this.threshReporting.Name = "threshReporting";
            this.threshReporting.PreviousValue = new int?(49);
            this.threshReporting.ScaleSteps = 4;
            this.threshReporting.UpdatePercentage += new MilaBex.Controls.PercentageChanged(this.threshReporting_UpdatePercentage);
            this.threshReporting.EnabledChanged += new System.EventHandler(this.threshReporting_EnabledChanged);
            // 
            // zedFreeY
            // 
            resources.ApplyResources(this.zedFreeY, "zedFreeY");
            this.zedFreeY.EditButtons = System.Windows.Forms.MouseButtons.None;
            this.zedFreeY.IsEnableHPan = false;
            this.zedFreeY.IsEnableHZoom = false;
            this.zedFreeY.IsEnableVPan = false;
            this.zedFreeY.IsEnableVZoom = false;
            this.zedFreeY.IsEnableWheelZoom = false;
            this.zedFreeY.IsShowContextMenu = false;
            this.zedFreeY.Name = "zedFreeY";
            this.zedFreeY.ScrollGrace = 0D;
            this.zedFreeY.ScrollMaxX = 0D;
            this.zedFreeY.ScrollMaxY = 0D;
            this.zedFreeY.ScrollMaxY2 = 0D;
            this.zedFreeY.ScrollMinX = 0D;
            this.zedFreeY.ScrollMinY = 0D;
            this.zedFreeY.ScrollMinY2 = 0D;
            this.zedFreeY.Click += new System.EventHandler(this.zedFreeY_Click);
            // 
            // threshMFLi
            // 
            resources.ApplyResources(this.threshMFLi, "threshMFLi");
            this.threshMFLi.DrawBar = false;
            this.threshMFLi.DrawThreshold = false;
            this.threshMFLi.DrawValue = false;
            this.threshMFLi.Inverted = true;
            this.threshMFLi.Maximum = 256;
            this.threshMFLi.Name = "threshMFLi";
            this.threshMFLi.PreviousValue = new int?(49);
            this.threshMFLi.ScaleSteps = 4;
            this.threshMFLi.UpdatePercentage += new MilaBex.Controls.PercentageChanged(this.threshMFLi_UpdatePercentage);
            // 
            // tabUnderpole
            // 
            this.tabUnderpole.Controls.Add(this.tableLayoutPanel6);
            resources.ApplyResources(this.tabUnderpole, "tabUnderpole");
            this.tabUnderpole.Name = "tabUnderpole";
            this.tabUnderpole.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabUnderpole.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.graphUnderpole, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.graphStarsReference, 0, 1);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // graphUnderpole
            // 
            resources.ApplyResources(this.graphUnderpole, "graphUnderpole");
            this.graphUnderpole.ForeColor = System.Drawing.SystemColors.ControlText;
            this.graphUnderpole.IsEnableHPan = false;
            this.graphUnderpole.IsEnableHZoom = false;
            this.graphUnderpole.IsEnableVPan = false;
            this.graphUnderpole.IsEnableVZoom = false;
            this.graphUnderpole.IsEnableWheelZoom = false;
            this.graphUnderpole.IsShowContextMenu = false;
            this.graphUnderpole.IsShowCopyMessage = false;
            this.graphUnderpole.Name = "graphUnderpole";
            this.graphUnderpole.ScrollGrace = 0D;
            this.graphUnderpole.ScrollMaxX = 0D;
            this.graphUnderpole.ScrollMaxY = 0D;
            this.graphUnderpole.ScrollMaxY2 = 0D;
            this.graphUnderpole.ScrollMinX = 0D;
            this.graphUnderpole.ScrollMinY = 0D;
            this.graphUnderpole.ScrollMinY2 = 0D;
            // 
            // graphStarsReference
            // 
            resources.ApplyResources(this.graphStarsReference, "graphStarsReference");
            this.graphStarsReference.IsEnableHPan = false;
            this.graphStarsReference.IsEnableHZoom = false;
            this.graphStarsReference.IsEnableVPan = false;
            this.graphStarsReference.IsEnableVZoom = false;
            this.graphStarsReference.IsEnableWheelZoom = false;
            this.graphStarsReference.IsPrintFillPage = false;
            this.graphStarsReference.IsPrintKeepAspectRatio = false;
            this.graphStarsReference.IsPrintScaleAll = false;
            this.graphStarsReference.IsShowContextMenu = false;
            this.graphStarsReference.IsShowCopyMessage = false;
            this.graphStarsReference.Name = "graphStarsReference";
            this.graphStarsReference.ScrollGrace = 0D;
            this.graphStarsReference.ScrollMaxX = 0D;
            this.graphStarsReference.ScrollMaxY = 0D;
            this.graphStarsReference.ScrollMaxY2 = 0D;
            this.graphStarsReference.ScrollMinX = 0D;
            this.graphStarsReference.ScrollMinY = 0D;
            this.graphStarsReference.ScrollMinY2 = 0D;
            // 
            // imageScan
            // 
            this.imageScan.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.imageScan, "imageScan");
            this.imageScan.Name = "imageScan";
            this.imageScan.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.imageScan.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.pbScanImage, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.lblSensorsU, 2, 1);
            this.tableLayoutPanel4.Controls.Add(this.lblSensorsY, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.lblUSensors, 1, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // pbScanImage
            // 
            this.pbScanImage.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanel4.SetColumnSpan(this.pbScanImage, 3);
            resources.ApplyResources(this.pbScanImage, "pbScanImage");
            this.pbScanImage.Name = "pbScanImage";
            this.pbScanImage.TabStop = false;
            // 
            // lblSensorsU
            // 
            resources.ApplyResources(this.lblSensorsU, "lblSensorsU");
            this.lblSensorsU.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblSensorsU.Name = "lblSensorsU";
            // 
            // lblSensorsY
            // 
            resources.ApplyResources(this.lblSensorsY, "lblSensorsY");
            this.lblSensorsY.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblSensorsY.Name = "lblSensorsY";
            // 
            // lblUSensors
            // 
            resources.ApplyResources(this.lblUSensors, "lblUSensors");
            this.lblUSensors.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblUSensors.Name = "lblUSensors";
            // 
            // tpGainTesting
            // 
            this.tpGainTesting.Controls.Add(this.zgPeaks);
            this.tpGainTesting.Controls.Add(this.tbUGain);
            this.tpGainTesting.Controls.Add(this.tbYGain);
            this.tpGainTesting.Controls.Add(this.tbXGain);
            this.tpGainTesting.Controls.Add(this.tbZGain);
            this.tpGainTesting.Controls.Add(this.pbGainImage);
            this.tpGainTesting.Controls.Add(this.btnScanPlate);
            this.tpGainTesting.Controls.Add(this.btnSaveGainCalibration);
            this.tpGainTesting.Controls.Add(this.btnShowMaxGraphs);
            this.tpGainTesting.Controls.Add(this.btnRectify);
            this.tpGainTesting.Controls.Add(this.btnShowAutobiased);
            this.tpGainTesting.Controls.Add(this.btnSaveScan);
            this.tpGainTesting.Controls.Add(this.lblURange);
            this.tpGainTesting.Controls.Add(this.btnUMinus);
            this.tpGainTesting.Controls.Add(this.lblYRange);
            this.tpGainTesting.Controls.Add(this.btnYMinus);
            this.tpGainTesting.Controls.Add(this.lblXRange);
            this.tpGainTesting.Controls.Add(this.btnUPlus);
            this.tpGainTesting.Controls.Add(this.btnXMinus);
            this.tpGainTesting.Controls.Add(this.btnYPlus);
            this.tpGainTesting.Controls.Add(this.lblZRange);
            this.tpGainTesting.Controls.Add(this.btnXPlus);
            this.tpGainTesting.Controls.Add(this.btnZMinus);
            this.tpGainTesting.Controls.Add(this.btnZPlus);
            resources.ApplyResources(this.tpGainTesting, "tpGainTesting");
            this.tpGainTesting.Name = "tpGainTesting";
            this.tpGainTesting.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tpGainTesting.UseVisualStyleBackColor = true;
            // 
            // zgPeaks
            // 
            resources.ApplyResources(this.zgPeaks, "zgPeaks");
            this.zgPeaks.Name = "zgPeaks";
            this.zgPeaks.ScrollGrace = 0D;
            this.zgPeaks.ScrollMaxX = 0D;
            this.zgPeaks.ScrollMaxY = 0D;
            this.zgPeaks.ScrollMaxY2 = 0D;
            this.zgPeaks.ScrollMinX = 0D;
            this.zgPeaks.ScrollMinY = 0D;
            this.zgPeaks.ScrollMinY2 = 0D;
            this.zgPeaks.Click += new System.EventHandler(this.zgPeaks_Click);
            // 
            // tbUGain
            // 
            resources.ApplyResources(this.tbUGain, "tbUGain");
            this.tbUGain.Name = "tbUGain";
            this.tbUGain.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            this.tbUGain.TextChanged += new System.EventHandler(this.tbUGain_TextChanged);
            // 
            // tbYGain
            // 
            resources.ApplyResources(this.tbYGain, "tbYGain");
            this.tbYGain.Name = "tbYGain";
            this.tbYGain.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            this.tbYGain.TextChanged += new System.EventHandler(this.tbYGain_TextChanged);
            // 
            // tbXGain
            // 
            resources.ApplyResources(this.tbXGain, "tbXGain");
            this.tbXGain.Name = "tbXGain";
            this.tbXGain.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            this.tbXGain.TextChanged += new System.EventHandler(this.tbXGain_TextChanged);
            // 
            // tbZGain
            // 
            resources.ApplyResources(this.tbZGain, "tbZGain");
            this.tbZGain.Name = "tbZGain";
            this.tbZGain.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            this.tbZGain.TextChanged += new System.EventHandler(this.tbZGain_TextChanged);
            // 
            // pbGainImage
            // 
            this.pbGainImage.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.pbGainImage, "pbGainImage");
            this.pbGainImage.Name = "pbGainImage";
            this.pbGainImage.TabStop = false;
            // 
            // btnScanPlate
            // 
            this.btnScanPlate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnScanPlate, "btnScanPlate");
            this.btnScanPlate.ForeColor = System.Drawing.Color.White;
            this.btnScanPlate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnScanPlate.Name = "btnScanPlate";
            this.btnScanPlate.UseVisualStyleBackColor = false;
            this.btnScanPlate.Click += new System.EventHandler(this.btnScanPlate_Click);
            // 
            // btnSaveGainCalibration
            // 
            this.btnSaveGainCalibration.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnSaveGainCalibration, "btnSaveGainCalibration");
            this.btnSaveGainCalibration.ForeColor = System.Drawing.Color.White;
            this.btnSaveGainCalibration.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnSaveGainCalibration.Name = "btnSaveGainCalibration";
            this.btnSaveGainCalibration.UseVisualStyleBackColor = false;
            this.btnSaveGainCalibration.Click += new System.EventHandler(this.btnSaveGainCalibration_Click);
            // 
            // btnShowMaxGraphs
            // 
            this.btnShowMaxGraphs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnShowMaxGraphs, "btnShowMaxGraphs");
            this.btnShowMaxGraphs.ForeColor = System.Drawing.Color.White;
            this.btnShowMaxGraphs.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnShowMaxGraphs.Name = "btnShowMaxGraphs";
            this.btnShowMaxGraphs.UseVisualStyleBackColor = false;
            this.btnShowMaxGraphs.Click += new System.EventHandler(this.btnShowMaxGraphs_Click);
            // 
            // btnRectify
            // 
            this.btnRectify.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnRectify, "btnRectify");
            this.btnRectify.ForeColor = System.Drawing.Color.White;
            this.btnRectify.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnRectify.Name = "btnRectify";
            this.btnRectify.UseVisualStyleBackColor = false;
            this.btnRectify.Click += new System.EventHandler(this.btnRectify_Click);
            // 
            // btnShowAutobiased
            // 
            this.btnShowAutobiased.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnShowAutobiased, "btnShowAutobiased");
            this.btnShowAutobiased.ForeColor = System.Drawing.Color.White;
            this.btnShowAutobiased.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnShowAutobiased.Name = "btnShowAutobiased";
            this.btnShowAutobiased.UseVisualStyleBackColor = false;
            this.btnShowAutobiased.Click += new System.EventHandler(this.btnShowAutobiased_Click);
            // 
            // btnSaveScan
            // 
            this.btnSaveScan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnSaveScan, "btnSaveScan");
            this.btnSaveScan.ForeColor = System.Drawing.Color.White;
            this.btnSaveScan.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnSaveScan.Name = "btnSaveScan";
            this.btnSaveScan.UseVisualStyleBackColor = false;
            this.btnSaveScan.Click += new System.EventHandler(this.btnSaveScan_Click);
            // 
            // lblURange
            // 
            resources.ApplyResources(this.lblURange, "lblURange");
            this.lblURange.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblURange.Name = "lblURange";
            // 
            // btnUMinus
            // 
            this.btnUMinus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnUMinus, "btnUMinus");
            this.btnUMinus.ForeColor = System.Drawing.Color.White;
            this.btnUMinus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnUMinus.Name = "btnUMinus";
            this.btnUMinus.UseVisualStyleBackColor = false;
            this.btnUMinus.Click += new System.EventHandler(this.btnUMinus_Click);
            // 
            // lblYRange
            // 
            resources.ApplyResources(this.lblYRange, "lblYRange");
            this.lblYRange.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblYRange.Name = "lblYRange";
            // 
            // btnYMinus
            // 
            this.btnYMinus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnYMinus, "btnYMinus");
            this.btnYMinus.ForeColor = System.Drawing.Color.White;
            this.btnYMinus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnYMinus.Name = "btnYMinus";
            this.btnYMinus.UseVisualStyleBackColor = false;
            this.btnYMinus.Click += new System.EventHandler(this.btnYMinus_Click);
            // 
            // lblXRange
            // 
            resources.ApplyResources(this.lblXRange, "lblXRange");
            this.lblXRange.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblXRange.Name = "lblXRange";
            // 
            // btnUPlus
            // 
            this.btnUPlus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnUPlus, "btnUPlus");
            this.btnUPlus.ForeColor = System.Drawing.Color.White;
            this.btnUPlus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnUPlus.Name = "btnUPlus";
            this.btnUPlus.UseVisualStyleBackColor = false;
            this.btnUPlus.Click += new System.EventHandler(this.btnUPlus_Click);
            // 
            // btnXMinus
            // 
            this.btnXMinus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnXMinus, "btnXMinus");
            this.btnXMinus.ForeColor = System.Drawing.Color.White;
            this.btnXMinus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnXMinus.Name = "btnXMinus";
            this.btnXMinus.UseVisualStyleBackColor = false;
            this.btnXMinus.Click += new System.EventHandler(this.btnXMinus_Click);
            // 
            // btnYPlus
            // 
            this.btnYPlus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnYPlus, "btnYPlus");
            this.btnYPlus.ForeColor = System.Drawing.Color.White;
            this.btnYPlus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnYPlus.Name = "btnYPlus";
            this.btnYPlus.UseVisualStyleBackColor = false;
            this.btnYPlus.Click += new System.EventHandler(this.btnYPlus_Click);
            // 
            // lblZRange
            // 
            resources.ApplyResources(this.lblZRange, "lblZRange");
            this.lblZRange.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lblZRange.Name = "lblZRange";
            // 
            // btnXPlus
            // 
            this.btnXPlus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnXPlus, "btnXPlus");
            this.btnXPlus.ForeColor = System.Drawing.Color.White;
            this.btnXPlus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnXPlus.Name = "btnXPlus";
            this.btnXPlus.UseVisualStyleBackColor = false;
            this.btnXPlus.Click += new System.EventHandler(this.btnXPlus_Click);
            // 
            // btnZMinus
            // 
            this.btnZMinus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnZMinus, "btnZMinus");
            this.btnZMinus.ForeColor = System.Drawing.Color.White;
            this.btnZMinus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnZMinus.Name = "btnZMinus";
            this.btnZMinus.UseVisualStyleBackColor = false;
            this.btnZMinus.Click += new System.EventHandler(this.btnZMinus_Click);
            // 
            // btnZPlus
            // 
            this.btnZPlus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnZPlus, "btnZPlus");
            this.btnZPlus.ForeColor = System.Drawing.Color.White;
            this.btnZPlus.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnZPlus.Name = "btnZPlus";
            this.btnZPlus.UseVisualStyleBackColor = false;
            this.btnZPlus.Click += new System.EventHandler(this.btnZPlus_Click);
            // 
            // tabHidden
            // 
            this.tabHidden.Controls.Add(this.tableLayoutPanel7);
            resources.ApplyResources(this.tabHidden, "tabHidden");
            this.tabHidden.Name = "tabHidden";
            this.tabHidden.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this.dGVUValues, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.btnSaveCalToDB, 0, 4);
            this.tableLayoutPanel7.Controls.Add(this.dGVUValuesReference, 0, 3);
            this.tableLayoutPanel7.Controls.Add(this.LblDGVUReference, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.LblDGVU, 0, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // dGVUValues
            // 
            this.dGVUValues.AllowUserToAddRows = false;
            this.dGVUValues.AllowUserToDeleteRows = false;
            this.dGVUValues.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dGVUValues, "dGVUValues");
            this.dGVUValues.Name = "dGVUValues";
            this.dGVUValues.ReadOnly = true;
            // 
            // btnSaveCalToDB
            // 
            this.btnSaveCalToDB.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnSaveCalToDB, "btnSaveCalToDB");
            this.btnSaveCalToDB.ForeColor = System.Drawing.Color.White;
            this.btnSaveCalToDB.Name = "btnSaveCalToDB";
            this.btnSaveCalToDB.UseVisualStyleBackColor = false;
            this.btnSaveCalToDB.Click += new System.EventHandler(this.btnSaveCalToDB_Click);
            // 
            // dGVUValuesReference
            // 
            this.dGVUValuesReference.AllowUserToAddRows = false;
            this.dGVUValuesReference.AllowUserToDeleteRows = false;
            this.dGVUValuesReference.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dGVUValuesReference, "dGVUValuesReference");
            this.dGVUValuesReference.Name = "dGVUValuesReference";
            this.dGVUValuesReference.ReadOnly = true;
            // 
            // LblDGVUReference
            // 
            resources.ApplyResources(this.LblDGVUReference, "LblDGVUReference");
            this.LblDGVUReference.Name = "LblDGVUReference";
            // 
            // LblDGVU
            // 
            resources.ApplyResources(this.LblDGVU, "LblDGVU");
            this.LblDGVU.Name = "LblDGVU";
            // 
            // PnlCalibrate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PnlCalibrate";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tabGraphs.ResumeLayout(false);
            this.tabYAxis.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tabXAxis.ResumeLayout(false);
            this.tpFreeScan.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tabUnderpole.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.imageScan.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbScanImage)).EndInit();
            this.tpGainTesting.ResumeLayout(false);
            this.tpGainTesting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbGainImage)).EndInit();
            this.tabHidden.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGVUValues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dGVUValuesReference)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

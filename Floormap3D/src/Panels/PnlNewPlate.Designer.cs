namespace Floormap3D.Panels
{
    partial class PnlNewPlate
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlNewPlate));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.scrTNewPlate = new MilaBex.Controls.ScreenTitle(this.components);
            this.TabPlates = new MilaBex.Controls.Universal.LocalisedTabControl();
            this.tabPgPlate = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.nLRPlate = new MilaBex.Controls.NumericLeftRight();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.TxtBxWidth = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nLRRow = new MilaBex.Controls.NumericLeftRight();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.rBScanParallel = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rbScanRaster = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.rBOrientHorizontal = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBOrientVertical = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.TxtBxLength = new System.Windows.Forms.TextBox();
            this.groupBox18 = new System.Windows.Forms.GroupBox();
            this.TxtBxOverlap = new System.Windows.Forms.TextBox();
            this.groupBoxScanWidth = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel12 = new System.Windows.Forms.TableLayoutPanel();
            this.rBScanWidth300 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBScanWidth250 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.pltReferenceRectangle = new Floormap3D.Controls.PlateDisplay();
            this.BtnCreateRectangular = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnClearPlate = new MilaBex.Controls.Universal.LocalisedButton();
            this.btnListPlates = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCalibrateRectangular = new MilaBex.Controls.Universal.LocalisedButton();
            this.tabPgSketched = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.lbClearSketched = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCreateSketched = new MilaBex.Controls.Universal.LocalisedButton();
            this.localisedButton2 = new MilaBex.Controls.Universal.LocalisedButton();
            this.pltReferenceSketched = new Floormap3D.Controls.PlateDisplay();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox19 = new System.Windows.Forms.GroupBox();
            this.TxtBxSpOverlap = new System.Windows.Forms.TextBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.nLRRowSk = new MilaBex.Controls.NumericLeftRight();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel11 = new System.Windows.Forms.TableLayoutPanel();
            this.rBScanRasterSk = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBScanParallelSk = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.gBOrientationSk = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.rBOrientVerticalSk = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBOrientHorizontalSk = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.TxtBxL1Sk = new System.Windows.Forms.TextBox();
            this.groupBox17 = new System.Windows.Forms.GroupBox();
            this.TxtBxL2Sk = new System.Windows.Forms.TextBox();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.TxtBxWidthSk = new System.Windows.Forms.TextBox();
            this.groupBox16 = new System.Windows.Forms.GroupBox();
            this.nLRPlateSk = new MilaBex.Controls.NumericLeftRight();
            this.btnSwapL1L2 = new MilaBex.Controls.Universal.LocalisedButton();
            this.tabPgAnnular = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.btnListPlatesAnn = new MilaBex.Controls.Universal.LocalisedButton();
            this.lbClearAnnular = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCloseAnnular = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCreateAnnular = new MilaBex.Controls.Universal.LocalisedButton();
            this.pltReferenceAnnular = new Floormap3D.Controls.PlateDisplay();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox20 = new System.Windows.Forms.GroupBox();
            this.TxtBxApOverlap = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.nLRAnnularNumber = new MilaBex.Controls.NumericLeftRight();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.TxtBxAWidth = new System.Windows.Forms.TextBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.TxtBxALength = new System.Windows.Forms.TextBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.TxtBxAnnularLength = new System.Windows.Forms.TextBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.TxtBxAnnBaseLength = new System.Windows.Forms.TextBox();
            this.groupBox21 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
            this.rBAnScanwidth300 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.rBAnScanwidth250 = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.BtnCalibrateAnnular = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblCalibrationName = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.TabPlates.SuspendLayout();
            this.tabPgPlate.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox18.SuspendLayout();
            this.groupBoxScanWidth.SuspendLayout();
            this.tableLayoutPanel12.SuspendLayout();
            this.tabPgSketched.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            this.groupBox19.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.tableLayoutPanel11.SuspendLayout();
            this.gBOrientationSk.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.groupBox17.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.groupBox16.SuspendLayout();
            this.tabPgAnnular.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.groupBox20.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox21.SuspendLayout();
            this.tableLayoutPanel13.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.scrTNewPlate, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.TabPlates, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblCalibrationName, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // scrTNewPlate
            // 
            resources.ApplyResources(this.scrTNewPlate, "scrTNewPlate");
            this.scrTNewPlate.BackColor = System.Drawing.Color.Purple;
            this.scrTNewPlate.ForeColor = System.Drawing.Color.White;
            this.scrTNewPlate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.scrTNewPlate.Name = "scrTNewPlate";
            // 
            // TabPlates
            // 
            resources.ApplyResources(this.TabPlates, "TabPlates");
            this.tableLayoutPanel1.SetColumnSpan(this.TabPlates, 2);
            this.TabPlates.Controls.Add(this.tabPgPlate);
            this.TabPlates.Controls.Add(this.tabPgSketched);
            this.TabPlates.Controls.Add(this.tabPgAnnular);
            this.TabPlates.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.TabPlates.Multiline = true;
            this.TabPlates.Name = "TabPlates";
            this.TabPlates.SelectedIndex = 0;
            this.TabPlates.SelectedIndexChanged += new System.EventHandler(this.TabPlates_SelectedIndexChanged);
            // 
            // tabPgPlate
            // 
            this.tabPgPlate.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.tabPgPlate, "tabPgPlate");
            this.tabPgPlate.Name = "tabPgPlate";
            this.tabPgPlate.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabPgPlate.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.BtnClose, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.pltReferenceRectangle, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.BtnCreateRectangular, 5, 2);
            this.tableLayoutPanel3.Controls.Add(this.BtnClearPlate, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.btnListPlates, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.BtnCalibrateRectangular, 3, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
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
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBox3, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.groupBox6, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.groupBox5, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.groupBox2, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.groupBox4, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.groupBox18, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxScanWidth, 0, 7);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel3.SetRowSpan(this.tableLayoutPanel2, 3);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.nLRPlate);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // nLRPlate
            // 
            resources.ApplyResources(this.nLRPlate, "nLRPlate");
            this.nLRPlate.Max = 1000;
            this.nLRPlate.Min = 1;
            this.nLRPlate.Name = "nLRPlate";
            this.nLRPlate.Value = 1;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.TxtBxWidth);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // TxtBxWidth
            // 
            resources.ApplyResources(this.TxtBxWidth, "TxtBxWidth");
            this.TxtBxWidth.Name = "TxtBxWidth";
            this.TxtBxWidth.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxWidth.TextChanged += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nLRRow);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // nLRRow
            // 
            resources.ApplyResources(this.nLRRow, "nLRRow");
            this.nLRRow.Max = 1000;
            this.nLRRow.Min = 1;
            this.nLRRow.Name = "nLRRow";
            this.nLRRow.Value = 1;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.tableLayoutPanel6);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.rBScanParallel, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.rbScanRaster, 1, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // rBScanParallel
            // 
            resources.ApplyResources(this.rBScanParallel, "rBScanParallel");
            this.rBScanParallel.Checked = true;
            this.rBScanParallel.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBScanParallel.Name = "rBScanParallel";
            this.rBScanParallel.TabStop = true;
            this.rBScanParallel.UseVisualStyleBackColor = false;
            this.rBScanParallel.Click += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // rbScanRaster
            // 
            resources.ApplyResources(this.rbScanRaster, "rbScanRaster");
            this.rbScanRaster.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rbScanRaster.Name = "rbScanRaster";
            this.rbScanRaster.UseVisualStyleBackColor = true;
            this.rbScanRaster.Click += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tableLayoutPanel5);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.rBOrientHorizontal, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.rBOrientVertical, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // rBOrientHorizontal
            // 
            resources.ApplyResources(this.rBOrientHorizontal, "rBOrientHorizontal");
            this.rBOrientHorizontal.Checked = true;
            this.rBOrientHorizontal.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBOrientHorizontal.Name = "rBOrientHorizontal";
            this.rBOrientHorizontal.TabStop = true;
            this.rBOrientHorizontal.UseVisualStyleBackColor = false;
            this.rBOrientHorizontal.CheckedChanged += new System.EventHandler(this.rBOrientHorizontal_CheckedChanged);
            this.rBOrientHorizontal.Click += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // rBOrientVertical
            // 
            resources.ApplyResources(this.rBOrientVertical, "rBOrientVertical");
            this.rBOrientVertical.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBOrientVertical.Name = "rBOrientVertical";
            this.rBOrientVertical.UseVisualStyleBackColor = false;
            this.rBOrientVertical.CheckedChanged += new System.EventHandler(this.rBOrientVertical_CheckedChanged);
            this.rBOrientVertical.Click += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.TxtBxLength);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // TxtBxLength
            // 
            resources.ApplyResources(this.TxtBxLength, "TxtBxLength");
            this.TxtBxLength.Name = "TxtBxLength";
            this.TxtBxLength.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxLength.TextChanged += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // groupBox18
            // 
            this.groupBox18.Controls.Add(this.TxtBxOverlap);
            resources.ApplyResources(this.groupBox18, "groupBox18");
            this.groupBox18.Name = "groupBox18";
            this.groupBox18.TabStop = false;
            // 
            // TxtBxOverlap
            // 
            resources.ApplyResources(this.TxtBxOverlap, "TxtBxOverlap");
            this.TxtBxOverlap.Name = "TxtBxOverlap";
            this.TxtBxOverlap.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxOverlap.TextChanged += new System.EventHandler(this.UpdateRectangularPlate);
            // 
            // groupBoxScanWidth
            // 
            this.groupBoxScanWidth.Controls.Add(this.tableLayoutPanel12);
            resources.ApplyResources(this.groupBoxScanWidth, "groupBoxScanWidth");
            this.groupBoxScanWidth.Name = "groupBoxScanWidth";
            this.groupBoxScanWidth.TabStop = false;
            // 
            // tableLayoutPanel12
            // 
            resources.ApplyResources(this.tableLayoutPanel12, "tableLayoutPanel12");
            this.tableLayoutPanel12.Controls.Add(this.rBScanWidth300, 0, 0);
            this.tableLayoutPanel12.Controls.Add(this.rBScanWidth250, 1, 0);
            this.tableLayoutPanel12.Name = "tableLayoutPanel12";
            // 
            // rBScanWidth300
            // 
            resources.ApplyResources(this.rBScanWidth300, "rBScanWidth300");
            this.rBScanWidth300.Checked = true;
            this.rBScanWidth300.Name = "rBScanWidth300";
            this.rBScanWidth300.TabStop = true;
            this.rBScanWidth300.UseVisualStyleBackColor = true;
            this.rBScanWidth300.Click += new System.EventHandler(this.lrbScanwidth_Click);
            // 
            // rBScanWidth250
            // 
            resources.ApplyResources(this.rBScanWidth250, "rBScanWidth250");
            this.rBScanWidth250.Name = "rBScanWidth250";
            this.rBScanWidth250.UseVisualStyleBackColor = true;
            this.rBScanWidth250.Click += new System.EventHandler(this.lrbScanwidth_Click);
            // 
            // pltReferenceRectangle
            // 
            resources.ApplyResources(this.pltReferenceRectangle, "pltReferenceRectangle");
            this.tableLayoutPanel3.SetColumnSpan(this.pltReferenceRectangle, 5);
            this.pltReferenceRectangle.FreescanModePosition = 0F;
            this.pltReferenceRectangle.FreescanThreshold = 0;
            this.pltReferenceRectangle.LockedMove = false;
            this.pltReferenceRectangle.MiniView = false;
            this.pltReferenceRectangle.Name = "pltReferenceRectangle";
            // 
            // BtnCreateRectangular
            // 
            this.BtnCreateRectangular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCreateRectangular, "BtnCreateRectangular");
            this.BtnCreateRectangular.ForeColor = System.Drawing.Color.White;
            this.BtnCreateRectangular.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnCreateRectangular.Name = "BtnCreateRectangular";
            this.BtnCreateRectangular.UseVisualStyleBackColor = false;
            this.BtnCreateRectangular.Click += new System.EventHandler(this.BtnCreateRectangular_Click);
            // 
            // BtnClearPlate
            // 
            this.BtnClearPlate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnClearPlate, "BtnClearPlate");
            this.BtnClearPlate.ForeColor = System.Drawing.Color.White;
            this.BtnClearPlate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnClearPlate.Name = "BtnClearPlate";
            this.BtnClearPlate.UseVisualStyleBackColor = false;
            this.BtnClearPlate.Click += new System.EventHandler(this.BtnClearPlate_Click);
            // 
            // btnListPlates
            // 
            this.btnListPlates.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnListPlates, "btnListPlates");
            this.btnListPlates.ForeColor = System.Drawing.Color.White;
            this.btnListPlates.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnListPlates.Name = "btnListPlates";
            this.btnListPlates.UseVisualStyleBackColor = false;
            this.btnListPlates.Click += new System.EventHandler(this.btnListPlates_Click);
            // 
            // BtnCalibrateRectangular
            // 
            this.BtnCalibrateRectangular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCalibrateRectangular, "BtnCalibrateRectangular");
            this.BtnCalibrateRectangular.ForeColor = System.Drawing.Color.White;
            this.BtnCalibrateRectangular.Name = "BtnCalibrateRectangular";
            this.BtnCalibrateRectangular.UseVisualStyleBackColor = false;
            this.BtnCalibrateRectangular.Click += new System.EventHandler(this.BtnCalibrate_Click);
            // 
            // tabPgSketched
            // 
            this.tabPgSketched.Controls.Add(this.tableLayoutPanel7);
            resources.ApplyResources(this.tabPgSketched, "tabPgSketched");
            this.tabPgSketched.Name = "tabPgSketched";
            this.tabPgSketched.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabPgSketched.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this.lbClearSketched, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.BtnCreateSketched, 2, 2);
            this.tableLayoutPanel7.Controls.Add(this.localisedButton2, 2, 0);
            this.tableLayoutPanel7.Controls.Add(this.pltReferenceSketched, 1, 1);
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel9, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.btnSwapL1L2, 1, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // lbClearSketched
            // 
            this.lbClearSketched.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.lbClearSketched, "lbClearSketched");
            this.lbClearSketched.ForeColor = System.Drawing.Color.White;
            this.lbClearSketched.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lbClearSketched.Name = "lbClearSketched";
            this.lbClearSketched.UseVisualStyleBackColor = false;
            this.lbClearSketched.Click += new System.EventHandler(this.lbClearSketched_Click);
            // 
            // BtnCreateSketched
            // 
            this.BtnCreateSketched.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCreateSketched, "BtnCreateSketched");
            this.BtnCreateSketched.ForeColor = System.Drawing.Color.White;
            this.BtnCreateSketched.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnCreateSketched.Name = "BtnCreateSketched";
            this.BtnCreateSketched.UseVisualStyleBackColor = false;
            this.BtnCreateSketched.Click += new System.EventHandler(this.BtnCreateSketched_Click);
            // 
            // localisedButton2
            // 
            this.localisedButton2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.localisedButton2, "localisedButton2");
            this.localisedButton2.ForeColor = System.Drawing.Color.White;
            this.localisedButton2.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.localisedButton2.Name = "localisedButton2";
            this.localisedButton2.UseVisualStyleBackColor = false;
            this.localisedButton2.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // pltReferenceSketched
            // 
            resources.ApplyResources(this.pltReferenceSketched, "pltReferenceSketched");
            this.tableLayoutPanel7.SetColumnSpan(this.pltReferenceSketched, 2);
            this.pltReferenceSketched.FreescanModePosition = 0F;
            this.pltReferenceSketched.FreescanThreshold = 0;
            this.pltReferenceSketched.LockedMove = false;
            this.pltReferenceSketched.MiniView = false;
            this.pltReferenceSketched.Name = "pltReferenceSketched";
            // 
            // tableLayoutPanel9
            // 
            resources.ApplyResources(this.tableLayoutPanel9, "tableLayoutPanel9");
            this.tableLayoutPanel9.Controls.Add(this.groupBox19, 0, 4);
            this.tableLayoutPanel9.Controls.Add(this.groupBox13, 0, 0);
            this.tableLayoutPanel9.Controls.Add(this.groupBox12, 0, 6);
            this.tableLayoutPanel9.Controls.Add(this.gBOrientationSk, 0, 5);
            this.tableLayoutPanel9.Controls.Add(this.groupBox15, 0, 2);
            this.tableLayoutPanel9.Controls.Add(this.groupBox17, 1, 2);
            this.tableLayoutPanel9.Controls.Add(this.groupBox14, 0, 3);
            this.tableLayoutPanel9.Controls.Add(this.groupBox16, 0, 1);
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel7.SetRowSpan(this.tableLayoutPanel9, 3);
            // 
            // groupBox19
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.groupBox19, 2);
            this.groupBox19.Controls.Add(this.TxtBxSpOverlap);
            resources.ApplyResources(this.groupBox19, "groupBox19");
            this.groupBox19.Name = "groupBox19";
            this.groupBox19.TabStop = false;
            // 
            // TxtBxSpOverlap
            // 
            resources.ApplyResources(this.TxtBxSpOverlap, "TxtBxSpOverlap");
            this.TxtBxSpOverlap.Name = "TxtBxSpOverlap";
            // 
            // groupBox13
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.groupBox13, 2);
            this.groupBox13.Controls.Add(this.nLRRowSk);
            resources.ApplyResources(this.groupBox13, "groupBox13");
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.TabStop = false;
            // 
            // nLRRowSk
            // 
            resources.ApplyResources(this.nLRRowSk, "nLRRowSk");
            this.nLRRowSk.Max = 1000;
            this.nLRRowSk.Min = 1;
            this.nLRRowSk.Name = "nLRRowSk";
            this.nLRRowSk.Value = 1;
            // 
            // groupBox12
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.groupBox12, 2);
            this.groupBox12.Controls.Add(this.tableLayoutPanel11);
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // tableLayoutPanel11
            // 
            resources.ApplyResources(this.tableLayoutPanel11, "tableLayoutPanel11");
            this.tableLayoutPanel11.Controls.Add(this.rBScanRasterSk, 0, 0);
            this.tableLayoutPanel11.Controls.Add(this.rBScanParallelSk, 0, 0);
            this.tableLayoutPanel11.Name = "tableLayoutPanel11";
            // 
            // rBScanRasterSk
            // 
            resources.ApplyResources(this.rBScanRasterSk, "rBScanRasterSk");
            this.rBScanRasterSk.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBScanRasterSk.Name = "rBScanRasterSk";
            this.rBScanRasterSk.UseVisualStyleBackColor = true;
            this.rBScanRasterSk.Click += new System.EventHandler(this.UpdateSketchedPlate);
            // 
            // rBScanParallelSk
            // 
            resources.ApplyResources(this.rBScanParallelSk, "rBScanParallelSk");
            this.rBScanParallelSk.Checked = true;
            this.rBScanParallelSk.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBScanParallelSk.Name = "rBScanParallelSk";
            this.rBScanParallelSk.TabStop = true;
            this.rBScanParallelSk.UseVisualStyleBackColor = false;
            this.rBScanParallelSk.Click += new System.EventHandler(this.UpdateSketchedPlate);
            // 
            // gBOrientationSk
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.gBOrientationSk, 2);
            this.gBOrientationSk.Controls.Add(this.tableLayoutPanel10);
            resources.ApplyResources(this.gBOrientationSk, "gBOrientationSk");
            this.gBOrientationSk.Name = "gBOrientationSk";
            this.gBOrientationSk.TabStop = false;
            // 
            // tableLayoutPanel10
            // 
            resources.ApplyResources(this.tableLayoutPanel10, "tableLayoutPanel10");
            this.tableLayoutPanel10.Controls.Add(this.rBOrientVerticalSk, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.rBOrientHorizontalSk, 0, 0);
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            // 
            // rBOrientVerticalSk
            // 
            resources.ApplyResources(this.rBOrientVerticalSk, "rBOrientVerticalSk");
            this.rBOrientVerticalSk.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBOrientVerticalSk.Name = "rBOrientVerticalSk";
            this.rBOrientVerticalSk.UseVisualStyleBackColor = false;
            this.rBOrientVerticalSk.Click += new System.EventHandler(this.UpdateSketchedPlate);
            // 
            // rBOrientHorizontalSk
            // 
            resources.ApplyResources(this.rBOrientHorizontalSk, "rBOrientHorizontalSk");
            this.rBOrientHorizontalSk.Checked = true;
            this.rBOrientHorizontalSk.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.rBOrientHorizontalSk.Name = "rBOrientHorizontalSk";
            this.rBOrientHorizontalSk.TabStop = true;
            this.rBOrientHorizontalSk.UseVisualStyleBackColor = false;
            this.rBOrientHorizontalSk.Click += new System.EventHandler(this.UpdateSketchedPlate);
            // 
            // groupBox15
            // 
            this.groupBox15.Controls.Add(this.TxtBxL1Sk);
            resources.ApplyResources(this.groupBox15, "groupBox15");
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.TabStop = false;
            // 
            // TxtBxL1Sk
            // 
            resources.ApplyResources(this.TxtBxL1Sk, "TxtBxL1Sk");
            this.TxtBxL1Sk.Name = "TxtBxL1Sk";
            this.TxtBxL1Sk.Click += new System.EventHandler(this.TxtBxClick);
            // 
            // groupBox17
            // 
            this.groupBox17.Controls.Add(this.TxtBxL2Sk);
            resources.ApplyResources(this.groupBox17, "groupBox17");
            this.groupBox17.Name = "groupBox17";
            this.groupBox17.TabStop = false;
            // 
            // TxtBxL2Sk
            // 
            resources.ApplyResources(this.TxtBxL2Sk, "TxtBxL2Sk");
            this.TxtBxL2Sk.Name = "TxtBxL2Sk";
            this.TxtBxL2Sk.Click += new System.EventHandler(this.TxtBxClick);
            // 
            // groupBox14
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.groupBox14, 2);
            this.groupBox14.Controls.Add(this.TxtBxWidthSk);
            resources.ApplyResources(this.groupBox14, "groupBox14");
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.TabStop = false;
            // 
            // TxtBxWidthSk
            // 
            resources.ApplyResources(this.TxtBxWidthSk, "TxtBxWidthSk");
            this.TxtBxWidthSk.Name = "TxtBxWidthSk";
            this.TxtBxWidthSk.Click += new System.EventHandler(this.TxtBxClick);
            // 
            // groupBox16
            // 
            this.tableLayoutPanel9.SetColumnSpan(this.groupBox16, 2);
            this.groupBox16.Controls.Add(this.nLRPlateSk);
            resources.ApplyResources(this.groupBox16, "groupBox16");
            this.groupBox16.Name = "groupBox16";
            this.groupBox16.TabStop = false;
            // 
            // nLRPlateSk
            // 
            resources.ApplyResources(this.nLRPlateSk, "nLRPlateSk");
            this.nLRPlateSk.Max = 1000;
            this.nLRPlateSk.Min = 1;
            this.nLRPlateSk.Name = "nLRPlateSk";
            this.nLRPlateSk.Value = 1;
            // 
            // btnSwapL1L2
            // 
            this.btnSwapL1L2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnSwapL1L2, "btnSwapL1L2");
            this.btnSwapL1L2.ForeColor = System.Drawing.Color.White;
            this.btnSwapL1L2.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnSwapL1L2.Name = "btnSwapL1L2";
            this.btnSwapL1L2.UseVisualStyleBackColor = false;
            this.btnSwapL1L2.Click += new System.EventHandler(this.btnSwapL1L2_Click);
            // 
            // tabPgAnnular
            // 
            this.tabPgAnnular.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.tabPgAnnular, "tabPgAnnular");
            this.tabPgAnnular.Name = "tabPgAnnular";
            this.tabPgAnnular.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.tabPgAnnular.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.btnListPlatesAnn, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.lbClearAnnular, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.BtnCloseAnnular, 5, 0);
            this.tableLayoutPanel4.Controls.Add(this.BtnCreateAnnular, 5, 2);
            this.tableLayoutPanel4.Controls.Add(this.pltReferenceAnnular, 1, 1);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel8, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.BtnCalibrateAnnular, 3, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // btnListPlatesAnn
            // 
            this.btnListPlatesAnn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnListPlatesAnn, "btnListPlatesAnn");
            this.btnListPlatesAnn.ForeColor = System.Drawing.Color.White;
            this.btnListPlatesAnn.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.btnListPlatesAnn.Name = "btnListPlatesAnn";
            this.btnListPlatesAnn.UseVisualStyleBackColor = false;
            this.btnListPlatesAnn.Click += new System.EventHandler(this.btnListPlates_Click);
            // 
            // lbClearAnnular
            // 
            this.lbClearAnnular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.lbClearAnnular, "lbClearAnnular");
            this.lbClearAnnular.ForeColor = System.Drawing.Color.White;
            this.lbClearAnnular.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.lbClearAnnular.Name = "lbClearAnnular";
            this.lbClearAnnular.UseVisualStyleBackColor = false;
            this.lbClearAnnular.Click += new System.EventHandler(this.lbClearAnnular_Click);
            // 
            // BtnCloseAnnular
            // 
            this.BtnCloseAnnular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCloseAnnular, "BtnCloseAnnular");
            this.BtnCloseAnnular.ForeColor = System.Drawing.Color.White;
            this.BtnCloseAnnular.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnCloseAnnular.Name = "BtnCloseAnnular";
            this.BtnCloseAnnular.UseVisualStyleBackColor = false;
            this.BtnCloseAnnular.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnCreateAnnular
            // 
            this.BtnCreateAnnular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCreateAnnular, "BtnCreateAnnular");
            this.BtnCreateAnnular.ForeColor = System.Drawing.Color.White;
            this.BtnCreateAnnular.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnCreateAnnular.Name = "BtnCreateAnnular";
            this.BtnCreateAnnular.UseVisualStyleBackColor = false;
            this.BtnCreateAnnular.Click += new System.EventHandler(this.BtnCreateAnnular_Click);
            // 
            // pltReferenceAnnular
            // 
            resources.ApplyResources(this.pltReferenceAnnular, "pltReferenceAnnular");
            this.tableLayoutPanel4.SetColumnSpan(this.pltReferenceAnnular, 5);
            this.pltReferenceAnnular.FreescanModePosition = 0F;
            this.pltReferenceAnnular.FreescanThreshold = 0;
            this.pltReferenceAnnular.LockedMove = false;
            this.pltReferenceAnnular.MiniView = false;
            this.pltReferenceAnnular.Name = "pltReferenceAnnular";
            // 
            // tableLayoutPanel8
            // 
            resources.ApplyResources(this.tableLayoutPanel8, "tableLayoutPanel8");
            this.tableLayoutPanel8.Controls.Add(this.groupBox20, 0, 2);
            this.tableLayoutPanel8.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel8.Controls.Add(this.groupBox11, 0, 1);
            this.tableLayoutPanel8.Controls.Add(this.groupBox10, 0, 6);
            this.tableLayoutPanel8.Controls.Add(this.groupBox9, 0, 5);
            this.tableLayoutPanel8.Controls.Add(this.groupBox8, 0, 4);
            this.tableLayoutPanel8.Controls.Add(this.groupBox7, 0, 3);
            this.tableLayoutPanel8.Controls.Add(this.groupBox21, 0, 7);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            this.tableLayoutPanel4.SetRowSpan(this.tableLayoutPanel8, 3);
            // 
            // groupBox20
            // 
            this.groupBox20.Controls.Add(this.TxtBxApOverlap);
            resources.ApplyResources(this.groupBox20, "groupBox20");
            this.groupBox20.Name = "groupBox20";
            this.groupBox20.TabStop = false;
            // 
            // TxtBxApOverlap
            // 
            resources.ApplyResources(this.TxtBxApOverlap, "TxtBxApOverlap");
            this.TxtBxApOverlap.Name = "TxtBxApOverlap";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.label1.Name = "label1";
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.nLRAnnularNumber);
            resources.ApplyResources(this.groupBox11, "groupBox11");
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.TabStop = false;
            // 
            // nLRAnnularNumber
            // 
            resources.ApplyResources(this.nLRAnnularNumber, "nLRAnnularNumber");
            this.nLRAnnularNumber.Max = 1000;
            this.nLRAnnularNumber.Min = 1;
            this.nLRAnnularNumber.Name = "nLRAnnularNumber";
            this.nLRAnnularNumber.Value = 1;
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.TxtBxAWidth);
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // TxtBxAWidth
            // 
            resources.ApplyResources(this.TxtBxAWidth, "TxtBxAWidth");
            this.TxtBxAWidth.Name = "TxtBxAWidth";
            this.TxtBxAWidth.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxAWidth.TextChanged += new System.EventHandler(this.UpdateAnnularPlate);
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.TxtBxALength);
            resources.ApplyResources(this.groupBox9, "groupBox9");
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.TabStop = false;
            // 
            // TxtBxALength
            // 
            resources.ApplyResources(this.TxtBxALength, "TxtBxALength");
            this.TxtBxALength.Name = "TxtBxALength";
            this.TxtBxALength.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxALength.TextChanged += new System.EventHandler(this.UpdateAnnularPlate);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.TxtBxAnnularLength);
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // TxtBxAnnularLength
            // 
            resources.ApplyResources(this.TxtBxAnnularLength, "TxtBxAnnularLength");
            this.TxtBxAnnularLength.Name = "TxtBxAnnularLength";
            this.TxtBxAnnularLength.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxAnnularLength.TextChanged += new System.EventHandler(this.UpdateAnnularPlate);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.TxtBxAnnBaseLength);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // TxtBxAnnBaseLength
            // 
            resources.ApplyResources(this.TxtBxAnnBaseLength, "TxtBxAnnBaseLength");
            this.TxtBxAnnBaseLength.Name = "TxtBxAnnBaseLength";
            this.TxtBxAnnBaseLength.Click += new System.EventHandler(this.TxtBxClick);
            this.TxtBxAnnBaseLength.TextChanged += new System.EventHandler(this.UpdateAnnularPlate);
            // 
            // groupBox21
            // 
            this.groupBox21.Controls.Add(this.tableLayoutPanel13);
            resources.ApplyResources(this.groupBox21, "groupBox21");
            this.groupBox21.Name = "groupBox21";
            this.groupBox21.TabStop = false;
            // 
            // tableLayoutPanel13
            // 
            resources.ApplyResources(this.tableLayoutPanel13, "tableLayoutPanel13");
            this.tableLayoutPanel13.Controls.Add(this.rBAnScanwidth300, 0, 0);
            this.tableLayoutPanel13.Controls.Add(this.rBAnScanwidth250, 1, 0);
            this.tableLayoutPanel13.Name = "tableLayoutPanel13";
            // 
            // rBAnScanwidth300
            // 
            resources.ApplyResources(this.rBAnScanwidth300, "rBAnScanwidth300");
            this.rBAnScanwidth300.Name = "rBAnScanwidth300";
            this.rBAnScanwidth300.TabStop = true;
            this.rBAnScanwidth300.UseVisualStyleBackColor = true;
            this.rBAnScanwidth300.Click += new System.EventHandler(this.lrbScanwidth_Click);
            // 
            // rBAnScanwidth250
            // 
            resources.ApplyResources(this.rBAnScanwidth250, "rBAnScanwidth250");
            this.rBAnScanwidth250.Name = "rBAnScanwidth250";
            this.rBAnScanwidth250.TabStop = true;
            this.rBAnScanwidth250.UseVisualStyleBackColor = true;
            this.rBAnScanwidth250.Click += new System.EventHandler(this.lrbScanwidth_Click);
            // 
            // BtnCalibrateAnnular
            // 
            this.BtnCalibrateAnnular.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnCalibrateAnnular, "BtnCalibrateAnnular");
            this.BtnCalibrateAnnular.ForeColor = System.Drawing.Color.White;
            this.BtnCalibrateAnnular.Name = "BtnCalibrateAnnular";
            this.BtnCalibrateAnnular.UseVisualStyleBackColor = false;
            this.BtnCalibrateAnnular.Click += new System.EventHandler(this.BtnCalibrate_Click);
            // 
            // lblCalibrationName
            // 
            resources.ApplyResources(this.lblCalibrationName, "lblCalibrationName");
            this.lblCalibrationName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            this.lblCalibrationName.ForeColor = System.Drawing.Color.White;
            this.lblCalibrationName.Name = "lblCalibrationName";
            // 
            // PnlNewPlate
            // 
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "PnlNewPlate";
            resources.ApplyResources(this, "$this");
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.TabPlates.ResumeLayout(false);
            this.tabPgPlate.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox18.ResumeLayout(false);
            this.groupBox18.PerformLayout();
            this.groupBoxScanWidth.ResumeLayout(false);
            this.tableLayoutPanel12.ResumeLayout(false);
            this.tableLayoutPanel12.PerformLayout();
            this.tabPgSketched.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel9.ResumeLayout(false);
            this.groupBox19.ResumeLayout(false);
            this.groupBox19.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.tableLayoutPanel11.ResumeLayout(false);
            this.tableLayoutPanel11.PerformLayout();
            this.gBOrientationSk.ResumeLayout(false);
            this.tableLayoutPanel10.ResumeLayout(false);
            this.tableLayoutPanel10.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox15.PerformLayout();
            this.groupBox17.ResumeLayout(false);
            this.groupBox17.PerformLayout();
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.groupBox16.ResumeLayout(false);
            this.tabPgAnnular.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.tableLayoutPanel8.PerformLayout();
            this.groupBox20.ResumeLayout(false);
            this.groupBox20.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox21.ResumeLayout(false);
            this.tableLayoutPanel13.ResumeLayout(false);
            this.tableLayoutPanel13.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.ScreenTitle scrTNewPlate;
        private MilaBex.Controls.Universal.LocalisedTabControl TabPlates;
        private System.Windows.Forms.TabPage tabPgPlate;
        private System.Windows.Forms.TabPage tabPgAnnular;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox5;
        public Floormap3D.Controls.PlateDisplay pltReferenceRectangle;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TextBox TxtBxLength;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox TxtBxWidth;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        public Floormap3D.Controls.PlateDisplay pltReferenceAnnular;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBOrientHorizontal;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBOrientVertical;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBScanParallel;
        private MilaBex.Controls.Universal.LocalisedRadioButton rbScanRaster;
        private MilaBex.Controls.Universal.LocalisedButton BtnCreateRectangular;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MilaBex.Controls.Universal.LocalisedButton BtnCloseAnnular;
        private MilaBex.Controls.Universal.LocalisedButton BtnCreateAnnular;
        private System.Windows.Forms.TabPage tabPgSketched;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private MilaBex.Controls.Universal.LocalisedButton BtnCreateSketched;
        private MilaBex.Controls.Universal.LocalisedButton localisedButton2;
        public Floormap3D.Controls.PlateDisplay pltReferenceSketched;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.TextBox TxtBxAnnBaseLength;
        private System.Windows.Forms.TextBox TxtBxAnnularLength;
        private System.Windows.Forms.TextBox TxtBxALength;
        private System.Windows.Forms.TextBox TxtBxAWidth;
        private System.Windows.Forms.GroupBox groupBox11;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel9;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel11;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBScanRasterSk;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBScanParallelSk;
        private System.Windows.Forms.GroupBox gBOrientationSk;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel10;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBOrientVerticalSk;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBOrientHorizontalSk;
        private System.Windows.Forms.GroupBox groupBox13;
        private System.Windows.Forms.GroupBox groupBox15;
        private System.Windows.Forms.TextBox TxtBxL1Sk;
        private System.Windows.Forms.GroupBox groupBox17;
        private System.Windows.Forms.TextBox TxtBxL2Sk;
        private System.Windows.Forms.GroupBox groupBox14;
        private System.Windows.Forms.TextBox TxtBxWidthSk;
        private System.Windows.Forms.GroupBox groupBox16;
        private MilaBex.Controls.Universal.LocalisedButton btnSwapL1L2;
        private MilaBex.Controls.Universal.LocalisedButton BtnClearPlate;
        private MilaBex.Controls.Universal.LocalisedButton lbClearSketched;
        private MilaBex.Controls.Universal.LocalisedButton lbClearAnnular;
        private MilaBex.Controls.Universal.LocalisedButton btnListPlates;
        public MilaBex.Controls.NumericLeftRight nLRRow;
        public MilaBex.Controls.NumericLeftRight nLRPlate;
        public MilaBex.Controls.NumericLeftRight nLRAnnularNumber;
        public MilaBex.Controls.NumericLeftRight nLRRowSk;
        public MilaBex.Controls.NumericLeftRight nLRPlateSk;
        private System.Windows.Forms.GroupBox groupBox18;
        private System.Windows.Forms.TextBox TxtBxOverlap;
        private System.Windows.Forms.GroupBox groupBox19;
        private System.Windows.Forms.TextBox TxtBxSpOverlap;
        private System.Windows.Forms.GroupBox groupBox20;
        private System.Windows.Forms.TextBox TxtBxApOverlap;
        private MilaBex.Controls.Universal.LocalisedButton btnListPlatesAnn;
        private MilaBex.Controls.Universal.LocalisedButton BtnCalibrateRectangular;
        private System.Windows.Forms.Label lblCalibrationName;
        private System.Windows.Forms.GroupBox groupBoxScanWidth;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel12;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBScanWidth300;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBScanWidth250;
        private System.Windows.Forms.GroupBox groupBox21;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel13;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBAnScanwidth300;
        private MilaBex.Controls.Universal.LocalisedRadioButton rBAnScanwidth250;
        private MilaBex.Controls.Universal.LocalisedButton BtnCalibrateAnnular;
    }
}

namespace Floormap3D.Panels
{
    partial class PnlInspection
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox grpBoxCalibration;
        private System.Windows.Forms.GroupBox grpBoxInspectionInfo;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private MilaBex.Controls.Universal.LocalisedButton BtnContinue;
        private System.Windows.Forms.Label LblServiceCompany;
        private System.Windows.Forms.Label LblCustomer;
        private System.Windows.Forms.Label LblLocation;
        private System.Windows.Forms.Label LblTankID;
        private System.Windows.Forms.Label LblInspectionDate;
        private System.Windows.Forms.Label LblEquipSerial;
        private System.Windows.Forms.Label LblOperator;
        private System.Windows.Forms.Label LblMeasurments;
        private System.Windows.Forms.Label LblDiameter;
        private System.Windows.Forms.Label LblNoOfAnnulars;
        private System.Windows.Forms.Label LblAnnularWidth;
        public System.Windows.Forms.TextBox TxtBxCustomer;
        private System.Windows.Forms.TextBox TxtBxLocation;
        public System.Windows.Forms.TextBox TxtBxTankID;
        public System.Windows.Forms.TextBox TxtBxEquipSerial;
        private System.Windows.Forms.TextBox TxtBxOperator;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private MilaBex.Controls.Universal.LocalisedRadioButton RBtnMetric;
        private MilaBex.Controls.Universal.LocalisedRadioButton RBtnImperial;
        private System.Windows.Forms.TextBox tbCalFile;
        private System.Windows.Forms.TextBox TxtBxServiceCompany;
        private System.Windows.Forms.ErrorProvider errProvForm;
        private System.Windows.Forms.TextBox TxtBxDiameter;
        private System.Windows.Forms.TextBox TxtBxNumberOfAnnulars;
        private System.Windows.Forms.TextBox TxtBxAnnularWidth;
        private MilaBex.Controls.UnitLabel unitLblDiameter;
        private MilaBex.Controls.UnitLabel unitLblAnnularWidth;
        private MilaBex.Controls.Universal.LocalisedButton BtnLoadInspection;
        private MilaBex.Controls.Compass compass1;
        private MilaBex.Controls.Universal.LocalisedLabel localisedLabel1;
        private System.Windows.Forms.TextBox tbInspectionDate;
        public MilaBex.Controls.Universal.LocalisedButton btnGetDate;
        private System.Windows.Forms.Label lblOverlap;
        private MilaBex.Controls.UnitLabel unitLblOverlap;
        private System.Windows.Forms.TextBox TxtBxOverlap;

        public delegate void HideControl();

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlInspection));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpBoxCalibration = new System.Windows.Forms.GroupBox();
            this.tbCalFile = new System.Windows.Forms.TextBox();
            this.grpBoxInspectionInfo = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.TxtBxNumberOfAnnulars = new System.Windows.Forms.TextBox();
            this.btnGetDate = new MilaBex.Controls.Universal.LocalisedButton();
            this.lblOverlap = new System.Windows.Forms.Label();
            this.TxtBxAnnularWidth = new System.Windows.Forms.TextBox();
            this.LblServiceCompany = new System.Windows.Forms.Label();
            this.TxtBxOverlap = new System.Windows.Forms.TextBox();
            this.unitLblDiameter = new MilaBex.Controls.UnitLabel(this.components);
            this.unitLblOverlap = new MilaBex.Controls.UnitLabel(this.components);
            this.LblCustomer = new System.Windows.Forms.Label();
            this.unitLblAnnularWidth = new MilaBex.Controls.UnitLabel(this.components);
            this.LblLocation = new System.Windows.Forms.Label();
            this.LblTankID = new System.Windows.Forms.Label();
            this.LblInspectionDate = new System.Windows.Forms.Label();
            this.LblEquipSerial = new System.Windows.Forms.Label();
            this.LblOperator = new System.Windows.Forms.Label();
            this.LblMeasurments = new System.Windows.Forms.Label();
            this.LblDiameter = new System.Windows.Forms.Label();
            this.LblNoOfAnnulars = new System.Windows.Forms.Label();
            this.TxtBxCustomer = new System.Windows.Forms.TextBox();
            this.TxtBxLocation = new System.Windows.Forms.TextBox();
            this.TxtBxTankID = new System.Windows.Forms.TextBox();
            this.TxtBxEquipSerial = new System.Windows.Forms.TextBox();
            this.TxtBxOperator = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.RBtnMetric = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.RBtnImperial = new MilaBex.Controls.Universal.LocalisedRadioButton();
            this.TxtBxServiceCompany = new System.Windows.Forms.TextBox();
            this.LblAnnularWidth = new System.Windows.Forms.Label();
            this.tbInspectionDate = new System.Windows.Forms.TextBox();
            this.TxtBxDiameter = new System.Windows.Forms.TextBox();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnContinue = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnLoadInspection = new MilaBex.Controls.Universal.LocalisedButton();
            this.compass1 = new MilaBex.Controls.Compass();
            this.localisedLabel1 = new MilaBex.Controls.Universal.LocalisedLabel();
            this.errProvForm = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.grpBoxCalibration.SuspendLayout();
            this.grpBoxInspectionInfo.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errProvForm)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.grpBoxCalibration, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.grpBoxInspectionInfo, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
            this.errProvForm.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error"));
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // grpBoxCalibration
            // 
            this.grpBoxCalibration.Controls.Add(this.tbCalFile);
            resources.ApplyResources(this.grpBoxCalibration, "grpBoxCalibration");
            this.errProvForm.SetError(this.grpBoxCalibration, resources.GetString("grpBoxCalibration.Error"));
            this.grpBoxCalibration.Name = "grpBoxCalibration";
            this.grpBoxCalibration.TabStop = false;
            // 
            // tbCalFile
            // 
            resources.ApplyResources(this.tbCalFile, "tbCalFile");
            this.errProvForm.SetError(this.tbCalFile, resources.GetString("tbCalFile.Error"));
            this.tbCalFile.Name = "tbCalFile";
            // 
            // grpBoxInspectionInfo
            // 
            this.grpBoxInspectionInfo.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.grpBoxInspectionInfo, "grpBoxInspectionInfo");
            this.errProvForm.SetError(this.grpBoxInspectionInfo, resources.GetString("grpBoxInspectionInfo.Error"));
            this.grpBoxInspectionInfo.Name = "grpBoxInspectionInfo";
            this.grpBoxInspectionInfo.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.TxtBxNumberOfAnnulars, 1, 9);
            this.tableLayoutPanel3.Controls.Add(this.btnGetDate, 2, 4);
            this.tableLayoutPanel3.Controls.Add(this.lblOverlap, 0, 11);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxAnnularWidth, 1, 10);
            this.tableLayoutPanel3.Controls.Add(this.LblServiceCompany, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxOverlap, 1, 11);
            this.tableLayoutPanel3.Controls.Add(this.unitLblDiameter, 2, 8);
            this.tableLayoutPanel3.Controls.Add(this.unitLblOverlap, 2, 11);
            this.tableLayoutPanel3.Controls.Add(this.LblCustomer, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.unitLblAnnularWidth, 2, 10);
            this.tableLayoutPanel3.Controls.Add(this.LblLocation, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.LblTankID, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.LblInspectionDate, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.LblEquipSerial, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this.LblOperator, 0, 6);
            this.tableLayoutPanel3.Controls.Add(this.LblMeasurments, 0, 7);
            this.tableLayoutPanel3.Controls.Add(this.LblDiameter, 0, 8);
            this.tableLayoutPanel3.Controls.Add(this.LblNoOfAnnulars, 0, 9);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxCustomer, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxLocation, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxTankID, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxEquipSerial, 1, 5);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxOperator, 1, 6);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 1, 7);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxServiceCompany, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.LblAnnularWidth, 0, 10);
            this.tableLayoutPanel3.Controls.Add(this.tbInspectionDate, 1, 4);
            this.tableLayoutPanel3.Controls.Add(this.TxtBxDiameter, 1, 8);
            this.errProvForm.SetError(this.tableLayoutPanel3, resources.GetString("tableLayoutPanel3.Error"));
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // TxtBxNumberOfAnnulars
            // 
            resources.ApplyResources(this.TxtBxNumberOfAnnulars, "TxtBxNumberOfAnnulars");
            this.errProvForm.SetError(this.TxtBxNumberOfAnnulars, resources.GetString("TxtBxNumberOfAnnulars.Error"));
            this.TxtBxNumberOfAnnulars.Name = "TxtBxNumberOfAnnulars";
            this.TxtBxNumberOfAnnulars.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            // 
            // btnGetDate
            // 
            this.btnGetDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.btnGetDate, "btnGetDate");
            this.errProvForm.SetError(this.btnGetDate, resources.GetString("btnGetDate.Error"));
            this.btnGetDate.ForeColor = System.Drawing.Color.White;
            this.btnGetDate.ImageKey = resources.GetString("btnGetDate.ImageKey");
            this.btnGetDate.Name = "btnGetDate";
            this.btnGetDate.UseVisualStyleBackColor = false;
            this.btnGetDate.Click += new System.EventHandler(this.btnGetDate_Click);
            // 
            // lblOverlap
            // 
            resources.ApplyResources(this.lblOverlap, "lblOverlap");
            this.errProvForm.SetError(this.lblOverlap, resources.GetString("lblOverlap.Error"));
            this.lblOverlap.ImageKey = resources.GetString("lblOverlap.ImageKey");
            this.lblOverlap.Name = "lblOverlap";
            // 
            // TxtBxAnnularWidth
            // 
            resources.ApplyResources(this.TxtBxAnnularWidth, "TxtBxAnnularWidth");
            this.errProvForm.SetError(this.TxtBxAnnularWidth, resources.GetString("TxtBxAnnularWidth.Error"));
            this.TxtBxAnnularWidth.Name = "TxtBxAnnularWidth";
            this.TxtBxAnnularWidth.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            // 
            // LblServiceCompany
            // 
            resources.ApplyResources(this.LblServiceCompany, "LblServiceCompany");
            this.errProvForm.SetError(this.LblServiceCompany, resources.GetString("LblServiceCompany.Error"));
            this.LblServiceCompany.ImageKey = resources.GetString("LblServiceCompany.ImageKey");
            this.LblServiceCompany.Name = "LblServiceCompany";
            // 
            // TxtBxOverlap
            // 
            resources.ApplyResources(this.TxtBxOverlap, "TxtBxOverlap");
            this.errProvForm.SetError(this.TxtBxOverlap, resources.GetString("TxtBxOverlap.Error"));
            this.TxtBxOverlap.Name = "TxtBxOverlap";
            this.TxtBxOverlap.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            // 
            // unitLblDiameter
            // 
            resources.ApplyResources(this.unitLblDiameter, "unitLblDiameter");
            this.errProvForm.SetError(this.unitLblDiameter, resources.GetString("unitLblDiameter.Error"));
            this.unitLblDiameter.ImageKey = resources.GetString("unitLblDiameter.ImageKey");
            this.unitLblDiameter.Name = "unitLblDiameter";
            // 
            // unitLblOverlap
            // 
            resources.ApplyResources(this.unitLblOverlap, "unitLblOverlap");
            this.errProvForm.SetError(this.unitLblOverlap, resources.GetString("unitLblOverlap.Error"));
            this.unitLblOverlap.ImageKey = resources.GetString("unitLblOverlap.ImageKey");
            this.unitLblOverlap.Name = "unitLblOverlap";
            // 
            // LblCustomer
            // 
            resources.ApplyResources(this.LblCustomer, "LblCustomer");
            this.errProvForm.SetError(this.LblCustomer, resources.GetString("LblCustomer.Error"));
            this.LblCustomer.ImageKey = resources.GetString("LblCustomer.ImageKey");
            this.LblCustomer.Name = "LblCustomer";
            // 
            // unitLblAnnularWidth
            // 
            resources.ApplyResources(this.unitLblAnnularWidth, "unitLblAnnularWidth");
            this.errProvForm.SetError(this.unitLblAnnularWidth, resources.GetString("unitLblAnnularWidth.Error"));
            this.unitLblAnnularWidth.ImageKey = resources.GetString("unitLblAnnularWidth.ImageKey");
            this.unitLblAnnularWidth.Name = "unitLblAnnularWidth";
            // 
            // LblLocation
            // 
            resources.ApplyResources(this.LblLocation, "LblLocation");
            this.errProvForm.SetError(this.LblLocation, resources.GetString("LblLocation.Error"));
            this.LblLocation.ImageKey = resources.GetString("LblLocation.ImageKey");
            this.LblLocation.Name = "LblLocation";
            // 
            // LblTankID
            // 
            resources.ApplyResources(this.LblTankID, "LblTankID");
            this.errProvForm.SetError(this.LblTankID, resources.GetString("LblTankID.Error"));
            this.LblTankID.ImageKey = resources.GetString("LblTankID.ImageKey");
            this.LblTankID.Name = "LblTankID";
            // 
            // LblInspectionDate
            // 
            resources.ApplyResources(this.LblInspectionDate, "LblInspectionDate");
            this.errProvForm.SetError(this.LblInspectionDate, resources.GetString("LblInspectionDate.Error"));
            this.LblInspectionDate.ImageKey = resources.GetString("LblInspectionDate.ImageKey");
            this.LblInspectionDate.Name = "LblInspectionDate";
            // 
            // LblEquipSerial
            // 
            resources.ApplyResources(this.LblEquipSerial, "LblEquipSerial");
            this.errProvForm.SetError(this.LblEquipSerial, resources.GetString("LblEquipSerial.Error"));
            this.LblEquipSerial.ImageKey = resources.GetString("LblEquipSerial.ImageKey");
            this.LblEquipSerial.Name = "LblEquipSerial";
            // 
            // LblOperator
            // 
            resources.ApplyResources(this.LblOperator, "LblOperator");
            this.errProvForm.SetError(this.LblOperator, resources.GetString("LblOperator.Error"));
            this.LblOperator.ImageKey = resources.GetString("LblOperator.ImageKey");
            this.LblOperator.Name = "LblOperator";
            // 
            // LblMeasurments
            // 
            resources.ApplyResources(this.LblMeasurments, "LblMeasurments");
            this.errProvForm.SetError(this.LblMeasurments, resources.GetString("LblMeasurments.Error"));
            this.LblMeasurments.ImageKey = resources.GetString("LblMeasurments.ImageKey");
            this.LblMeasurments.Name = "LblMeasurments";
            // 
            // LblDiameter
            // 
            resources.ApplyResources(this.LblDiameter, "LblDiameter");
            this.errProvForm.SetError(this.LblDiameter, resources.GetString("LblDiameter.Error"));
            this.LblDiameter.ImageKey = resources.GetString("LblDiameter.ImageKey");
            this.LblDiameter.Name = "LblDiameter";
            // 
            // LblNoOfAnnulars
            // 
            resources.ApplyResources(this.LblNoOfAnnulars, "LblNoOfAnnulars");
            this.errProvForm.SetError(this.LblNoOfAnnulars, resources.GetString("LblNoOfAnnulars.Error"));
            this.LblNoOfAnnulars.ImageKey = resources.GetString("LblNoOfAnnulars.ImageKey");
            this.LblNoOfAnnulars.Name = "LblNoOfAnnulars";
            // 
            // TxtBxCustomer
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxCustomer, 2);
            resources.ApplyResources(this.TxtBxCustomer, "TxtBxCustomer");
            this.errProvForm.SetError(this.TxtBxCustomer, resources.GetString("TxtBxCustomer.Error"));
            this.errProvForm.SetIconAlignment(this.TxtBxCustomer, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TxtBxCustomer.IconAlignment"))));
            this.errProvForm.SetIconPadding(this.TxtBxCustomer, ((int)(resources.GetObject("TxtBxCustomer.IconPadding"))));
            this.TxtBxCustomer.Name = "TxtBxCustomer";
            this.TxtBxCustomer.Click += new System.EventHandler(this.TxtBxShowKeyboard);
            this.TxtBxCustomer.TextChanged += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxCustomer.Resize += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxCustomer.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateInput);
            // 
            // TxtBxLocation
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxLocation, 2);
            resources.ApplyResources(this.TxtBxLocation, "TxtBxLocation");
            this.errProvForm.SetError(this.TxtBxLocation, resources.GetString("TxtBxLocation.Error"));
            this.errProvForm.SetIconAlignment(this.TxtBxLocation, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TxtBxLocation.IconAlignment"))));
            this.errProvForm.SetIconPadding(this.TxtBxLocation, ((int)(resources.GetObject("TxtBxLocation.IconPadding"))));
            this.TxtBxLocation.Name = "TxtBxLocation";
            this.TxtBxLocation.Click += new System.EventHandler(this.TxtBxShowKeyboard);
            this.TxtBxLocation.TextChanged += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxLocation.Resize += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxLocation.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateInput);
            // 
            // TxtBxTankID
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxTankID, 2);
            resources.ApplyResources(this.TxtBxTankID, "TxtBxTankID");
            this.errProvForm.SetError(this.TxtBxTankID, resources.GetString("TxtBxTankID.Error"));
            this.errProvForm.SetIconAlignment(this.TxtBxTankID, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TxtBxTankID.IconAlignment"))));
            this.errProvForm.SetIconPadding(this.TxtBxTankID, ((int)(resources.GetObject("TxtBxTankID.IconPadding"))));
            this.TxtBxTankID.Name = "TxtBxTankID";
            this.TxtBxTankID.Click += new System.EventHandler(this.TxtBxShowKeyboard);
            this.TxtBxTankID.TextChanged += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxTankID.Resize += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxTankID.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateInput);
            // 
            // TxtBxEquipSerial
            // 
            resources.ApplyResources(this.TxtBxEquipSerial, "TxtBxEquipSerial");
            this.errProvForm.SetError(this.TxtBxEquipSerial, resources.GetString("TxtBxEquipSerial.Error"));
            this.TxtBxEquipSerial.Name = "TxtBxEquipSerial";
            // 
            // TxtBxOperator
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxOperator, 2);
            resources.ApplyResources(this.TxtBxOperator, "TxtBxOperator");
            this.errProvForm.SetError(this.TxtBxOperator, resources.GetString("TxtBxOperator.Error"));
            this.errProvForm.SetIconAlignment(this.TxtBxOperator, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TxtBxOperator.IconAlignment"))));
            this.errProvForm.SetIconPadding(this.TxtBxOperator, ((int)(resources.GetObject("TxtBxOperator.IconPadding"))));
            this.TxtBxOperator.Name = "TxtBxOperator";
            this.TxtBxOperator.Click += new System.EventHandler(this.TxtBxShowKeyboard);
            this.TxtBxOperator.TextChanged += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxOperator.Resize += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxOperator.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateInput);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel3.SetColumnSpan(this.tableLayoutPanel4, 2);
            this.tableLayoutPanel4.Controls.Add(this.RBtnMetric, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.RBtnImperial, 1, 0);
            this.errProvForm.SetError(this.tableLayoutPanel4, resources.GetString("tableLayoutPanel4.Error"));
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // RBtnMetric
            // 
            resources.ApplyResources(this.RBtnMetric, "RBtnMetric");
            this.RBtnMetric.Checked = true;
            this.errProvForm.SetError(this.RBtnMetric, resources.GetString("RBtnMetric.Error"));
            this.RBtnMetric.ImageKey = resources.GetString("RBtnMetric.ImageKey");
            this.RBtnMetric.Name = "RBtnMetric";
            this.RBtnMetric.TabStop = true;
            this.RBtnMetric.UseVisualStyleBackColor = true;
            this.RBtnMetric.CheckedChanged += new System.EventHandler(this.RBtnUnit_CheckedChanged);
            // 
            // RBtnImperial
            // 
            resources.ApplyResources(this.RBtnImperial, "RBtnImperial");
            this.errProvForm.SetError(this.RBtnImperial, resources.GetString("RBtnImperial.Error"));
            this.RBtnImperial.ImageKey = resources.GetString("RBtnImperial.ImageKey");
            this.RBtnImperial.Name = "RBtnImperial";
            this.RBtnImperial.TabStop = true;
            this.RBtnImperial.UseVisualStyleBackColor = true;
            // 
            // TxtBxServiceCompany
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.TxtBxServiceCompany, 2);
            resources.ApplyResources(this.TxtBxServiceCompany, "TxtBxServiceCompany");
            this.errProvForm.SetError(this.TxtBxServiceCompany, resources.GetString("TxtBxServiceCompany.Error"));
            this.errProvForm.SetIconAlignment(this.TxtBxServiceCompany, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TxtBxServiceCompany.IconAlignment"))));
            this.errProvForm.SetIconPadding(this.TxtBxServiceCompany, ((int)(resources.GetObject("TxtBxServiceCompany.IconPadding"))));
            this.TxtBxServiceCompany.Name = "TxtBxServiceCompany";
            this.TxtBxServiceCompany.Click += new System.EventHandler(this.TxtBxShowKeyboard);
            this.TxtBxServiceCompany.TextChanged += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxServiceCompany.Resize += new System.EventHandler(this.TxtBx_CheckText);
            this.TxtBxServiceCompany.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateInput);
            // 
            // LblAnnularWidth
            // 
            resources.ApplyResources(this.LblAnnularWidth, "LblAnnularWidth");
            this.errProvForm.SetError(this.LblAnnularWidth, resources.GetString("LblAnnularWidth.Error"));
            this.LblAnnularWidth.ImageKey = resources.GetString("LblAnnularWidth.ImageKey");
            this.LblAnnularWidth.Name = "LblAnnularWidth";
            // 
            // tbInspectionDate
            // 
            resources.ApplyResources(this.tbInspectionDate, "tbInspectionDate");
            this.errProvForm.SetError(this.tbInspectionDate, resources.GetString("tbInspectionDate.Error"));
            this.tbInspectionDate.Name = "tbInspectionDate";
            // 
            // TxtBxDiameter
            // 
            resources.ApplyResources(this.TxtBxDiameter, "TxtBxDiameter");
            this.errProvForm.SetError(this.TxtBxDiameter, resources.GetString("TxtBxDiameter.Error"));
            this.TxtBxDiameter.Name = "TxtBxDiameter";
            this.TxtBxDiameter.Click += new System.EventHandler(this.TxtBxShowNumericKeyboard);
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.DarkMagenta;
            this.tableLayoutPanel1.SetColumnSpan(this.screenTitle1, 2);
            this.errProvForm.SetError(this.screenTitle1, resources.GetString("screenTitle1.Error"));
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.ImageKey = resources.GetString("screenTitle1.ImageKey");
            this.screenTitle1.Name = "screenTitle1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.BtnClose, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.BtnContinue, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.BtnLoadInspection, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.compass1, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.localisedLabel1, 0, 3);
            this.errProvForm.SetError(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.Error"));
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 2);
            // 
            // BtnClose
            // 
            this.BtnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.errProvForm.SetError(this.BtnClose, resources.GetString("BtnClose.Error"));
            this.BtnClose.ForeColor = System.Drawing.Color.White;
            this.BtnClose.ImageKey = resources.GetString("BtnClose.ImageKey");
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = false;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnContinue
            // 
            this.BtnContinue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnContinue, "BtnContinue");
            this.errProvForm.SetError(this.BtnContinue, resources.GetString("BtnContinue.Error"));
            this.BtnContinue.ForeColor = System.Drawing.Color.White;
            this.BtnContinue.ImageKey = resources.GetString("BtnContinue.ImageKey");
            this.BtnContinue.Name = "BtnContinue";
            this.BtnContinue.UseVisualStyleBackColor = false;
            this.BtnContinue.Click += new System.EventHandler(this.BtnContinue_Click);
            // 
            // BtnLoadInspection
            // 
            this.BtnLoadInspection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            resources.ApplyResources(this.BtnLoadInspection, "BtnLoadInspection");
            this.errProvForm.SetError(this.BtnLoadInspection, resources.GetString("BtnLoadInspection.Error"));
            this.BtnLoadInspection.ForeColor = System.Drawing.Color.White;
            this.BtnLoadInspection.ImageKey = resources.GetString("BtnLoadInspection.ImageKey");
            this.BtnLoadInspection.Name = "BtnLoadInspection";
            this.BtnLoadInspection.UseVisualStyleBackColor = false;
            this.BtnLoadInspection.Click += new System.EventHandler(this.BtnLoadInspection_Click);
            // 
            // compass1
            // 
            this.compass1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.compass1, "compass1");
            this.compass1.direction = 0;
            this.errProvForm.SetError(this.compass1, resources.GetString("compass1.Error"));
            this.compass1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(22)))), ((int)(((byte)(110)))));
            this.compass1.Name = "compass1";
            // 
            // localisedLabel1
            // 
            resources.ApplyResources(this.localisedLabel1, "localisedLabel1");
            this.errProvForm.SetError(this.localisedLabel1, resources.GetString("localisedLabel1.Error"));
            this.localisedLabel1.ImageKey = resources.GetString("localisedLabel1.ImageKey");
            this.localisedLabel1.Name = "localisedLabel1";
            // 
            // errProvForm
            // 
            this.errProvForm.ContainerControl = this;
            resources.ApplyResources(this.errProvForm, "errProvForm");
            // 
            // PnlInspection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.errProvForm.SetError(this, resources.GetString("$this.Error"));
            this.Name = "PnlInspection";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.grpBoxCalibration.ResumeLayout(false);
            this.grpBoxCalibration.PerformLayout();
            this.grpBoxInspectionInfo.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errProvForm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}

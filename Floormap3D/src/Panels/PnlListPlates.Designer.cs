namespace Floormap3D.Panels
{
    partial class PnlListPlates
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MilaBex.Controls.ScreenTitle screenTitle1;
        private MilaBex.Controls.Universal.LocalisedButton BtnClose;
        private MilaBex.Controls.Universal.LocalisedButton BtnLoadPlate;
        public System.Windows.Forms.DataGridView dGVPlates;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvHPlate;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvMaxDefect;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvHMinDiscontinuity;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvHCovered;
        private MilaBex.Controls.Universal.LocalisedVScrollbar vsScroll;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnlListPlates));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.screenTitle1 = new MilaBex.Controls.ScreenTitle(this.components);
            this.dGVPlates = new System.Windows.Forms.DataGridView();
            this.dgvHPlate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvMaxDefect = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvHMinDiscontinuity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvHCovered = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BtnLoadPlate = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnClose = new MilaBex.Controls.Universal.LocalisedButton();
            this.vsScroll = new MilaBex.Controls.Universal.LocalisedVScrollbar();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGVPlates)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.screenTitle1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.dGVPlates, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.BtnLoadPlate, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.BtnClose, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.vsScroll, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // screenTitle1
            // 
            resources.ApplyResources(this.screenTitle1, "screenTitle1");
            this.screenTitle1.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.screenTitle1, 5);
            this.screenTitle1.ForeColor = System.Drawing.Color.White;
            this.screenTitle1.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.screenTitle1.Name = "screenTitle1";
            // 
            // dGVPlates
            // 
            resources.ApplyResources(this.dGVPlates, "dGVPlates");
            this.dGVPlates.AllowUserToAddRows = false;
            this.dGVPlates.AllowUserToDeleteRows = false;
            this.dGVPlates.AllowUserToResizeColumns = false;
            this.dGVPlates.AllowUserToResizeRows = false;
            this.dGVPlates.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dGVPlates.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dGVPlates.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvHPlate,
            this.dgvMaxDefect,
            this.dgvHMinDiscontinuity,
            this.dgvHCovered});
            this.dGVPlates.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dGVPlates.MultiSelect = false;
            this.dGVPlates.Name = "dGVPlates";
            this.dGVPlates.RowHeadersVisible = false;
            this.tableLayoutPanel1.SetRowSpan(this.dGVPlates, 3);
            this.dGVPlates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dGVPlates.ShowEditingIcon = false;
            this.dGVPlates.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dGVPlates_ColumnHeaderMouseClick);
            // 
            // dgvHPlate
            // 
            this.dgvHPlate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dgvHPlate.DataPropertyName = "Name";
            resources.ApplyResources(this.dgvHPlate, "dgvHPlate");
            this.dgvHPlate.Name = "dgvHPlate";
            this.dgvHPlate.ReadOnly = true;
            this.dgvHPlate.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            // 
            // dgvMaxDefect
            // 
            this.dgvMaxDefect.DataPropertyName = "DefectMax";
            resources.ApplyResources(this.dgvMaxDefect, "dgvMaxDefect");
            this.dgvMaxDefect.Name = "dgvMaxDefect";
            this.dgvMaxDefect.ReadOnly = true;
            this.dgvMaxDefect.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            // 
            // dgvHMinDiscontinuity
            // 
            this.dgvHMinDiscontinuity.DataPropertyName = "DefectMin";
            resources.ApplyResources(this.dgvHMinDiscontinuity, "dgvHMinDiscontinuity");
            this.dgvHMinDiscontinuity.Name = "dgvHMinDiscontinuity";
            this.dgvHMinDiscontinuity.ReadOnly = true;
            this.dgvHMinDiscontinuity.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            // 
            // dgvHCovered
            // 
            this.dgvHCovered.DataPropertyName = "Covered";
            resources.ApplyResources(this.dgvHCovered, "dgvHCovered");
            this.dgvHCovered.Name = "dgvHCovered";
            this.dgvHCovered.ReadOnly = true;
            this.dgvHCovered.ToolTipText = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            // 
            // BtnLoadPlate
            // 
            resources.ApplyResources(this.BtnLoadPlate, "BtnLoadPlate");
            this.BtnLoadPlate.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            this.BtnLoadPlate.ForeColor = System.Drawing.Color.White;
            this.BtnLoadPlate.ImageKey = global::Floormap3D.Properties.Resources.PnlScan_UpdateProgress_Scanning_in_Progress;
            this.BtnLoadPlate.Name = "BtnLoadPlate";
            this.BtnLoadPlate.UseVisualStyleBackColor = false;
            this.BtnLoadPlate.Click += new System.EventHandler(this.BtnLoadPlate_Click);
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
            // vsScroll
            // 
            resources.ApplyResources(this.vsScroll, "vsScroll");
            this.vsScroll.LargeChange = 10;
            this.vsScroll.Maximum = 100;
            this.vsScroll.Minimum = 0;
            this.vsScroll.Name = "vsScroll";
            this.tableLayoutPanel1.SetRowSpan(this.vsScroll, 3);
            this.vsScroll.SmallChange = 1;
            this.vsScroll.Value = 100;
            this.vsScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vsGridSlider_Scroll);
            // 
            // PnlListPlates
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PnlListPlates";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGVPlates)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

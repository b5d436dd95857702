namespace Floormap3D.Forms
{
    partial class FrmProveUp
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProveUp));
            this.LblText = new System.Windows.Forms.Label();
            this.tbResponse = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pBIcon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblQuestion = new System.Windows.Forms.Label();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.cbTypes = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.lblPercentage = new MilaBex.Controls.Universal.LocalisedLabel();
            this.tbPercent = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.BtnAccept = new MilaBex.Controls.Universal.LocalisedButton();
            this.BtnCancel = new MilaBex.Controls.Universal.LocalisedButton();
            this.scrTYesNo = new MilaBex.Controls.ScreenTitle(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LblText
            // 
            resources.ApplyResources(this.LblText, "LblText");
            this.LblText.Name = "LblText";
            // 
            // tbResponse
            // 
            resources.ApplyResources(this.tbResponse, "tbResponse");
            this.tbResponse.Name = "tbResponse";
            this.tbResponse.Click += new System.EventHandler(this.tbResponse_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.pBIcon);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel4);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel5);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // pBIcon
            // 
            resources.ApplyResources(this.pBIcon, "pBIcon");
            this.pBIcon.Name = "pBIcon";
            this.pBIcon.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.tbResponse, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblQuestion, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lblQuestion
            // 
            resources.ApplyResources(this.lblQuestion, "lblQuestion");
            this.lblQuestion.Name = "lblQuestion";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.LblText, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.cbTypes, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // cbTypes
            // 
            resources.ApplyResources(this.cbTypes, "cbTypes");
            this.cbTypes.FormattingEnabled = true;
            this.cbTypes.Name = "cbTypes";
            this.cbTypes.SelectedIndexChanged += new System.EventHandler(this.cbTypes_SelectedIndexChanged);
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.lblPercentage, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.tbPercent, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // lblPercentage
            // 
            resources.ApplyResources(this.lblPercentage, "lblPercentage");
            this.lblPercentage.Name = "lblPercentage";
            // 
            // tbPercent
            // 
            resources.ApplyResources(this.tbPercent, "tbPercent");
            this.tbPercent.Name = "tbPercent";
            this.tbPercent.Click += new System.EventHandler(this.tbPercent_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.BtnAccept, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.BtnCancel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.scrTYesNo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // BtnAccept
            // 
            resources.ApplyResources(this.BtnAccept, "BtnAccept");
            this.BtnAccept.Name = "BtnAccept";
            this.BtnAccept.UseVisualStyleBackColor = false;
            this.BtnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
            // 
            // BtnCancel
            // 
            resources.ApplyResources(this.BtnCancel, "BtnCancel");
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // scrTYesNo
            // 
            resources.ApplyResources(this.scrTYesNo, "scrTYesNo");
            this.scrTYesNo.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTYesNo, 3);
            this.scrTYesNo.ForeColor = System.Drawing.Color.White;
            this.scrTYesNo.Name = "scrTYesNo";
            // 
            // FrmProveUp
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FrmProveUp";
            this.Load += new System.EventHandler(this.FrmProveUp_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        protected MilaBex.Controls.Universal.LocalisedButton BtnAccept;
        protected System.Windows.Forms.Label LblText;
        private System.Windows.Forms.TextBox tbResponse;
        protected MilaBex.Controls.Universal.LocalisedButton BtnCancel;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected MilaBex.Controls.ScreenTitle scrTYesNo;
        protected System.Windows.Forms.PictureBox pBIcon;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.ComboBox cbTypes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private MilaBex.Controls.Universal.LocalisedLabel lblPercentage;
        private System.Windows.Forms.TextBox tbPercent;
    }
}

namespace MilaBex.Controls
{
    public partial class FrmMessageBox
    {
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected MilaBex.Controls.Universal.LocalisedButton Btn1;
        protected MilaBex.Controls.Universal.LocalisedButton Btn2;
        protected MilaBex.Controls.Universal.LocalisedButton Btn3;
        protected ScreenTitle scrTYesNo;
        protected ImageLabel LblText;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        protected System.Windows.Forms.PictureBox pBIcon;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.TextBox tbResponse;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMessageBox));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.Btn1 = new MilaBex.Controls.Universal.LocalisedButton();
            this.Btn2 = new MilaBex.Controls.Universal.LocalisedButton();
            this.Btn3 = new MilaBex.Controls.Universal.LocalisedButton();
            this.scrTYesNo = new ScreenTitle(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.LblText = new ImageLabel();
            this.pBIcon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tbResponse = new System.Windows.Forms.TextBox();
            this.lblQuestion = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.Btn1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.Btn2, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.Btn3, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.scrTYesNo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Btn1
            // 
            this.Btn1.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn1, "Btn1");
            this.Btn1.ForeColor = System.Drawing.Color.White;
            this.Btn1.Name = "Btn1";
            this.Btn1.UseVisualStyleBackColor = false;
            this.Btn1.Click += new System.EventHandler(this.Btn1_Click);
            // 
            // Btn2
            // 
            this.Btn2.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn2, "Btn2");
            this.Btn2.ForeColor = System.Drawing.Color.White;
            this.Btn2.Name = "Btn2";
            this.Btn2.UseVisualStyleBackColor = false;
            this.Btn2.Click += new System.EventHandler(this.Btn2_Click);
            // 
            // Btn3
            // 
            this.Btn3.BackColor = System.Drawing.Color.FromArgb(84, 22, 110);
            resources.ApplyResources(this.Btn3, "Btn3");
            this.Btn3.ForeColor = System.Drawing.Color.White;
            this.Btn3.Name = "Btn3";
            this.Btn3.UseVisualStyleBackColor = false;
            this.Btn3.Click += new System.EventHandler(this.Btn3_Click);
            // 
            // scrTYesNo
            // 
            resources.ApplyResources(this.scrTYesNo, "scrTYesNo");
            this.scrTYesNo.BackColor = System.Drawing.Color.Purple;
            this.tableLayoutPanel1.SetColumnSpan(this.scrTYesNo, 3);
            this.scrTYesNo.ForeColor = System.Drawing.Color.White;
            this.scrTYesNo.Name = "scrTYesNo";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
            this.tableLayoutPanel2.Controls.Add(this.LblText, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.pBIcon, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 1, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // LblText
            // 
            resources.ApplyResources(this.LblText, "LblText");
            this.LblText.Gap = 0;
            this.LblText.Name = "LblText";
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
            // tbResponse
            // 
            resources.ApplyResources(this.tbResponse, "tbResponse");
            this.tbResponse.Name = "tbResponse";
            this.tbResponse.Click += new System.EventHandler(this.tbResponse_Click);
            // 
            // lblQuestion
            // 
            resources.ApplyResources(this.lblQuestion, "lblQuestion");
            this.lblQuestion.Name = "lblQuestion";
            // 
            // FrmMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FrmMessageBox";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmMessageBox_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBIcon)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Registration.Model;

namespace Registration.View
{
	/// <summary>
	/// Summary description for RestoreForm.
	/// </summary>
	public class RestoreForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.TextBox txtParam;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Label labelName;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.labelBottom = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.txtParam = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnRestore = new System.Windows.Forms.Button();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelBottom
            // 
            this.labelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBottom.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelBottom.ForeColor = System.Drawing.Color.Gray;
            this.labelBottom.Location = new System.Drawing.Point(3, 250);
            this.labelBottom.Name = "labelBottom";
            this.labelBottom.Size = new System.Drawing.Size(234, 15);
            this.labelBottom.Text = "Powered by ixbeVo.com";
            this.labelBottom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panelBackground
            // 
            this.panelBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBackground.BackColor = System.Drawing.Color.White;
            this.panelBackground.Controls.Add(this.txtParam);
            this.panelBackground.Controls.Add(this.lblInfo);
            this.panelBackground.Controls.Add(this.btnRestore);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // txtParam
            // 
            this.txtParam.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtParam.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.txtParam.Location = new System.Drawing.Point(8, 31);
            this.txtParam.Name = "txtParam";
            this.txtParam.Size = new System.Drawing.Size(208, 29);
            this.txtParam.TabIndex = 5;
            this.txtParam.TextChanged += new System.EventHandler(this.txtParam_TextChanged);
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Location = new System.Drawing.Point(8, 8);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(208, 20);
            this.lblInfo.Text = "Please input your number:";
            // 
            // btnRestore
            // 
            this.btnRestore.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRestore.BackColor = System.Drawing.Color.DarkOrange;
            this.btnRestore.Enabled = false;
            this.btnRestore.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold);
            this.btnRestore.ForeColor = System.Drawing.Color.White;
            this.btnRestore.Location = new System.Drawing.Point(8, 91);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(208, 120);
            this.btnRestore.TabIndex = 0;
            this.btnRestore.Text = "Restore";
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // labelName
            // 
            this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelName.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.labelName.ForeColor = System.Drawing.Color.White;
            this.labelName.Location = new System.Drawing.Point(8, 2);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(224, 22);
            this.labelName.Text = "Software Suite Professional ";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RestoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.labelBottom);
            this.Controls.Add(this.panelBackground);
            this.Controls.Add(this.labelName);
            this.Menu = this.mainMenu1;
            this.Name = "RestoreForm";
            this.Text = "Activation";
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public RestoreForm(String productName, String request, string defaultParam)
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            labelBottom.Text = Model.l10n.GetString("pow");
            btnRestore.Text = Model.l10n.GetString("restor");
            this.Text = Model.l10n.GetString("activ");
            lblInfo.Text = request;
            labelName.Text = productName;
            txtParam.Text = defaultParam;
        }


        public String RestoreParam
        {
            get
            {
                return txtParam.Text;
            }
        }

        private EventHandler<EventArgs> eventRestore;
        public event EventHandler<EventArgs> Restore {
            add { eventRestore += value; }
            remove { eventRestore -= value; }
        }
        private void btnRestore_Click(object sender, EventArgs e)
        {
            eventRestore(sender, e);
            this.DialogResult = DialogResult.OK;
        }

        private void txtParam_TextChanged(object sender, EventArgs e)
        {
            btnRestore.Enabled = !String.IsNullOrEmpty(txtParam.Text);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Registration.Model;

namespace Registration.View
{
	/// <summary>
	/// Summary description for TermsForm.
	/// </summary>
	public class TermsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.MenuItem menuBack;
        private System.Windows.Forms.Label labelTerms;
        private System.Windows.Forms.TextBox textTerms;

        private System.EventHandler onBackEvent;
        public event System.EventHandler onBack
        {
            add { onBackEvent += value; }
            remove { onBackEvent -= value; }
        }		
        public TermsForm(String support, int prodID, String productName, String devID, String webSite, string terms)
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            menuBack.Text = Model.l10n.GetString("back");
            labelBottom.Text = Model.l10n.GetString("pow");
            this.Text = Model.l10n.GetString("activ");
            labelName.Text = productName;
			textTerms.Text = ((String.IsNullOrEmpty(terms))?(""):(terms+"\r\n")) + Model.l10n.GetString("terms1") + string.Format(Model.l10n.GetString("terms2"), productName) + Model.l10n.GetString("terms3") + Model.l10n.GetString("terms4") + string.Format(Model.l10n.GetString("terms5"), productName) + Model.l10n.GetString("terms6")
                                  + string.Format(Model.l10n.GetString("terms7"), support, prodID.ToString(), productName, devID, webSite);
        }

		private void menuBack_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void TermsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (onBackEvent != null)
            {
                e.Cancel = true;
                onBackEvent(sender, e);
            }
		}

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
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.labelBottom = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.labelTerms = new System.Windows.Forms.Label();
            this.textTerms = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuBack);
            // 
            // menuBack
            // 
            this.menuBack.Text = "Back";
            this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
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
            this.labelBottom.Text = "Powered by galreLin.com";
            this.labelBottom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panelBackground
            // 
            this.panelBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBackground.BackColor = System.Drawing.Color.White;
            this.panelBackground.Controls.Add(this.labelTerms);
            this.panelBackground.Controls.Add(this.textTerms);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // labelTerms
            // 
            this.labelTerms.ForeColor = System.Drawing.Color.Gray;
            this.labelTerms.Location = new System.Drawing.Point(3, 9);
            this.labelTerms.Name = "labelTerms";
            this.labelTerms.Size = new System.Drawing.Size(218, 20);
            this.labelTerms.Text = "galreLin Activation Terms";
            this.labelTerms.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // textTerms
            // 
            this.textTerms.BackColor = System.Drawing.Color.LightGray;
            this.textTerms.Location = new System.Drawing.Point(8, 32);
            this.textTerms.Multiline = true;
            this.textTerms.Name = "textTerms";
            this.textTerms.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textTerms.Size = new System.Drawing.Size(208, 179);
            this.textTerms.TabIndex = 0;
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
            // TermsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelBottom);
            this.Controls.Add(this.panelBackground);
            this.Controls.Add(this.labelName);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TermsForm";
            this.Text = "Activation";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TermsForm_Closing);
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

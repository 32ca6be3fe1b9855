/*
 * Tells the user that the product is not sold in the given country, and shows the web site and the
 * support mail. Every text comes from the constructor's arguments and l10n; the notice and the
 * support line are format strings that take the country and the mail as argument 0. The form acts
 * on nothing itself: Exit raises CloseApp and Change country raises ChangeCountry. When haveChoise
 * is false, the second item is taken out of the menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Registration.Model;

namespace Registration.View
{
	/// <summary>
	/// Shown when the product is not offered in the phone's country: the country, the web site
	/// and the support address; Exit closes the helper, and Change country is offered only when
	/// the product has other countries.
	/// </summary>
	public class MissingCountryForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuClose;
        private System.Windows.Forms.MenuItem menuCountry;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.Label labelCountry;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label labelSite;
        private System.Windows.Forms.Label labelSupport;
        private System.Windows.Forms.Label labelName;

        public event EventHandler CloseApp;
        public event EventHandler ChangeCountry;

        public MissingCountryForm(string productName, string countryName, string webSite, string supportMail, bool haveChoise)
        {
            InitializeComponent();
            menuClose.Text = Model.l10n.GetString("close");
            menuCountry.Text = Model.l10n.GetString("chcn");
            labelBottom.Text = Model.l10n.GetString("pow");
            this.Text = Model.l10n.GetString("activ");
            labelName.Text = productName;
            // The country appears twice: here after the localized "coun" label, and again inside
            // the notice below.
            labelCountry.Text = Model.l10n.GetString("coun") + ": " + countryName;
            // If the localized text uses any placeholder beyond {0}, string.Format throws
            // FormatException, because only one argument is passed.
            labelInfo.Text = string.Format(Model.l10n.GetString("notoffer"), countryName);
            labelSite.Text = webSite;
            labelSupport.Text = string.Format(Model.l10n.GetString("writeus"), supportMail);
            // The item is removed rather than disabled, so Exit is left as the only entry and
            // ChangeCountry can never be raised.
            if (!haveChoise)
            {
                mainMenu1.MenuItems.Remove(menuCountry);
            }
        }

        private void menuClose_Click(object sender, EventArgs e)
        {
            // Both handlers pass on the clicked menu item as the sender, not the form.
            if (CloseApp != null)
            {
                CloseApp(sender, e);
            }
        }

        private void menuCountry_Click(object sender, EventArgs e)
        {
            if (ChangeCountry != null)
            {
                ChangeCountry(sender, e);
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

        /// <summary>
        /// Sets the layout and the default texts; the constructor then replaces the texts of the
        /// menu, the title and the name label.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuCountry = new System.Windows.Forms.MenuItem();
            this.labelBottom = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.labelCountry = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelSite = new System.Windows.Forms.Label();
            this.labelSupport = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuClose);
            this.mainMenu1.MenuItems.Add(this.menuCountry);
            // 
            // menuClose
            // 
            this.menuClose.Text = "Exit";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // menuCountry
            // 
            this.menuCountry.Text = "Change country";
            this.menuCountry.Click += new System.EventHandler(this.menuCountry_Click);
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
            this.panelBackground.Controls.Add(this.labelCountry);
            this.panelBackground.Controls.Add(this.labelInfo);
            this.panelBackground.Controls.Add(this.labelSite);
            this.panelBackground.Controls.Add(this.labelSupport);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // labelCountry
            // 
            this.labelCountry.ForeColor = System.Drawing.Color.Gray;
            this.labelCountry.Location = new System.Drawing.Point(3, 9);
            this.labelCountry.Name = "labelCountry";
            this.labelCountry.Size = new System.Drawing.Size(218, 20);
            this.labelCountry.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelInfo
            // 
            this.labelInfo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelInfo.Location = new System.Drawing.Point(3, 40);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(218, 60);
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelSite
            // 
            this.labelSite.ForeColor = System.Drawing.Color.Gray;
            this.labelSite.Location = new System.Drawing.Point(3, 110);
            this.labelSite.Name = "labelSite";
            this.labelSite.Size = new System.Drawing.Size(218, 20);
            this.labelSite.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelSupport
            // 
            this.labelSupport.ForeColor = System.Drawing.Color.Gray;
            this.labelSupport.Location = new System.Drawing.Point(3, 140);
            this.labelSupport.Name = "labelSupport";
            this.labelSupport.Size = new System.Drawing.Size(218, 40);
            this.labelSupport.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            this.labelName.Text = "Software Suite Professional";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MissingCountryForm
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
            this.Name = "MissingCountryForm";
            this.Text = "Activation";
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

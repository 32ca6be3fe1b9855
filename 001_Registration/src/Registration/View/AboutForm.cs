/*
 * Shows the helper's name, a localized line and the version: white labels on black, above a white
 * panel. The constructor first builds the controls in InitializeComponent and then sets their
 * texts from l10n and Registration.Version.Ver, which replaces the designer's texts. Back does
 * nothing on its own; it raises onBack, and the owner decides where to go.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Registration.Model;

namespace Registration.View
{
	/// <summary>
	/// About the activation helper: its name and version; Back returns.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuBack;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.Label labelAbout;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelName;

        public event EventHandler onBack;

        public AboutForm()
        {
            InitializeComponent();
            // These assignments must come after InitializeComponent, which creates the controls
            // and sets their default texts.
            menuBack.Text = Model.l10n.GetString("back");
            labelBottom.Text = Model.l10n.GetString("pow");
            this.Text = Model.l10n.GetString("about");
            // A fixed name replaces the designer's "Software Suite Professional".
            labelName.Text = "galreLin";
            labelAbout.Text = Model.l10n.GetString("activ");
            labelVersion.Text = Registration.Version.Ver;
        }

        private void menuBack_Click(object sender, EventArgs e)
        {
            // With no handler attached, the menu item does nothing.
            if (onBack != null)
            {
                onBack(sender, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned here and stays null, so only base.Dispose releases
            // anything.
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
            this.labelAbout = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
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
            this.panelBackground.Controls.Add(this.labelAbout);
            this.panelBackground.Controls.Add(this.labelVersion);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // labelAbout
            // 
            this.labelAbout.ForeColor = System.Drawing.Color.Gray;
            this.labelAbout.Location = new System.Drawing.Point(3, 40);
            this.labelAbout.Name = "labelAbout";
            this.labelAbout.Size = new System.Drawing.Size(218, 20);
            this.labelAbout.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelVersion
            // 
            this.labelVersion.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelVersion.Location = new System.Drawing.Point(3, 70);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(218, 20);
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // AboutForm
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
            this.Name = "AboutForm";
            this.Text = "Activation";
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

namespace Registration.View
{
    partial class MainForm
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnReg = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuActivate = new System.Windows.Forms.MenuItem();
            this.menuMenu = new System.Windows.Forms.MenuItem();
            this.menuRestore = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuCountry = new System.Windows.Forms.MenuItem();
            this.menuTerms = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuAdvanced = new System.Windows.Forms.MenuItem();
            this.menuAutorestore = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.labelTax = new System.Windows.Forms.Label();
            this.linkLabelCountry = new System.Windows.Forms.LinkLabel();
            this.labelCountry = new System.Windows.Forms.Label();
            this.linkLabelToTerms = new System.Windows.Forms.LinkLabel();
            this.labelTerms = new System.Windows.Forms.Label();
            this.labelPrice = new System.Windows.Forms.Label();
            this.labelOrderBySMS = new System.Windows.Forms.Label();
            this.labelBottom = new System.Windows.Forms.Label();
            this.menuFeedback = new System.Windows.Forms.MenuItem();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReg
            // 
            this.btnReg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReg.BackColor = System.Drawing.Color.DarkOrange;
            this.btnReg.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold);
            this.btnReg.ForeColor = System.Drawing.Color.White;
            this.btnReg.Location = new System.Drawing.Point(8, 90);
            this.btnReg.Name = "btnReg";
            this.btnReg.Size = new System.Drawing.Size(208, 105);
            this.btnReg.TabIndex = 0;
            this.btnReg.Text = "Activate!";
            this.btnReg.Click += new System.EventHandler(this.btnReg_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuActivate);
            this.mainMenu1.MenuItems.Add(this.menuMenu);
            // 
            // menuActivate
            // 
            this.menuActivate.Text = "Activate";
            this.menuActivate.Click += new System.EventHandler(this.menuActivate_Click);
            // 
            // menuMenu
            // 
            this.menuMenu.MenuItems.Add(this.menuRestore);
            this.menuMenu.MenuItems.Add(this.menuItem1);
            this.menuMenu.MenuItems.Add(this.menuCountry);
            this.menuMenu.MenuItems.Add(this.menuTerms);
            this.menuMenu.MenuItems.Add(this.menuAbout);
            this.menuMenu.MenuItems.Add(this.menuItem5);
            this.menuMenu.MenuItems.Add(this.menuFeedback);
            this.menuMenu.MenuItems.Add(this.menuAdvanced);
            this.menuMenu.MenuItems.Add(this.menuItem3);
            this.menuMenu.MenuItems.Add(this.menuExit);
            this.menuMenu.Text = "Menu";
            // 
            // menuRestore
            // 
            this.menuRestore.Text = "Restore key...";
            this.menuRestore.Click += new System.EventHandler(this.menuRestore_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // menuCountry
            // 
            this.menuCountry.Text = "Change country...";
            this.menuCountry.Click += new System.EventHandler(this.menuCountry_Click);
            // 
            // menuTerms
            // 
            this.menuTerms.Text = "Terms...";
            this.menuTerms.Click += new System.EventHandler(this.menuTerms_Click);
            // 
            // menuAbout
            // 
            this.menuAbout.Text = "About...";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "-";
            // 
            // menuAdvanced
            // 
            this.menuAdvanced.MenuItems.Add(this.menuAutorestore);
            this.menuAdvanced.Text = "Advanced";
            // 
            // menuAutorestore
            // 
            this.menuAutorestore.Checked = true;
            this.menuAutorestore.Text = "Autorestore";
            this.menuAutorestore.Click += new System.EventHandler(this.menuAutorestore_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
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
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panelBackground
            // 
            this.panelBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBackground.BackColor = System.Drawing.Color.White;
            this.panelBackground.Controls.Add(this.labelTax);
            this.panelBackground.Controls.Add(this.linkLabelCountry);
            this.panelBackground.Controls.Add(this.labelCountry);
            this.panelBackground.Controls.Add(this.linkLabelToTerms);
            this.panelBackground.Controls.Add(this.labelTerms);
            this.panelBackground.Controls.Add(this.labelPrice);
            this.panelBackground.Controls.Add(this.labelOrderBySMS);
            this.panelBackground.Controls.Add(this.btnReg);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // labelTax
            // 
            this.labelTax.ForeColor = System.Drawing.Color.Gray;
            this.labelTax.Location = new System.Drawing.Point(8, 64);
            this.labelTax.Name = "labelTax";
            this.labelTax.Size = new System.Drawing.Size(205, 14);
            this.labelTax.Text = "Price without taxes.";
            this.labelTax.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // linkLabelCountry
            // 
            this.linkLabelCountry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelCountry.ForeColor = System.Drawing.Color.Gray;
            this.linkLabelCountry.Location = new System.Drawing.Point(122, 50);
            this.linkLabelCountry.Name = "linkLabelCountry";
            this.linkLabelCountry.Size = new System.Drawing.Size(94, 14);
            this.linkLabelCountry.TabIndex = 6;
            this.linkLabelCountry.TabStop = false;
            this.linkLabelCountry.Click += new System.EventHandler(this.linkLabelCountry_Click);
            // 
            // labelCountry
            // 
            this.labelCountry.ForeColor = System.Drawing.Color.Gray;
            this.labelCountry.Location = new System.Drawing.Point(8, 50);
            this.labelCountry.Name = "labelCountry";
            this.labelCountry.Size = new System.Drawing.Size(108, 14);
            this.labelCountry.Text = "Country:";
            this.labelCountry.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // linkLabelToTerms
            // 
            this.linkLabelToTerms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelToTerms.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Underline);
            this.linkLabelToTerms.ForeColor = System.Drawing.Color.Gray;
            this.linkLabelToTerms.Location = new System.Drawing.Point(179, 198);
            this.linkLabelToTerms.Name = "linkLabelToTerms";
            this.linkLabelToTerms.Size = new System.Drawing.Size(34, 14);
            this.linkLabelToTerms.TabIndex = 4;
            this.linkLabelToTerms.Text = "Terms";
            this.linkLabelToTerms.Click += new System.EventHandler(this.linkLabelToTerms_Click);
            // 
            // labelTerms
            // 
            this.labelTerms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTerms.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular);
            this.labelTerms.ForeColor = System.Drawing.Color.Gray;
            this.labelTerms.Location = new System.Drawing.Point(8, 199);
            this.labelTerms.Name = "labelTerms";
            this.labelTerms.Size = new System.Drawing.Size(165, 14);
            this.labelTerms.Text = "by pressing this button I'm agree with";
            this.labelTerms.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelPrice
            // 
            this.labelPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPrice.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold);
            this.labelPrice.Location = new System.Drawing.Point(8, 20);
            this.labelPrice.Name = "labelPrice";
            this.labelPrice.Size = new System.Drawing.Size(208, 33);
            this.labelPrice.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelOrderBySMS
            // 
            this.labelOrderBySMS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOrderBySMS.ForeColor = System.Drawing.Color.Gray;
            this.labelOrderBySMS.Location = new System.Drawing.Point(8, 6);
            this.labelOrderBySMS.Name = "labelOrderBySMS";
            this.labelOrderBySMS.Size = new System.Drawing.Size(208, 16);
            this.labelOrderBySMS.Text = "Order by Premium SMS";
            this.labelOrderBySMS.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // menuFeedback
            // 
            this.menuFeedback.Text = "Feedback...";
            this.menuFeedback.Click += new System.EventHandler(this.menuFeedback_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelBottom);
            this.Controls.Add(this.panelBackground);
            this.Controls.Add(this.labelName);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "Activation";
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnReg;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuActivate;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.MenuItem menuMenu;
        private System.Windows.Forms.MenuItem menuRestore;
        private System.Windows.Forms.Label labelPrice;
        private System.Windows.Forms.Label labelOrderBySMS;
        private System.Windows.Forms.LinkLabel linkLabelToTerms;
        private System.Windows.Forms.Label labelTerms;
        private System.Windows.Forms.LinkLabel linkLabelCountry;
        private System.Windows.Forms.Label labelCountry;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.MenuItem menuCountry;
        private System.Windows.Forms.MenuItem menuTerms;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuExit;
        private System.Windows.Forms.Label labelTax;
        private System.Windows.Forms.MenuItem menuAutorestore;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuAdvanced;
        private System.Windows.Forms.MenuItem menuFeedback;
    }
}

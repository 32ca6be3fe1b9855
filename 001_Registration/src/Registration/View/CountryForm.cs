/*
 * Shows a country picker for activation. The constructor replaces every label and menu text with
 * localized strings, fills the combo box from the given list and preselects the local country. The
 * Set button and Set menu both raise ChangeCountry, but only when some text is chosen, then close
 * with DialogResult.Yes. The event carries no country, so handlers must read SelectedCountry. The
 * Back menu sets DialogResult.OK and raises onBack.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace Registration.View
{
	public class CountryForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label labelCountry;
        private System.Windows.Forms.ComboBox cmbCountries;
		private System.Windows.Forms.MenuItem menuBack;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Panel panelBackground;
        private Label labelBottom;
        private Button btnSet;
        private MenuItem menuSet;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
                {
                    components.Dispose();
                }			
			}

			base.Dispose( disposing );

		}

		

		/// <summary>
		/// Designer layout; all Text values set here are overwritten in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.menuSet = new System.Windows.Forms.MenuItem();
            this.labelCountry = new System.Windows.Forms.Label();
            this.cmbCountries = new System.Windows.Forms.ComboBox();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.btnSet = new System.Windows.Forms.Button();
            this.labelBottom = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuBack);
            this.mainMenu1.MenuItems.Add(this.menuSet);
            // 
            // menuBack
            // 
            this.menuBack.Text = "Back";
            this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuSet
            // 
            this.menuSet.Text = "Set";
            this.menuSet.Click += new System.EventHandler(this.menuSet_Click);
            // 
            // labelCountry
            // 
            this.labelCountry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCountry.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.labelCountry.Location = new System.Drawing.Point(8, 8);
            this.labelCountry.Name = "labelCountry";
            this.labelCountry.Size = new System.Drawing.Size(208, 20);
            this.labelCountry.Text = "Current country:";
            this.labelCountry.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cmbCountries
            // 
            this.cmbCountries.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbCountries.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular);
            this.cmbCountries.Location = new System.Drawing.Point(8, 31);
            this.cmbCountries.Name = "cmbCountries";
            this.cmbCountries.Size = new System.Drawing.Size(208, 36);
            this.cmbCountries.TabIndex = 1;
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
            // panelBackground
            // 
            this.panelBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBackground.BackColor = System.Drawing.Color.White;
            this.panelBackground.Controls.Add(this.btnSet);
            this.panelBackground.Controls.Add(this.labelCountry);
            this.panelBackground.Controls.Add(this.cmbCountries);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // btnSet
            // 
            this.btnSet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSet.BackColor = System.Drawing.Color.DarkOrange;
            this.btnSet.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold);
            this.btnSet.ForeColor = System.Drawing.Color.White;
            this.btnSet.Location = new System.Drawing.Point(8, 154);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(208, 57);
            this.btnSet.TabIndex = 3;
            this.btnSet.Text = "Set";
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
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
            // CountryForm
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
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "CountryForm";
            this.Text = "Activation";
            this.Closed += new System.EventHandler(this.CountryForm_Closed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CountryForm_KeyDown);
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Raised by the Back menu after DialogResult is set to OK.
        /// </summary>
        public event EventHandler onBack;

		#region Constructor
        public CountryForm(string productName, string localCountry, string[] Countries)
        {
            InitializeComponent();
            this.labelCountry.Text = Registration.Model.l10n.GetString("curcoun");
            this.menuBack.Text = Registration.Model.l10n.GetString("back");
            this.menuSet.Text = Registration.Model.l10n.GetString("set");
            this.btnSet.Text = Registration.Model.l10n.GetString("set");
            this.labelBottom.Text = Registration.Model.l10n.GetString("pow");
			this.Text = Registration.Model.l10n.GetString("activ");
            labelName.Text = productName;

            // Starts at -1 and is incremented before each Add, so it always equals the position of
            // the item just added.
            int index = -1;

            cmbCountries.SelectedIndex = index;
            foreach (string country in Countries)
            {
                index ++;
                cmbCountries.Items.Add(country);
                // Case-insensitive match. For example, localCountry "france" against
                // ["Germany","France"] selects index 1. With duplicates the last match wins. With
                // no match the selection stays -1 and the text stays empty, so Set then closes
                // without raising ChangeCountry.
                if (country.ToLower() == localCountry.ToLower())
                    cmbCountries.SelectedIndex = index;
            }
        }
        #endregion

        #region event Onchange

        public event EventHandler<EventArgs> ChangeCountry;

        #endregion

		#region Public Methods
		
		/// <summary>
		/// Returns the combo box text, which is empty while nothing is selected.
		/// </summary>
		public string SelectedCountry
		{
			get
			{
                return cmbCountries.Text;
			}
		}

		#endregion

		#region Private Methods

		private void CountryForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
			}
		}

		private void CountryForm_Closed(object sender, System.EventArgs e)
		{
		}

       

        private void menuBack_Click(object sender, EventArgs e)
        {
            // On a modal dialog, setting DialogResult ends it once the handler returns, so no
            // explicit Close is needed.
            DialogResult = DialogResult.OK;
            if (onBack != null)
            {
                onBack(sender, e);
            }
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // The empty-text guard means handlers never run without a chosen country. The form
            // closes either way.
            if (ChangeCountry != null && !string.IsNullOrEmpty(this.cmbCountries.Text))
            {
                ChangeCountry(sender, e);
            }
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Same steps as btnSet_Click, so the menu and the button behave identically.
        /// </summary>
        private void menuSet_Click(object sender, EventArgs e)
        {
            if (ChangeCountry != null && !string.IsNullOrEmpty(this.cmbCountries.Text))
            {
                ChangeCountry(sender, e);
            }
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }
        #endregion

    }
}

/*
 * Collects an e-mail address and feedback text and raises onSend, onBack or onClose for a handler
 * outside the form; the form sends nothing itself. The Send button stays disabled until both boxes
 * are valid, and this is re-checked on every text change in either box. The constructor decides
 * which single menu item is active: Back when backBtn is true, otherwise Close.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Registration.Model;

namespace Registration.View
{
    public class FeedbackForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuBack;
        private System.Windows.Forms.MenuItem menuClose;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.TextBox txtFeedback;
        private System.Windows.Forms.Label lblFeedback;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblMail;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Label labelName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.txtFeedback = new System.Windows.Forms.TextBox();
            this.lblFeedback = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblMail = new System.Windows.Forms.Label();
            this.btnSend = new System.Windows.Forms.Button();
            this.labelBottom = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuBack);
            this.mainMenu1.MenuItems.Add(this.menuClose);
            // 
            // menuBack
            // 
            this.menuBack.Enabled = false;
            this.menuBack.Text = "Back";
            this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuClose
            // 
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // panelBackground
            // 
            this.panelBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBackground.BackColor = System.Drawing.Color.White;
            this.panelBackground.Controls.Add(this.txtFeedback);
            this.panelBackground.Controls.Add(this.lblFeedback);
            this.panelBackground.Controls.Add(this.txtEmail);
            this.panelBackground.Controls.Add(this.lblMail);
            this.panelBackground.Controls.Add(this.btnSend);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // txtFeedback
            // 
            this.txtFeedback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFeedback.Location = new System.Drawing.Point(73, 35);
            this.txtFeedback.Multiline = true;
            this.txtFeedback.Name = "txtFeedback";
            this.txtFeedback.Size = new System.Drawing.Size(148, 113);
            this.txtFeedback.TabIndex = 9;
            this.txtFeedback.TextChanged += new System.EventHandler(this.txtEmail_TextChanged);
            // 
            // lblFeedback
            // 
            this.lblFeedback.Location = new System.Drawing.Point(3, 36);
            this.lblFeedback.Name = "lblFeedback";
            this.lblFeedback.Size = new System.Drawing.Size(64, 20);
            this.lblFeedback.Text = "Feedback:";
            // 
            // txtEmail
            // 
            this.txtEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmail.Location = new System.Drawing.Point(73, 4);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(148, 21);
            this.txtEmail.TabIndex = 8;
            this.txtEmail.TextChanged += new System.EventHandler(this.txtEmail_TextChanged);
            // 
            // lblMail
            // 
            this.lblMail.Location = new System.Drawing.Point(3, 5);
            this.lblMail.Name = "lblMail";
            this.lblMail.Size = new System.Drawing.Size(49, 20);
            this.lblMail.Text = "E-mail:";
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.BackColor = System.Drawing.Color.DarkOrange;
            this.btnSend.Enabled = false;
            this.btnSend.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Bold);
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Location = new System.Drawing.Point(8, 154);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(208, 57);
            this.btnSend.TabIndex = 3;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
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
            this.labelBottom.Text = "Powered by galreLin.example";
            this.labelBottom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // FeedbackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.labelBottom);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.panelBackground);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "FeedbackForm";
            this.Text = "Feedback";
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each event is raised only when a handler is attached, with the clicked control as
        /// sender.
        /// </summary>
        public event EventHandler onBack;
        public event EventHandler onClose;
        public event EventHandler onSend;

        public string UserMail
        {
            get
            {
                return txtEmail.Text;
            }
        }
        public string TextFeedback
        {
            get
            {
                return txtFeedback.Text;
            }
        }

        /// <summary>
        /// The inactive menu item gets empty text as well as being disabled, so only one soft key
        /// shows a label, taken from l10n.
        /// </summary>
        public FeedbackForm(string ProgramName, bool backBtn)
        {
            InitializeComponent();
            labelName.Text = ProgramName;
            if (!backBtn)
            {
                menuBack.Text = "";
                menuClose.Text = l10n.GetString("close");
            }
            else
            {
                menuBack.Text = l10n.GetString("back");
                menuClose.Text = "";
            }
            menuBack.Enabled = backBtn;
            menuClose.Enabled = !backBtn;
        }
        
        private bool IsValidEmail(string email)
        {
            if (String.IsNullOrEmpty( email ))
            {
                return false;
            }

            string patternStrict = @"^[-a-zA-Z0-9][-.a-zA-Z0-9]*@[-.a-zA-Z0-9]+(\.[-.a-zA-Z0-9]+)*\.
    (com|edu|info|gov|int|mil|net|org|biz|name|museum|coop|aero|pro|tv|[a-zA-Z]{2})$";
            System.Text.RegularExpressions.Regex reStrict = new System.Text.RegularExpressions.Regex(patternStrict,
                System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);

            return reStrict.IsMatch(email);
        }

        #region privateMETHODS

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (onSend != null)
            {
                onSend(sender, e);
            }
        }

        private void txtEmail_TextChanged(object sender, EventArgs e)
        {
            // Both text boxes share this handler: the feedback must be non-empty and the e-mail
            // must match IsValidEmail.
            btnSend.Enabled = !String.IsNullOrEmpty(txtFeedback.Text) && IsValidEmail(txtEmail.Text);
        }

        /// <summary>
        /// обработчик события нажатия на кнопку назад покиданием формы
        /// </summary>
        /// <param name="sender">кнопка назад</param>
        /// <param name="e">null</param>
        private void menuBack_Click(object sender, EventArgs e)
        {
            if (onBack != null)
            {
                onBack(sender, e);
            }
        }

        /// <summary>
        /// обработчик события нажатия на кнопку закрыть покиданием формы
        /// </summary>
        /// <param name="sender">кнопка закрыть</param>
        /// <param name="e">null</param>
        private void menuClose_Click(object sender, EventArgs e)
        {
            if (onClose != null)
            {
                onClose(sender, e);
            }
        }

        #endregion
    }
}

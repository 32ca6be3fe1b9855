/*
 * One notice screen reused for each step of the activation. UpdateData rewrites every label, the
 * state picture and the menu, so the same form can move from waiting to done or to error. The
 * single menu item follows the last UpdateData call: while waiting it is empty and disabled; with
 * repeat it reads Back and raises Back; otherwise it reads Done and raises DoneProcess. The
 * object[] overload unpacks the same seven values in order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Registration.Model;

namespace Registration.View
{
	/// <summary>
	/// Notice screen: a picture for the state (wait, done, error), a head, a short name, a
	/// description and a notice. With repeat the menu offers Back, otherwise Done; while waiting it
	/// offers neither.
	/// </summary>
	public class NotifyForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuAction;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Panel panelBackground;
        private System.Windows.Forms.PictureBox pictureState;
        private System.Windows.Forms.Label labelHead;
        private System.Windows.Forms.Label labelShortName;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelNotify;
        private System.Windows.Forms.Label labelName;

        private bool _repeat;

        public event EventHandler<EventArgs> DoneProcess;
        public event EventHandler<EventArgs> Back;

        public NotifyForm()
        {
            InitializeComponent();
            labelBottom.Text = Model.l10n.GetString("pow");
            this.Text = Model.l10n.GetString("activ");
        }

        /// <summary>
        /// The seven values of MainForm.ShowNotifyForm, in its order.
        /// </summary>
        public void UpdateData(object[] parametrs)
        {
            // The array must hold the seven values in exactly this order and with these types. A
            // wrong type throws InvalidCastException, a shorter array throws
            // IndexOutOfRangeException, and a null at index 2 or 6 fails the unboxing, while null
            // strings pass.
            UpdateData((string)parametrs[0], (string)parametrs[1], (ImageType)parametrs[2], (string)parametrs[3],
                (string)parametrs[4], (string)parametrs[5], (bool)parametrs[6]);
        }

        public void UpdateData(string productName, string head, ImageType img, string shortName, string description, string notify, bool repeat)
        {
            labelName.Text = productName;
            labelHead.Text = head;
            labelShortName.Text = shortName;
            labelDescription.Text = description;
            labelNotify.Text = notify;
            // menuAction_Click reads this later to choose which event to raise.
            _repeat = repeat;
            // Each call draws a new 48×48 bitmap for the state.
            pictureState.Image = Placeholder(img);
            // While waiting the menu offers nothing: its one item is empty and off.
            menuAction.Enabled = img != ImageType.WaitCursor;
            // For example, Error with repeat true gives the localized "back", while Done with
            // repeat false gives the fixed "Done", which is not localized.
            menuAction.Text = img == ImageType.WaitCursor ? "" : repeat ? Model.l10n.GetString("back") : "Done";
        }

        /// <summary>
        /// A blank picture of one flat colour for each state.
        /// </summary>
        private static Image Placeholder(ImageType img)
        {
            Bitmap bmp = new Bitmap(48, 48);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // SteelBlue stands for waiting, SeaGreen for Done, and Firebrick for Error or any
                // other value.
                g.Clear(img == ImageType.WaitCursor ? Color.SteelBlue : img == ImageType.Done ? Color.SeaGreen : Color.Firebrick);
            }
            return bmp;
        }

        private void menuAction_Click(object sender, EventArgs e)
        {
            // A disabled item raises no Click, so while waiting neither event fires.
            if (_repeat)
            {
                if (Back != null) Back(sender, e);
            }
            else if (DoneProcess != null)
            {
                DoneProcess(sender, e);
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
        /// The designer's first text for the menu is "Done", and UpdateData replaces it.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuAction = new System.Windows.Forms.MenuItem();
            this.labelBottom = new System.Windows.Forms.Label();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.pictureState = new System.Windows.Forms.PictureBox();
            this.labelHead = new System.Windows.Forms.Label();
            this.labelShortName = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelNotify = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.panelBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuAction);
            // 
            // menuAction
            // 
            this.menuAction.Text = "Done";
            this.menuAction.Click += new System.EventHandler(this.menuAction_Click);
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
            this.panelBackground.Controls.Add(this.pictureState);
            this.panelBackground.Controls.Add(this.labelHead);
            this.panelBackground.Controls.Add(this.labelShortName);
            this.panelBackground.Controls.Add(this.labelDescription);
            this.panelBackground.Controls.Add(this.labelNotify);
            this.panelBackground.Location = new System.Drawing.Point(8, 28);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(224, 219);
            // 
            // pictureState
            // 
            this.pictureState.Location = new System.Drawing.Point(88, 8);
            this.pictureState.Name = "pictureState";
            this.pictureState.Size = new System.Drawing.Size(48, 48);
            // 
            // labelHead
            // 
            this.labelHead.ForeColor = System.Drawing.Color.Gray;
            this.labelHead.Location = new System.Drawing.Point(3, 62);
            this.labelHead.Name = "labelHead";
            this.labelHead.Size = new System.Drawing.Size(218, 20);
            this.labelHead.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelShortName
            // 
            this.labelShortName.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelShortName.Location = new System.Drawing.Point(3, 86);
            this.labelShortName.Name = "labelShortName";
            this.labelShortName.Size = new System.Drawing.Size(218, 34);
            this.labelShortName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(3, 122);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(218, 52);
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelNotify
            // 
            this.labelNotify.ForeColor = System.Drawing.Color.Gray;
            this.labelNotify.Location = new System.Drawing.Point(3, 176);
            this.labelNotify.Name = "labelNotify";
            this.labelNotify.Size = new System.Drawing.Size(218, 36);
            this.labelNotify.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // NotifyForm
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
            this.Name = "NotifyForm";
            this.Text = "Activation";
            this.panelBackground.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows a registration screen with a back button, an info memo and three purchase buttons. Each
 * purchase button first deletes mActivor2.cfg from the program folder. It then runs galreLin.exe
 * with its product id and the device id and blocks until the tool exits. Afterwards it checks
 * whether the selected content may now be downloaded, and either starts the download through the
 * wait screen or slides back.
 */
using System;
using System.Text;
using Helpers;
using Controls;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace Catalog.View
{
    /// <summary>
    /// Registration screen offering three purchase options through the external galreLin tool.
    /// </summary>
    public class NagScreenForm : DrivingCanvas
    {
        #region Fields
        Header head;
        ListMemo memoAbout;
        Controls.Button btnSkip;
        Controls.Button btnPurchaseMounth;
        Controls.Button btnPurchaseYear; 
        Controls.Button btnPurchasePro;
        ScrollingList menu;
        #endregion
        #region Constructor
        /// <summary>
        /// The canvas must be assigned before InitializeComponent, which builds every control on
        /// the canvas's parent.
        /// </summary>
        public NagScreenForm(PictureBox canvas)
        {
            this.Canvas = canvas;
            InitializeComponent();
            btnSkip.onClick = GoBack;
            btnPurchaseMounth.onClick = GoToPurchaseMounth;
            btnPurchaseYear.onClick = GoToPurchaseYear;
            btnPurchasePro.onClick = GoToPurchasePro;
        }
        #endregion
        #region Methods

        /// <summary>
        /// mActivor2.cfg is removed before launching, and a failed delete does not stop the
        /// purchase.
        /// </summary>
        void GoToPurchaseMounth(object sender)
        {
            try
            {
                if (File.Exists(SystemManager.GetProgrammPath() + @"\mActivor2.cfg"))
                {
                    File.Delete(SystemManager.GetProgrammPath() + @"\mActivor2.cfg");
                }
            }
            catch { }
            // The number is the product id passed to galreLin.
            GoToPurchase(1173);
        }

        void GoToPurchaseYear(object sender)
        {
            try
            {
                if (File.Exists(SystemManager.GetProgrammPath() + @"\mActivor2.cfg"))
                {
                    File.Delete(SystemManager.GetProgrammPath() + @"\mActivor2.cfg");
                }
            }
            catch { }
            GoToPurchase(1175);
        }

        void GoToPurchasePro(object sender)
        {
            try
            {
                if (File.Exists(SystemManager.GetProgrammPath() + @"\mActivor2.cfg"))
                {
                    File.Delete(SystemManager.GetProgrammPath() + @"\mActivor2.cfg");
                }
            }
            catch { }
            GoToPurchase(1176);
        }

        /// <summary>
        /// Runs the activation tool for the given product and decides where to go afterwards. If
        /// the tool is missing, a localized message is shown instead. Any exception is logged, the
        /// log is sent, and the screen slides back.
        /// </summary>
        void GoToPurchase(int id)
        {
            try
            {
                Loger.WriteToLog("GoToPurchase");
                if (File.Exists(SystemManager.GetProgrammPath() + @"\galreLin.exe"))
                {
                    // For id 1173 and device id D1 this gives: "product_id=1173"
                    // "action=activation" "reg_param=D1".
                    string param = @"""product_id=" + id + @""" ""action=activation"" ""reg_param=" + SystemManager.DeviceID + @"""";
                    Process p = new Process();
                    p.StartInfo = new ProcessStartInfo(SystemManager.GetProgrammPath() + @"\galreLin.exe", param);
                    p.Start();
                    // The pressed button's pointer capture is released first, so the activation
                    // tool takes the clicks; then the UI thread is blocked until the tool exits.
                    foreach (Control c in Canvas.Parent.Controls) c.Capture = false;
                    p.WaitForExit();
                    // With no content selected there is nothing to download, so the screen just
                    // slides back.
                    if (SettingManager.SelectedContent == null)
                    {
                        SlideController.SlideBack();
                        return;
                    }
                    Cursor.Current = Cursors.WaitCursor;
                    // Free content is downloaded without asking the server. Paid content is
                    // downloaded only if the server reports its hash as registered.
                    if (!SettingManager.SelectedContent.IsFree && !WebProvider.IsRegistred(SettingManager.SelectedContent.Hash))
                    {
                        Cursor.Current = Cursors.Default;
                        SlideController.SlideBack();
                        return;
                    }
                    else
                    {
                        Cursor.Current = Cursors.Default;
                        PublicControls.WaitForm.Update(true, "Downloading", "", "");
                        // The wait form is updated before sliding to it, so it appears already
                        // showing "Downloading".
                        SlideController.SlideTo(FormType.WaitForm, Direction.Right);
                        ContentPreviewForm.StartDownloadNewContent();
                    }
                }
                else
                {
                    MessageBox.Show(l10n.GetString("activorNotFound"));
                }
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
                Loger.SendLog();
                SlideController.SlideBack();
            }

        }

        void GoBack(object sender)
        {
            SlideController.SlideBack();
        }

        #endregion
        #region Overrides
        public override void LoadSettings()
        {
            //Nothing to do
        }
        #endregion
        #region GUI

        /// <summary>
        /// Controls are added in the order header, back button, menu, then the three purchase
        /// buttons. When DownHeader is set, the back button's background is taken from the bottom
        /// of the Head picture's band, so a 320-high screen with a 40-high header gives an offset
        /// of 280.
        /// </summary>
        private void InitializeComponent()
        {
            this.head = new Controls.Header(this.Canvas.Parent);
            // 
            // head
            // 
            this.head.Name = "Registration";


            this.memoAbout = new ListMemo();
            this.memoAbout.Text = "nagInfo";
            this.memoAbout.Image = SkinManager.GetPicture(PictureType.IconMini);

            this.menu = new ScrollingList(this.Canvas.Parent, ControlsType.FormMenu);
            this.menu.Add(memoAbout);


            // 
            // btnBack
            // 
            this.btnSkip = new Controls.Button(this.Canvas.Parent, ControlsType.BtnBack);
            this.btnSkip.Name = "Skip";
            this.btnSkip.Text = "btnBack";
            this.btnSkip.IsDisposible = true;
            this.btnSkip.Image = PictureType.BackBtn;
            this.btnSkip.ImageDown = PictureType.BackBtnPushed;
            this.btnSkip.Background = PictureType.Head;
            if (SettingManager.DownHeader)
            {
                this.btnSkip.BackgroundDislocation = new Point(0, ScreenManager.ScreenHeight - SkinManager.GetPicture(PictureType.Head).Height);
            }
            else
            {
                this.btnSkip.BackgroundDislocation = new Point(0, 0);
            }

            // 
            // btnPurchase
            // 
            this.btnPurchaseMounth = new Controls.Button(this.Canvas.Parent, ControlsType.BtnPurchase);
            this.btnPurchaseMounth.Name = "regBySms";
            this.btnPurchaseMounth.Text = "regBySms";
            this.btnPurchaseMounth.Image = PictureType.BtnPurchase;
            this.btnPurchaseMounth.ImageDown = PictureType.BtnPurchasePuched;
            this.btnPurchaseMounth.Background = PictureType.Background;

            this.btnPurchaseYear = new Controls.Button(this.Canvas.Parent, ControlsType.BtnPurchaseYear);
            this.btnPurchaseYear.Name = "regBySmsYear";
            this.btnPurchaseYear.Text = "regBySmsYear";
            this.btnPurchaseYear.Image = PictureType.BtnPurchase;
            this.btnPurchaseYear.ImageDown = PictureType.BtnPurchasePuched;
            this.btnPurchaseYear.Background = PictureType.Background;

            this.btnPurchasePro = new Controls.Button(this.Canvas.Parent, ControlsType.BtnPurchasePro);
            this.btnPurchasePro.Name = "regBySmsPro";
            this.btnPurchasePro.Text = "regBySmsPro";
            this.btnPurchasePro.Image = PictureType.BtnPurchase;
            this.btnPurchasePro.ImageDown = PictureType.BtnPurchasePuched;
            this.btnPurchasePro.Background = PictureType.Background;
            AddControl(this.head);
            AddControl(this.btnSkip);
            AddControl(this.menu);
            AddControl(this.btnPurchaseMounth);
            AddControl(this.btnPurchaseYear);
            AddControl(this.btnPurchasePro);

        }
        #endregion
    }
}

/*
 * Screen that tells the user a newer version is on the site. It lists the product name with the
 * running version, a message carrying the site version, and two buttons. Download opens the stored
 * link, sends the log file and exits the application, while Skip slides back to the previous
 * screen. It only reads the version settings filled in at startup.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Helpers;
 
namespace Catalog.View
{
    /// <summary>
    /// Форма об'явления о выходе новой версии приложения
    /// </summary>
    public class UpdateForm : Controls.DrivingCanvas
    {

        private Controls.Header head;
        private Controls.ListMemo memoAbout;
        private Controls.ListMemo memoUpdate;
        private Controls.ListButton btnSite;
        private Controls.ListButton btnSkip;
        private Controls.ScrollingList menu;


        /// <summary>
        /// Инициализация контролов
        /// </summary>
        private void InitializeComponent()
        {
            this.head = new Controls.Header(this.Canvas.Parent);
            this.head.Name = "Update";

            string t;
            t = l10n.GetString("prodName");
            t += "\n";
            t += SettingManager.Version;

            this.memoAbout = new Controls.ListMemo();
            this.memoAbout.Text = t;
            this.memoAbout.Image = SkinManager.GetPicture(Controls.PictureType.Icon);

            this.memoUpdate = new Controls.ListMemo();
            this.memoUpdate.Text = string.Format(l10n.GetString("memoUpdate"), SettingManager.VersionOnSite);

            this.btnSite = new Controls.ListButton();
            this.btnSite.Name = "Download";

            this.btnSkip = new Controls.ListButton();
            this.btnSkip.Name = "Skip";

            this.menu = new Controls.ScrollingList(this.Canvas.Parent, Controls.ControlsType.FormMenu);
            this.menu.Add(this.memoAbout);
            this.menu.Add(this.memoUpdate);
            this.menu.Add(this.btnSite);
            this.menu.Add(this.btnSkip);

            this.AddControl(this.head);
            this.AddControl(this.menu);
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="canvas"></param>
        public UpdateForm(PictureBox canvas)
        {
            // Canvas is set before InitializeComponent, because the header and the list are
            // created on the canvas's parent.
            this.Canvas = canvas;
            this.InitializeComponent();
            btnSite.onClick = new Controls.ActionDelegate(GoToSite);
            btnSkip.onClick = new Controls.ActionDelegate(Skip);
        }


        /// <summary>
        /// При пропуске обновления
        /// </summary>
        /// <param name="sender"></param>
        private void Skip(Object sender)
        {
            Controls.SlideController.SlideBack();
        }

        /// <summary>
        /// Перейти на сайт
        /// </summary>
        /// <param name="sender"></param>
        private void GoToSite(Object sender)
        {
            // The link is the one saved at startup from the site's version answer.
            Process.Start(SettingManager.LinkOnNewVersion, "");
            Helpers.Loger.SendLogFile();
            Application.Exit();
        }


        /// <summary>
        /// Обновление данных на форме
        /// </summary>
        public override void LoadSettings()
        {
        }
    }
}

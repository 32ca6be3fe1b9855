/*
 * Shows a preview screen for the content item in SettingManager.SelectedContent, which is either a
 * Theme or a Catalog.Model.Program. LoadSettings fills the info text and buttons from that item
 * and starts a background thread that fetches the preview image. The apply button either applies a
 * theme already on the device or, after a registration check, downloads the item and then applies
 * the theme or starts the downloaded cab. The delete button removes the local file and its cached
 * preview image. SelectedContent must be set before LoadSettings runs, and the preview thread it
 * starts is the one aborted by Dispose and ClickAplay.
 */
#region using directives
using System;
using System.Windows.Forms;
using System.Drawing;
using Controls;
using Helpers;
using Catalog.Model;
using System.Drawing.Imaging;
using System.Resources;
using System.IO;
using System.Threading;
using System.Diagnostics;
#endregion

namespace Catalog.View
{
    public class ContentPreviewForm : DrivingCanvas
    {
        #region Private Variables

        Header head;
        ScrollingList menu;
        ListImage imgPreview;
        ListButton btnAplay;
        ListButton btnDel;
        ListMemo info;
        /// <summary>
        /// Background thread running DownloadPreview; a new one is created on each LoadSettings
        /// call, and it is aborted in Dispose and before a download starts.
        /// </summary>
        Thread workingThread;
        #endregion

        #region Overloads Methods

        /// <summary>
        /// Builds the header and the scrolling menu; only the preview image and apply button are
        /// added at construction, while the info memo and delete button are appended in
        /// LoadSettings once the selected item is known.
        /// </summary>
        private void InitializeComponent()
        {
            head = new Header(Canvas.Parent);
            head.Name = "Preview";
            imgPreview = new ListImage();
            btnAplay = new ListButton();
            btnAplay.Name = "Aplay";
            btnDel = new ListButton();
            btnDel.Name = "Delete";
            info = new ListMemo();
            menu = new ScrollingList(Canvas.Parent, ControlsType.FormMenu);
            menu.Add(imgPreview);
            menu.Add(btnAplay);
            AddControl(head);
            AddControl(menu);
            AddControl(PublicControls.BtnClose);
            AddControl(PublicControls.BtnBack);
        }
        /// <summary>
        /// Aborts the preview thread first, then lets the base class release the controls.
        /// </summary>
        public override void Dispose()
        {
            workingThread.Abort();
            base.Dispose();
        }
        #endregion

        #region Events

        void ClickDeleteTheme(object sender)
        {
            try
            {
                // Asks for confirmation with No as the default button; answering No returns before
                // anything is deleted and without sliding back.
                if (MessageBox.Show(l10n.GetString("delQuestion") + SettingManager.SelectedContent.Name + "?",
                    l10n.GetString("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;

                Loger.WriteToLog("ClickDeleteTheme");

                // The cached preview image is named after the content hash, so a missing hash is
                // computed from the local file before the image path is built.
                if(string.IsNullOrEmpty(SettingManager.SelectedContent.Hash))
                    SettingManager.SelectedContent.Hash = SystemManager.CalculateHash(SettingManager.SelectedContent.Path);

                Loger.WriteToLog("DeleteTheme = " + SettingManager.SelectedContent.Name + " (" + SettingManager.SelectedContent.Hash + ")");

                string pathImage = SystemManager.GetProgrammPath() + @"\Image\" + SettingManager.SelectedContent.Hash + ".jpg";

                // Both deletes sit inside the try, so a failure is logged and the form still
                // slides back below.
                File.Delete(SettingManager.SelectedContent.Path);
                File.Delete(pathImage);
            }
            catch(Exception ex)
            {
                Loger.WriteToLog(ex);
            }
            SlideController.SlideBack();
        }

        void ClickAplay(object sender)
        {
            Loger.WriteToLog("AplayTheme = " + SettingManager.SelectedContent.Name + " (" + SettingManager.SelectedContent.Hash + ")");
            // Theme content marked isSystem is already on the device and is applied straight from
            // its path; any other item must be downloaded first.
            if (SettingManager.SelectedContent.isSystem &&
                SettingManager.SelectedContent.GetType() == typeof(Theme))
            {
                PublicControls.WaitForm.Update(true, "aplayTheme", "", "");
                SlideController.SlideTo(FormType.WaitForm, Direction.Right);
                AplayTheme(SettingManager.SelectedContent.Path);
                // After applying, navigation returns to the start screen and the application
                // minimizes.
                SlideController.SlideBackToStart();
                SlideController.Minimize();
            }
            else
            {
                // Paid content whose hash is not registered goes to the nag screen instead of
                // downloading.
                if (!SettingManager.SelectedContent.IsFree && !WebProvider.IsRegistred(SettingManager.SelectedContent.Hash))
                {
                    SlideController.SlideTo(FormType.NagScreenForm, Direction.Right);
                    return;
                }
                PublicControls.WaitForm.Update(true, "Downloading", "", "");
                SlideController.SlideTo(FormType.WaitForm, Direction.Right);
                
                // Stops the preview loader before the download, which then runs synchronously in
                // this call.
                workingThread.Abort();
                StartDownloadNewContent();
            }
        }
        #endregion

        #region Methods

        public static void StartDownloadNewContent()
        {
            try
            {
                if (SettingManager.SelectedContent.GetType() == typeof(Theme))
                {
                    Theme file = (Theme)SettingManager.SelectedContent;
                    string path = @"\My Documents\Themes\"+GetLocalFileName(file.Name)+".tsk";
                    string storage = SystemManager.GetStorageCard();
                    if (!string.IsNullOrEmpty(storage))
                    {
                        path = storage + @"\" + path;
                    }
                    // The returned URL overwrites file.Path, so after this call Path holds the
                    // remote address rather than a local file.
                    file.Path = WebProvider.SendPost("http://www.themes-catalog.example/get_path.php", "name=" + file.Name + "&hash=" + file.Hash);
                    if (string.IsNullOrEmpty(file.Path) || file.Path.IndexOf("http://") != 0)
                        throw new Exception("Path not get");

                    if (WebProvider.DownloadFile(file.Path, path, file.Hash))
                    {
                        PublicControls.WaitForm.Update(true, "aplayTheme", "", "");
                        AplayTheme(path);
                        SlideController.SlideBackToStart();
                        SlideController.Minimize();
                    }
                    else
                    {
                        PublicControls.WaitForm.Update(false, "internetError", "", "Back");
                    }
                }
                else
                {
                    Catalog.Model.Program file = (Catalog.Model.Program)SettingManager.SelectedContent;
                    string path = @"\My Documents\" + GetLocalFileName(file.Name) + ".cab";
                    string storage = SystemManager.GetStorageCard();
                    if (!string.IsNullOrEmpty(storage))
                    {
                        path = storage + @"\" + path;
                    }
                    file.Path = WebProvider.SendPost("http://www.themes-catalog.example/get_path_prog.php", "name=" + file.Name + "&hash=" + file.Hash);
                    if (string.IsNullOrEmpty(file.Path) || file.Path.IndexOf("http://") != 0)
                        throw new Exception("Path not get");

                    if (WebProvider.DownloadFile(file.Path, path, file.Hash))
                    {
                        // Opening the .cab hands installation to the system; this form then slides
                        // back one step instead of minimizing.
                        Process.Start(path, "");

                        SlideController.SlideBack();
                    }
                    else
                    {
                        PublicControls.WaitForm.Update(false, "internetError", "", "Back");
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteToLog(ex);
                PublicControls.WaitForm.Update(false, "programError", "", "Back");
            }
        }
        /// <summary>
        /// Reduces the content name to its last path segment, so a name like a\b\c yields c; an
        /// empty result or one containing invalid path characters throws, which
        /// StartDownloadNewContent reports as a program error.
        /// </summary>
        private static string GetLocalFileName(string name)
        {
            string fileName = Path.GetFileName(name);
            if (string.IsNullOrEmpty(fileName) || fileName.IndexOfAny(Path.InvalidPathChars) >= 0)
                throw new Exception("Path not get");
            return fileName;
        }
        /// <summary>
        /// Applies the theme file through ContentManager and, on success, switches the wait form to
        /// the done message with a Back button; errors propagate to the caller.
        /// </summary>
        public static void AplayTheme(string path)
        {
            Loger.WriteToLog("AplayTheme = " + path);
            try
            {
                ContentManager.AplayTheme(path);
                PublicControls.WaitForm.Update(false, "aplayThemeDone", "", "Back");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs on the background thread. It asks ContentManager for the preview image, tries a
        /// second time if the first call returns null, and clears the wait flag whether or not an
        /// image was obtained.
        /// </summary>
        void DownloadPreview()
        {
            try
            {
                imgPreview.PreviewImage = ContentManager.GetContentPreview(SettingManager.SelectedContent, ContentIconType.preview);

                if (imgPreview.PreviewImage == null)
                    imgPreview.PreviewImage = ContentManager.GetContentPreview(SettingManager.SelectedContent, ContentIconType.preview);

                imgPreview.IsWait = false;
            }
            catch (Exception ex)
            {
                Loger.WriteToLog(ex);
                imgPreview.IsWait = false;
            }
        } 
        #endregion

        #region Visibled Methods

        /// <summary>
        /// Themes get an Aplay label and programs a Setup label. The info text is built from
        /// localized labels plus the item's name, resolution, group and description, skipping empty
        /// fields; group and description are themselves used as localization keys.
        /// </summary>
        public override void LoadSettings()
        {
            if (SettingManager.SelectedContent.GetType() == typeof(Theme))
                btnAplay.Name = "Aplay";
            else
                btnAplay.Name = "Setup";
            info.Text = l10n.GetString("Name") + SettingManager.SelectedContent.Name;
            if (!string.IsNullOrEmpty(SettingManager.SelectedContent.Resoltion))
                info.Text += "\n" + l10n.GetString("Res") + SettingManager.SelectedContent.Resoltion;
            if (!string.IsNullOrEmpty(SettingManager.SelectedContent.Groop))
                info.Text += "\n" + l10n.GetString("Groop") + l10n.GetString(SettingManager.SelectedContent.Groop);
            if (!string.IsNullOrEmpty(SettingManager.SelectedContent.Description))
                info.Text += "\n" + l10n.GetString(SettingManager.SelectedContent.Description);
            menu.Add(info);
            // Only content marked isSystem gets a delete button.
            if (SettingManager.SelectedContent.isSystem)
            {
                menu.Add(btnDel);
            }
            imgPreview.Name = SettingManager.SelectedContent.Name;
            // The preview is fetched off the UI thread so the form can show while imgPreview
            // waits; IsBackground keeps this thread from holding the process open.
            workingThread = new Thread(new ThreadStart(DownloadPreview));
            workingThread.IsBackground = true;
            workingThread.Start(); 
        } 
        #endregion

        /// <summary>
        /// The canvas must already have a parent Form, since it is cast to Form and maximized;
        /// handlers are attached after InitializeComponent has created the buttons.
        /// </summary>
        public ContentPreviewForm(PictureBox canvas)
        {
            Canvas = canvas;
            ((Form)Canvas.Parent).WindowState = FormWindowState.Maximized;
            InitializeComponent();
            btnAplay.onClick = new ActionDelegate(this.ClickAplay);
            btnDel.onClick = new ActionDelegate(this.ClickDeleteTheme);
        }
    }
}

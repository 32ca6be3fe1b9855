/*
 * Screen listing downloadable programs. LoadSettings starts a background thread that loads the
 * program list from the site, adds each program to one preview list and then fills in their icons.
 * If loading fails, the list shows a missing-connection title and a retry button that restarts the
 * download. Choosing a program stores it as the selected content and slides to the preview screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using H = Helpers;
using Catalog.Model;
using Controls;
 
namespace Catalog.View
{
    /// <summary>
    /// Форма со списком Программ
    /// </summary>
    public class ProgramsForm : DrivingCanvas
    {
        #region Поля
        private Controls.Header head;
        private Controls.ScrollingList menu;
        private Controls.ListButton repeatBtn;
        private Controls.ListPreview programsPrev;
        private System.Threading.Thread workingThread;
        #endregion

        /// <summary>
        /// Инициализация контролов
        /// </summary>
        private void InitializeComponent()
        {
            this.head = new Controls.Header(this.Canvas.Parent);
            this.head.Name = "prodName";

            this.repeatBtn = new Controls.ListButton();
            this.repeatBtn.Name = "repReq";

            this.programsPrev = new Controls.ListPreview();

            this.menu = new Controls.ScrollingList(this.Canvas.Parent, ControlsType.FormMenu);
            this.menu.Add(this.programsPrev);

            this.AddControl(head);
            this.AddControl(menu);
            this.AddControl(Controls.PublicControls.BtnClose);
            this.AddControl(Controls.PublicControls.BtnBack);
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="canvas"></param>
        public ProgramsForm(PictureBox canvas)
        {
            Canvas = canvas;
            ((Form)Canvas.Parent).WindowState = FormWindowState.Maximized;
            InitializeComponent();
            programsPrev.onClick = new Controls.ActionDelegate(onClick);
            repeatBtn.onClick = new Controls.ActionDelegate(onRepeat);
        }

        /// <summary>
        /// The previous download is aborted and waited for before a new one starts, so only one
        /// thread fills the list.
        /// </summary>
        void onRepeat(object sender)
        {
            workingThread.Abort();
            workingThread.Join();
            workingThread = new System.Threading.Thread(DownloadWebPrograms);
            workingThread.IsBackground = true;
            workingThread.Start();
        }


        void onClick(Object sender)
        {
            workingThread.Abort();
            // The sender is the program of the pressed item; storing it lets the preview screen
            // read it from SettingManager.
            H.SettingManager.SelectedContent = (Catalog.Model.Program)sender;
            H.Loger.WriteToLog("SelectedProg = " + H.SettingManager.SelectedContent.Name + " (" + H.SettingManager.SelectedContent.Hash + ")");
            SlideController.SlideTo(Controls.FormType.ContentPreviewForm, Direction.Right);
        }


        /// <summary>
        /// Отображение программ с сайта
        /// </summary>
        private void DownloadWebPrograms()
        {
            try
            {
                // The retry button is removed first, so it appears only after a failed load.
                menu.Remove(repeatBtn);
                programsPrev.Name = H.l10n.GetString("loadProg");
                if (ContentManager.LoadPrograms())
                {
                    List<String> classes = ContentManager.GetThemeGroops();
                    List<Catalog.Model.Program> programs = ContentManager.GetProgramsGroop();
                    programsPrev.Name = "Programs";
                    // Programs are added before any preview is fetched, so the names show first
                    // and each icon replaces its waiting state as it loads.
                    foreach (Catalog.Model.Program program in programs)
                        programsPrev.Add(program);
                    foreach (Controls.PreviewItem itm in programsPrev.Items)
                    {
                        itm.PrevImg = ContentManager.GetContentPreview(((Catalog.Model.Program)itm.Tag), ContentIconType.icon, programsPrev.ImgWidth);
                        itm.IsWait = false;
                    }
                    programsPrev.IsWait = false;
                }
                else
                {
                    programsPrev.Name = "internetMising";
                    menu.Add(repeatBtn);                    
                }
            }
            catch(Exception ex)
            {
                H.Loger.WriteToLog(ex);
            }
        }




        /// <summary>
        /// Обновление данных на форме
        /// </summary>
        public override void LoadSettings()
        {
            Cursor.Current = Cursors.Default;
            this.workingThread = new System.Threading.Thread(DownloadWebPrograms);
            this.workingThread.IsBackground = true;
            this.workingThread.Start();
        }
    }
}

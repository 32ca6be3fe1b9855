/*
 * Main theme screen. It lists theme files found on the device and memory card, then adds the
 * online catalogue either as a list of groups or as one group split into pages of 50, with a
 * checkbox for the resolution filter. Loading runs on one background thread kept in workingThread.
 * Each reload handler aborts and joins that thread, removes the previous web controls from the
 * menu and starts a new download, so two loads never fill the menu at once. lst records every
 * control added for the web part, so the next load can remove exactly those; the page and the
 * selected group live in SettingManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Catalog.Model;
using Controls;
using Helpers;
 
namespace Catalog.View
{
    /// <summary>
    /// Реализует "костыль" при создании канвы для тем.
    /// </summary>
    public class ThemesForm : DrivingCanvas
    {
        public ThemesForm(PictureBox canvas)
        {
            this.Canvas = canvas;
            ((Form)Canvas.Parent).WindowState = FormWindowState.Maximized;
            // InitializeComponent needs Canvas already set, since the header and the menu are
            // created on its parent.
            InitializeComponent();

            // searchBtn is listed in lst from the start, so the first reload removes it from the
            // menu together with the other web controls.
            lst.Add(searchBtn);
            systemThemes.onClick = new ActionDelegate(onSelectTheme);
            nextBtn.onClick = new ActionDelegate(onClickNext);
            prevBtn.onClick = new ActionDelegate(onClickPrev);
            resFilter.onChange = new ActionDelegate(onChangeFilter);
            searchBtn.onClick = new ActionDelegate(onSearch);
            autochangeBtn.onClick = new Controls.ActionDelegate(onChangeTime);
            listBtn.onClick = new ActionDelegate(onGoToList);
        }

        /// <summary>
        /// Перейти к списку групп тем
        /// </summary>
        /// <param name="sender"></param>
        void onGoToList(object sender)
        {
            // An empty group makes the next load show the list of groups instead of one group's
            // themes.
            SettingManager.SelectedGroop = "";
            SettingManager.Page = 1;
            onSearch(sender);
        }
        /// <summary>
        /// Перейти в меню настройки времени автосмены
        /// </summary>
        /// <param name="sender"></param>
        void onChangeTime(object sender)
        {
            // The worker is stopped and waited for before the screen changes, so it does not keep
            // adding to this menu in the background.
            workingThread.Abort();
            workingThread.Join();
            SettingManager.SelectedContent = null;
            SlideController.SlideTo(Controls.FormType.TimeForm, Direction.Right);
        }

        /// <summary>
        /// Поиск тем
        /// </summary>
        /// <param name="sender"></param>
        void onSearch(object sender)
        {
            workingThread.Abort();
            workingThread.Join();
            // The filter, the page buttons and everything recorded in lst are removed before the
            // new thread starts, so the new load builds the web part from scratch.
            menu.Remove(resFilter);
            menu.Remove(nextBtn);
            menu.Remove(prevBtn);
            foreach (IScrollComponent cntrl in lst) menu.Remove(cntrl);
            lst.Clear();
            workingThread = new Thread(DownloadWebThemes);
            workingThread.IsBackground = true;
            workingThread.Start();
        }
        /// <summary>
        /// Перейти на следующую страницу
        /// </summary>
        /// <param name="sender"></param>
        void onClickNext(object sender)
        {
            workingThread.Abort();
            workingThread.Join();
            menu.Remove(resFilter);
            menu.Remove(nextBtn);
            menu.Remove(prevBtn);
            foreach (IScrollComponent cntrl in lst) menu.Remove(cntrl);        
            lst.Clear();
            // The selected group is kept; the page is only incremented here and is checked against
            // the theme count when the list is rebuilt.
            SettingManager.Page++;
            workingThread = new Thread(DownloadWebThemes);
            workingThread.IsBackground = true;
            workingThread.Start();
        }
        /// <summary>
        /// Перейти на предыдущую страницу
        /// </summary>
        /// <param name="sender"></param>
        void onClickPrev(object sender)
        {
            workingThread.Abort();
            workingThread.Join();
            menu.Remove(resFilter);
            menu.Remove(nextBtn);
            menu.Remove(prevBtn);
            foreach (IScrollComponent cntrl in lst) menu.Remove(cntrl);
            lst.Clear();
            // The previous-page button is only added for pages above 1, so the page stays at 1 or
            // more.
            SettingManager.Page--;
            workingThread = new Thread(DownloadWebThemes);
            workingThread.IsBackground = true;
            workingThread.Start();
        }
        /// <summary>
        /// Изменить состояние фильтра
        /// </summary>
        /// <param name="sender"></param>
        void onChangeFilter(object sender)
        {
            // The setting is written before the reload, so the new load uses the new filter, and
            // the list starts again on page 1.
            SettingManager.ResolutionFilter = resFilter.Checked;
            workingThread.Abort();
            workingThread.Join();
            menu.Remove(resFilter);
            menu.Remove(nextBtn);
            menu.Remove(prevBtn);
            foreach (IScrollComponent cntrl in lst) menu.Remove(cntrl);        
            lst.Clear();
            SettingManager.Page = 1;
            workingThread = new Thread(DownloadWebThemes);
            workingThread.IsBackground = true;
            workingThread.Start();
        }

        /// <summary>
        /// Выбрана тема
        /// </summary>
        /// <param name="sender"></param>
        void onSelectTheme(Object sender)
        {
            workingThread.Abort();
            workingThread.Join();
            SettingManager.SelectedContent = (Theme)sender;
            // Themes found on the device are applied through UpdateTheme before the preview screen
            // opens; catalogue themes go straight to the preview.
            if (SettingManager.SelectedContent.isSystem)
            {
                ContentManager.UpdateTheme((Theme)SettingManager.SelectedContent);
            }
            Loger.WriteToLog("SelectedTheme = " + SettingManager.SelectedContent.Name + " (" + SettingManager.SelectedContent.Hash + ")");
            SlideController.SlideTo(Controls.FormType.ContentPreviewForm, Direction.Right);
        }

        /// <summary>
        /// Спиок контроллов для хранения значений скроллинга
        /// </summary>
        List<IScrollComponent> lst = new List<IScrollComponent>();

        /// <summary>
        /// Отображение тем с сайта
        /// </summary>
        private void DownloadWebThemes()
        {
            // Runs on workingThread. Any exception is only logged, and the menu stays as far as it
            // was built.
            try
            {
                foreach (IScrollComponent cntrl in lst) menu.Remove(cntrl);            
                lst.Clear();
                // The status entry is created once and reused. Removing it before adding it keeps
                // a single copy at the end of the menu.
                if (tmpTheme == null)
                    tmpTheme = new Controls.ListPreview();
                tmpTheme.Name = "loadWeb";
                menu.Remove(tmpTheme);
                menu.Add(tmpTheme);
                // A false result from the catalogue load leads to the retry branch at the end.
                if (ContentManager.LoadThemes())
                { //Если темы загружены с сайта
                    tmpTheme.Name = "Web";
                    tmpTheme.IsWait = false;
                    menu.Add(resFilter);
                    lst.Add(resFilter);
                    // A selected group shows that group's themes page by page; an empty one lists
                    // all groups.
                    if (SettingManager.SelectedGroop != "")
                    {
                        menu.Add(listBtn);
                        lst.Add(listBtn);
                        //Если в меню выбрана группа тем
                        int resPos = 0, resPage = 1;
                        List<Theme> Themes = ContentManager.GetThemeGroop(SettingManager.SelectedGroop);
                        Boolean secondPage = false;
                        //разбивка на страницы
                        Controls.ListPreview ctrl = new Controls.ListPreview();
                        ctrl.Name = SettingManager.SelectedGroop;
                        ctrl.onClick = new ActionDelegate(onSelectTheme);
                        foreach (Theme th in Themes)
                        {
                            // resPos counts themes on the current page and resPage is the page
                            // they fall on; only themes whose page equals SettingManager.Page go
                            // into ctrl. With 120 themes and Page 2, themes 1–50 are skipped and
                            // resPage becomes 2 at the 50th. Themes 51–100 are added, at the 100th
                            // resPage becomes 3 with resPos 0, and the 101st sets resPos to 1, so
                            // the loop breaks.
                            resPos++;
                            if (resPage == SettingManager.Page)
                            {
                                ctrl.Add(th);
                                secondPage = true;
                            }
                            if (resPos >= 50)
                            {
                                resPos = 0;
                                resPage++;
                            }
                            if (resPage > SettingManager.Page && resPos > 0)
                                break;
                        }
                        // The group list is added only when the requested page received at least
                        // one theme; a page past the end shows just the navigation buttons.
                        if (secondPage)
                        {
                            lst.Add(ctrl);
                            menu.Add(ctrl);
                        }

                        if (SettingManager.Page > 1)
                        {
                            lst.Add(prevBtn);
                            menu.Add(prevBtn);
                        }
                        // A next page exists only when the loop stopped on a theme beyond this
                        // page. With exactly 100 themes and Page 2, the loop ends with resPage 3
                        // but resPos 0, so no next button appears.
                        if (resPage > SettingManager.Page && resPos > 0)
                        {
                            lst.Add(nextBtn);
                            menu.Add(nextBtn);
                        }
                        // Previews are fetched after the controls are in the menu, so names appear
                        // first and each icon replaces its waiting state as it arrives. Only
                        // entries in lst whose type is exactly ListPreview are filled.
                        foreach (IScrollComponent cntrl in lst)
                        {
                            if (cntrl.GetType() == typeof(Controls.ListPreview))
                            {
                                foreach (Controls.PreviewItem itm in ((Controls.ListPreview)cntrl).Items)
                                {
                                    itm.PrevImg = ContentManager.GetContentPreview(((Theme)itm.Tag), ContentIconType.icon, systemThemes.ImgWidth);
                                    itm.IsWait = false;
                                }
                                ((Controls.ListPreview)cntrl).IsWait = false;
                            }
                        }
                    }
                    else
                    {// Если группа тем не установлена выводим все группы
                        List<string> Groop = ContentManager.GetThemeGroops();
                        foreach (string key in Groop)
                        {
                            // Groups with no themes get no button; the button's value shows how
                            // many themes the group holds.
                            int count = ContentManager.GetThemeGroop(key).Count;
                            if (count > 0)
                            {
                                Controls.ListButton bt = new Controls.ListButton();
                                bt.Name = key;
                                bt.Value = count.ToString();
                                bt.onClick = new ActionDelegate(onChangeGroop);
                                lst.Add(bt);
                                menu.Add(bt);
                            }
                        }
                    }
                }
                else
                {
                    // On failure the status entry reports the missing connection, and searchBtn is
                    // re-added with a retry label; its click runs onSearch.
                    tmpTheme.Name = "internetMising";
                    searchBtn.Name = "repReq";
                    menu.Add(searchBtn);
                    lst.Add(searchBtn);
                }
            }
            catch(Exception ex)
            {
                Loger.WriteToLog(ex);
            }
        }
        /// <summary>
        /// изменить группу тем
        /// </summary>
        /// <param name="sender"></param>
        void onChangeGroop(object sender)
        {
            SettingManager.Page = 1;
            // The group is taken from the pressed button's Name, which was set to the group key
            // when the button was made.
            SettingManager.SelectedGroop = ((Controls.ListButton)sender).Name;
            onSearch(sender);
        }
        
        
        /// <summary>
        /// Отображение всех тем найденных на планшете
        /// </summary>
        private void SearchSystemThemes()
        {
            try
            {
                // The device list is cleared first, so repeated calls do not duplicate entries.
                systemThemes.ClearList();
                systemThemes.IsWait = true;
                string fld = SystemManager.GetMyDocumentsPath();
                SearchFolderToThemes(fld);
                SearchFolderToThemes(fld + "\\Themes");
                SearchFolderToThemes("\\Windows");
                string MemoryCard = SystemManager.GetStorageCard();
                if (!string.IsNullOrEmpty(MemoryCard))
                {
                    // The memory card path is joined directly with the My Documents path, so the
                    // same relative Themes folder is searched on the card. Without a card this
                    // step is skipped.
                    SearchFolderToThemes(MemoryCard + fld + "\\Themes");
                }
                foreach (Controls.PreviewItem itm in systemThemes.Items)
                {
                    // Previews are loaded only after every folder was scanned, one item at a time.
                    itm.PrevImg = ContentManager.GetContentPreview(((Theme)itm.Tag), ContentIconType.icon, systemThemes.ImgWidth);
                    itm.IsWait = false;
                }
                systemThemes.IsWait = false;
            }
            catch(Exception ex)
            {
                Loger.WriteToLog(ex);
            }
        }

        /// <summary>
        /// Рекурсивный поиск тем
        /// </summary>
        /// <param name="path"></param>
        private void SearchFolderToThemes(string path)
        {
            // A missing folder adds nothing. Only .tsk files directly in this folder are read, and
            // each becomes a theme marked as system, named by its file name without extension.
            if (Directory.Exists(path))
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                FileInfo[] arrFI = dir.GetFiles("*.tsk");
                
                foreach (FileInfo fi in arrFI)
                {
                    Theme cont = new Theme();
                    cont.isSystem = true;
                    cont.Name = Path.GetFileNameWithoutExtension(fi.Name);
                    cont.Path = fi.FullName;
                    Controls.PreviewItem itm = new Controls.PreviewItem();
                    itm.Tag = cont;
                    itm.Name = cont.Name;
                    systemThemes.Add(itm);
                }
            }
        }
        /// <summary>
        /// Поиск тем
        /// </summary>
        private void SearchThemes()
        {
            SearchSystemThemes();
            // The catalogue is shown straight away only if it was loaded before; otherwise the
            // user presses searchBtn to start the first download.
            if (ContentManager.ThemesIsLoaded)
                DownloadWebThemes();
            else
                menu.Add(searchBtn);
        }

        /// <summary>
        /// Обновление данных
        /// </summary>
        public override void LoadSettings()
        {
            Cursor.Current = Cursors.Default;
            // The checkbox is set from the stored filter before the worker starts.
            resFilter.Checked = SettingManager.ResolutionFilter;
            workingThread = new Thread(SearchThemes);
            workingThread.IsBackground = true;
            workingThread.Start();
        }
        
        #region Поля
        /// <summary>
        /// Status entry for the web part: its name shows loading, the catalogue title or the
        /// missing connection.
        /// </summary>
        private Controls.ListPreview tmpTheme = null;
        /// <summary>
        /// Only one worker is kept; the handlers replace it after stopping the previous one.
        /// </summary>
        private Thread workingThread = null;
        private Controls.Header head;
        private Controls.ScrollingList menu;
        private Controls.ListButton listBtn;
        private Controls.ListButton prevBtn;
        private Controls.ListButton nextBtn;
        private Controls.ListButton searchBtn;
        private Controls.ListButton autochangeBtn;
        private Controls.ListCheckBox resFilter;
        private Controls.ListPreview systemThemes;
        #endregion

        /// <summary>
        /// The menu starts with the rotation button and the device themes, and web entries are
        /// always appended after them.
        /// </summary>
        private void InitializeComponent()
        {
            this.head = new Controls.Header(this.Canvas.Parent);
            this.head.Name = "prodName";

            this.nextBtn = new Controls.ListButton();
            this.nextBtn.Name = "nextPage";

            this.prevBtn = new Controls.ListButton();
            this.prevBtn.Name = "prevPage";

            this.listBtn = new Controls.ListButton();
            this.listBtn.Name = "List";

            this.autochangeBtn = new Controls.ListButton();
            this.autochangeBtn.Name = "Rotation";

            this.searchBtn = new Controls.ListButton();
            this.searchBtn.Name = "loadWeb";

            this.systemThemes = new Controls.ListPreview();
            this.systemThemes.Name = "sysThemes";

            this.resFilter = new Controls.ListCheckBox();
            this.resFilter.Name = string.Format(l10n.GetString("showOnly"), ScreenManager.DeviceResolutionName);

            this.menu = new Controls.ScrollingList(this.Canvas.Parent, Controls.ControlsType.FormMenu);
            this.menu.Add(this.autochangeBtn);
            this.menu.Add(this.systemThemes);

            this.AddControl(head);
            this.AddControl(menu);
            this.AddControl(Controls.PublicControls.BtnClose);
            this.AddControl(Controls.PublicControls.BtnBack);
        }
    }
}

/*
 * Builds the catalog's start screen: a content list with Themes and Programs buttons, and a
 * settings menu with a Language button and a vibration check box. Choosing Themes or Programs
 * records the choice in SettingManager.ThemsStartPage and slides down to that form. Language
 * slides right to the language form, and the check box writes its state to
 * SettingManager.ViboEffect. LoadSettings copies the saved vibration and language values back into
 * the controls.
 */
#region using directives
using System.Windows.Forms;
using Controls;
using Helpers;
using Catalog.Model;
#endregion

namespace Catalog.View
{
    public class MainForm : DrivingCanvas
    {
        #region Private Variables
        
        Header head;
        ScrollingList contentList;
        ListButton btnThemes;
        ListButton btnPrograms;

        ListButton btnLang;
        ListCheckBox chVibro;
        ScrollingList menu;
        #endregion

        /// <summary>
        /// The canvas needs a parent Form; delegates are wired only after InitializeComponent has
        /// created the controls.
        /// </summary>
        public MainForm(PictureBox canvas)
        {
            Canvas = canvas;
            ((Form)Canvas.Parent).WindowState = FormWindowState.Maximized;
            InitializeComponent();
            
            btnThemes.onClick = new ActionDelegate(this.GoToThemes);
            btnPrograms.onClick = new ActionDelegate(this.GoToPrograms);
            
            chVibro.onChange = new ActionDelegate(this.SaveState);
            btnLang.onClick = new ActionDelegate(this.GoToLanguage);
        }

        #region Events

        void GoToPrograms(object sender)
        {
            SettingManager.ThemsStartPage = false;
            SlideController.SlideTo(FormType.ProgramsForm, Direction.Down);
        }
        void GoToThemes(object sender)
        {
            SettingManager.ThemsStartPage = true;
            SlideController.SlideTo(FormType.ThemesForm, Direction.Down);
        }
        void GoToAbout(object sender)
        {
            SlideController.SlideTo(FormType.AboutForm, Direction.Right);
        }
        void GoToProgrammSettings(object sender)
        {
            SlideController.SlideTo(FormType.ProgrammSettingsForm, Direction.Right);
        }
        void GoToLanguage(object sender)
        {
            SlideController.SlideTo(FormType.LanguageForm, Direction.Right);
        }
        void SaveState(object sender)
        {
            // Called on every change of the check box, so the setting is saved immediately with no
            // separate confirm step.
            SettingManager.ViboEffect =chVibro.Checked;
        }
        #endregion

        #region Visibled Methods
        public override void LoadSettings()
        {
            chVibro.Checked = SettingManager.ViboEffect;
            btnLang.Value = SettingManager.Language;
        }
        
        #endregion

        private void InitializeComponent()
        {
            head = new Header(Canvas.Parent);
            head.Name = "Catalog";

            btnThemes = new ListButton();
            btnThemes.Name = "Themes";
            btnThemes.Icon = PictureType.IconMini;

            btnPrograms = new ListButton();
            btnPrograms.Name = "Programs";
            btnPrograms.Icon = PictureType.ProgtamsIcon;
            
            contentList = new ScrollingList(Canvas.Parent,ControlsType.ContentList);            
            contentList.Add(btnThemes);
            contentList.Add(btnPrograms);

            btnLang = new ListButton();
            btnLang.Name = "Language";

            chVibro = new ListCheckBox();
            chVibro.Name = "Vibro";

            menu = new ScrollingList(Canvas.Parent, ControlsType.AlarmsFormMenu);
            menu.Add(btnLang);
            menu.Add(chVibro);

            AddControl(head);
            AddControl(contentList);
            AddControl(menu);
            AddControl(PublicControls.BtnClose);

        }
    }
}

/*
 * Creates the app's screens on one shared canvas. Init must run first, as it stores the canvas and
 * takes its parent as MainForm. CreateForm then builds the requested screen on that canvas and
 * returns it hidden.
 */
using System.Windows.Forms;
using Catalog.View;

namespace Controls
{
    public class FormFactory
    {
        #region Attributes
        static PictureBox _canvas;
        public static Form  MainForm;
        #endregion
        #region Methods
        /// <summary>
        /// The canvas's parent must be a Form, or the cast throws.
        /// </summary>
        public static void Init(PictureBox canvas)
        {
            _canvas = canvas;
            MainForm = (Form)_canvas.Parent;
        }

        public static DrivingCanvas CreateForm(FormType type)
        {
            return CreateForm(type, "");
        }

        /// <summary>
        /// Every call builds a new, hidden screen, except WaitForm, which returns the shared
        /// PublicControls.WaitForm instance after hiding it. Unknown types give null.
        /// </summary>
        public static DrivingCanvas CreateForm(FormType type, string parametr)
        {
            switch (type)
            {
                case FormType.MainForm:
                    Catalog.View.MainForm mainForm = new Catalog.View.MainForm(_canvas);
                    mainForm.Hide();
                    return mainForm;
                case FormType.ThemesForm :
                    ThemesForm themesForm = new ThemesForm(_canvas);
                    themesForm.Hide();
                    return themesForm;
                case FormType.ContentPreviewForm :
                    ContentPreviewForm contentPreviewForm = new ContentPreviewForm(_canvas);
                    contentPreviewForm.Hide();
                    return contentPreviewForm;
                case FormType.WaitForm:
                    WaitingForm waitingForm = PublicControls.WaitForm;
                    waitingForm.Hide();
                    return waitingForm;
                case FormType.UpdateForm:
                    UpdateForm updateForm = new UpdateForm(_canvas);
                    updateForm.Hide();
                    return updateForm;
                case FormType.NagScreenForm:
                    NagScreenForm nagScreenForm = new NagScreenForm(_canvas);
                    nagScreenForm.Hide();
                    return nagScreenForm;
                case FormType.ProgramsForm:
                    ProgramsForm programsForm = new ProgramsForm(_canvas);
                    programsForm.Hide();
                    return programsForm;
                case FormType.TimeForm:
                    TimeForm timeForm = new TimeForm(_canvas);
                    timeForm.Hide();
                    return timeForm;
                case FormType.LanguageForm:
                    LanguageForm languageForm = new LanguageForm(_canvas);
                    languageForm.Hide();
                    return languageForm;
                default:
                    return null;
            }
        }

        #endregion
    }
}

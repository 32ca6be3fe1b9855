/*
 * Acts as the hub that a controller drives to switch between the activation screens. Each public
 * Show method stores a FormType in newFormType and packs its arguments into parametrs, then uses
 * Invoke to run ShowNewForm on the thread that owns this form's handle. ShowNewForm builds or
 * reuses the target form, wires that form's events to handlers here, shows it, and then closes or
 * hides the form that was current. The handlers re-raise the child forms' actions as this class's
 * public events. Before raising an event, they copy any value the child produced (country, mail,
 * feedback text, restore parameter) into a field that a property exposes to subscribers.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Registration.View
{
    /// <summary>
    /// galreLin main form
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Call new form from new thread 
        /// </summary>
        private delegate void BackCall();
        /// <summary>
        /// Form types
        /// </summary>
        private enum FormType
        {
            /// <summary>
            /// The enum's default value, which newFormType holds until a Show method sets a real
            /// type.
            /// </summary>
            none = 0,// only initialized
            Main,
            About,
            Terms,
            MisingCountry,
            Country,
            Notify,
            Feedback,
            Restore
        };
        /// <summary>
        /// Call new from
        /// </summary>
        private BackCall startForm; 
        /// <summary>
        /// currentForm is the form on screen, and newForm is the one ShowNewForm is switching to.
        /// appForm is captured once by ApplicationForm and is never disposed by ShowNewForm.
        /// </summary>
        private Form currentForm;
        private Form newForm;
        private Form appForm;

        /// <summary>
        /// Parametrs for new form
        /// </summary>
        private object[] parametrs;
        /// <summary> 
        /// Type of new form
        /// </summary>
        private FormType newFormType;

        /// <summary>
        /// These are kept in fields because the handlers read properties from them after the user
        /// acts. _notifyForm is also reused across notifications.
        /// </summary>
        private CountryForm _countryForm;
        private RestoreForm _restoreForm;
        private NotifyForm _notifyForm;
        private FeedbackForm _feedback;

        
        public MainForm()
        {
            InitializeComponent();
            // Invoke needs a window handle, so creating it here lets the Show methods marshal to
            // this thread before the form has ever been shown.
            CreateHandle();
            startForm = new BackCall(ShowNewForm);
        }
 
        
        /// <summary>
        /// The handlers below raise these events on the UI thread. Subscribers read
        /// SelectedCountry, UserEmail, FeedbackText or RestoreParam when handling SelectCountry,
        /// SendFeedback or Restore.
        /// </summary>
        public event EventHandler<EventArgs> Back;
        public event EventHandler<EventArgs> Exit;
        public event EventHandler<EventArgs> ShowAbout;
        public event EventHandler<EventArgs> ChangeCountry;
        public event EventHandler<EventArgs> ShowTerms;
        public event EventHandler<EventArgs> SelectCountry;
        public event EventHandler<EventArgs> RepeatProcess;
        public event EventHandler<EventArgs> DoneProcess;
        public event EventHandler<EventArgs> Restore;
        public event EventHandler<EventArgs> StartRestore;
        public event EventHandler<EventArgs> StartRegistrate;
        public event EventHandler<EventArgs> ChangeAutorestore;
        public event EventHandler<EventArgs> SendFeedback;
        public event EventHandler<EventArgs> OnFeedback;


        /// <summary>
        /// These start empty, so the properties return "" rather than null until a child form
        /// reports a value.
        /// </summary>
        private string userMail = "";
        private string textFeedback = "";
        private string selCountry = "";
        private string restoreParameter = "";
        
        public string UserEmail
        {
            get { return userMail; }
        }

        public string FeedbackText
        {
            get { return textFeedback; }
        }

        public string SelectedCountry
        {
            get { return selCountry; }
        }
        public string RestoreParam
        {
            get { return restoreParameter; }
        }
         
        /// <summary>
        /// Show new form 
        /// </summary>
        private void ShowNewForm()
        {
            //stop progress
            if (_notifyForm != null)
            {
                // Switching to any non-notify form pushes a blank update with ImageType.Done into
                // the cached notify form. A wait state it showed therefore does not carry over
                // when that form is reused later.
                if (newFormType != FormType.Notify)
                {
                    _notifyForm.UpdateData("", "", ImageType.Done, "", "", "", false);
                }
            }
 
            switch (newFormType)
            {
                case FormType.Main://confirmation form
                    {
                        // Texts are looked up again on every confirmation, so each time the
                        // controls reflect whatever strings l10n returns at that moment.
                        btnReg.Text = Model.l10n.GetString("act") + "!";

                        menuActivate.Text = Model.l10n.GetString("act");
                        menuMenu.Text = Model.l10n.GetString("menu");
                        menuRestore.Text = Model.l10n.GetString("rstkey") + "..." ;
                        menuCountry.Text = Model.l10n.GetString("chcn") + "...";
                        menuTerms.Text = Model.l10n.GetString("terms") + "...";
                        menuAbout.Text = Model.l10n.GetString("about") + "...";
                        menuExit.Text = Model.l10n.GetString("close"); 
                        labelTax.Text = Model.l10n.GetString("tax");
                        labelCountry.Text = Model.l10n.GetString("coun") + ":";
                        linkLabelToTerms.Text = Model.l10n.GetString("terms");
                        labelTerms.Text = Model.l10n.GetString("pres");
                        labelOrderBySMS.Text = Model.l10n.GetString("prem");
                        labelBottom.Text = Model.l10n.GetString("pow");
                        Text = Model.l10n.GetString("activ");
                        menuAutorestore.Checked = (bool)parametrs[3];

                        labelName.Text = (string)parametrs[0];
                        labelPrice.Text = (string)parametrs[1];
                        linkLabelCountry.Text = (string)parametrs[2];
                        // In test mode, the bottom label turns red and shows the test string in
                        // place of the usual footer text.
                        if (Parametrs.TestMode)
                        {
                            labelBottom.ForeColor = Color.Red;
                            labelBottom.Text = Model.l10n.GetString("test");
                        }
                        else
                        {
                            labelBottom.ForeColor = Color.Gray;
                            labelBottom.Text = Model.l10n.GetString("pow");
                        }
                        // For Main, the target is this form itself, which the checks after the
                        // switch treat specially.
                        newForm = this;
                        break;
                    }
                    
                case FormType.Notify://notify form
                    {
                        // The form is created once and its handlers are attached only then, so
                        // repeated notifications reuse it without adding duplicate subscriptions.
                        if (_notifyForm == null)
                        {
                            _notifyForm = new NotifyForm();
                            _notifyForm.DoneProcess += new EventHandler<EventArgs>(_notifyForm_DoneProcess);
                            _notifyForm.Back += new EventHandler<EventArgs>(_notifyForm_Back);
                        }
                        // This passes the whole seven-item array from ShowNotifyForm: productName,
                        // head, img, shortName, description, notify and repeat.
                        _notifyForm.UpdateData(parametrs);
                        newForm = _notifyForm;
                        break;
                    }
                case FormType.MisingCountry://missing country form
                    {
                        MissingCountryForm misingForm = new MissingCountryForm((string)parametrs[0],
                             (string)parametrs[1],
                             (string)parametrs[2],
                             (string)parametrs[3],
                            (bool)parametrs[4]);
                        // Closing maps to DoneProcess and the country choice maps to
                        // ChangeCountry, so this screen can end the process or lead to the country
                        // list.
                        misingForm.CloseApp += new EventHandler(missingForm_Closed);
                        misingForm.ChangeCountry += new EventHandler(missingForm_ChangeCountry);
                        newForm = misingForm;
                        break;
                    }
                case FormType.About://about form
                    {
                        // About, Terms and Country all use about_onBack, which raises Back.
                        AboutForm abForm = new AboutForm();
                        abForm.onBack += new EventHandler(about_onBack);
                        newForm = abForm;
                        break;
                    }
                case FormType.Feedback://feedback form
                    {
                        // Index 1 is the bool that ShowFeedbackForm calls back. Back reuses the
                        // notify handler, and close reuses missingForm_Closed, so it raises
                        // DoneProcess.
                        _feedback = new FeedbackForm((string)parametrs[0],(bool)parametrs[1]);
                        _feedback.onBack += new EventHandler(_notifyForm_Back);
                        _feedback.onClose += new EventHandler(missingForm_Closed);
                        _feedback.onSend += new EventHandler(_feedback_onSend);

                        newForm = _feedback;
                        break;
                    }                    
                case FormType.Terms://terms form
                    {
                        // Index 1 is prodID and must be an int. The other five items are strings.
                        TermsForm termsForm = new TermsForm(
                            (string)parametrs[0],
                            (int)parametrs[1],
                            (string)parametrs[2],
                            (string)parametrs[3],
                            (string)parametrs[4],
                            (string)parametrs[5]);
                        termsForm.onBack += new EventHandler(about_onBack);
                        newForm = termsForm;
                        break;
                    }
                case FormType.Country://country form
                    {
                        // Index 2 is the string[] of countries shown for selection.
                        _countryForm = new CountryForm(
                            (string)parametrs[0],
                            (string)parametrs[1],
                            (string[])parametrs[2]); 
                        _countryForm.onBack += new EventHandler(about_onBack);
                        _countryForm.ChangeCountry += new EventHandler<EventArgs>(countryForm_ChangeCountry);
                        newForm = _countryForm;
                        break;
                    }
                case FormType.Restore://restore form
                    {
                        _restoreForm = new RestoreForm(
                            (string)parametrs[0],
                            (string)parametrs[1],
                            (string)parametrs[2]);
                        // Only the Restore event is wired for this form.
                        _restoreForm.Restore += new EventHandler<EventArgs>(restoreForm_Restore);

                        newForm = _restoreForm;
                        break;
                    }
            }

            // The new form is shown before the old one is closed or hidden, so a window stays
            // visible during the switch.
            newForm.Show();
            
            // Only forms that are not reused are closed and disposed. The app form, MainForm
            // itself and the cached notify form are hidden instead. For example, going from Terms
            // to Main disposes the terms form, and going from Main to About hides MainForm. From
            // one notify update to the next, currentForm equals newForm, so neither branch acts.
            if (currentForm != null && currentForm != appForm && currentForm != this && currentForm != _notifyForm)
            {
                currentForm.Close();
                currentForm.Dispose();
                GC.Collect();
            }
            else if (currentForm != null && currentForm != newForm)
            { 
                currentForm.Hide();
            }
            currentForm = newForm;
        }

        void _feedback_onSend(object sender, EventArgs e)
        {
            //set paramteres
            userMail = _feedback.UserMail;
            // Both values are copied before SendFeedback, so subscribers can read UserEmail and
            // FeedbackText.
            textFeedback = _feedback.TextFeedback;

            //call event
            if (SendFeedback != null)
            {
                SendFeedback(sender, e);
            }
        }

        void _notifyForm_Back(object sender, EventArgs e)
        {
            // Back from both the notify form and the feedback form arrives here.
            Back(sender, e);
        }

        /// <summary>
        /// About form back button pressed handler
        /// </summary>
        void about_onBack(object sender, EventArgs e)
        {
            Back(sender, e);
        }

        /// <summary>
        /// Missing form change country handler     
        /// </summary>
        void missingForm_ChangeCountry(object sender, EventArgs e)
        {
            ChangeCountry(sender, e);
        }


        /// <summary>
        /// Missing form closed handler
        /// </summary>
        void missingForm_Closed(object sender, EventArgs e)
        {
            // Also handles the feedback form's onClose, so closing either screen raises
            // DoneProcess.
            DoneProcess(sender, e);
        }

        /// <summary>
        /// Show missing protitc form for other country
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="countryName"></param>
        /// <param name="webSite"></param>
        /// <param name="supportMail"></param>
        /// <param name="haveChoise"></param>
        public void ShowMissingCountryForm(string productName, string countryName, string webSite, string supportMail, bool haveChoise)
        {
            newFormType = FormType.MisingCountry;
            parametrs = new object[] { productName, countryName, webSite, supportMail, haveChoise };
            // Invoke runs ShowNewForm on this form's thread and returns only after it finishes.
            // ShowNewForm reads the two fields set just before.
            Invoke(startForm);
        }

        /// <summary>
        /// Show galreLin about form
        /// </summary>
        public void ShowAboutForm()
        {
            newFormType = FormType.About;
            // parametrs is left as it was, because the About case reads nothing from it.
            Invoke(startForm);
        }

        /// <summary>
        /// Show term form for selected app
        /// </summary>
        /// <param name="productName"></param>
        public void ShowTermsForm(string support, int prodID, string productName, string devID, string webSite, string terms)
        {
            newFormType = FormType.Terms;
            parametrs = new object[] { support, prodID, productName, devID, webSite, terms };
            Invoke(startForm);
        }

        /// <summary>
        /// Show change country form
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="localCountry"></param>
        /// <param name="countries"></param>
        public void ShowCountryForm(string productName, string localCountry, string[] countries)
        {
            newFormType = FormType.Country;
            parametrs = new object[] { productName, localCountry, countries };
            Invoke(startForm);
        }

        /// <summary>
        /// Show confirmation form
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="price"></param>
        /// <param name="country"></param>
        public void ShowConfirmationForm(string productName, string price, string country, bool autorestore)
        {
            newFormType = FormType.Main;
            parametrs = new object[] { productName, price, country, autorestore };
            // This shows MainForm itself, relabelled, with the autorestore check mark set from the
            // last argument.
            Invoke(startForm);
        }

        /// <summary>
        /// Show restore activation key form
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="data"></param>
        /// <param name="defaultParam"></param>
        public void ShowRestoreForm(string productName, string data, string defaultParam)
        {
            newFormType = FormType.Restore;
            parametrs = new object[] { productName, data, defaultParam };
            Invoke(startForm);
        }

        /// <summary>
        /// Show feedback form
        /// </summary>
        public void  ShowFeedbackForm(string productName, bool back)
        {            
              newFormType = FormType.Feedback;
              parametrs = new object[] { productName, back };
              Invoke(startForm);
        }

        /// <summary>
        /// Show notify message
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="head"></param>
        /// <param name="img"></param>
        /// <param name="shortName"></param>
        /// <param name="description"></param>
        /// <param name="notify"></param>
        /// <param name="repeat"></param>
        public void ShowNotifyForm(string productName, string head,  ImageType img, string shortName, string description, string notify , bool repeat)
        {
            newFormType = FormType.Notify;

            // A WaitCursor notification starts the critical section, and any other image finishes
            // it. This runs on the caller's thread before the UI switch.
            if (img == ImageType.WaitCursor)
            {
                Model.SystemManager.StartCriticalSection();
            }
            else
            {
                Model.SystemManager.FinishCriticalSection();
            }
            parametrs = new object[] { productName, head, img, shortName, description, notify, repeat };
            Invoke(startForm);
        }


        /// <summary>
        /// Restore setting for terms and country form
        /// </summary>
        public Form ApplicationForm
        {
            get
            {
                // The first read keeps whatever form is current and returns it from then on.
                // ShowNewForm then only hides that form, never disposes it. If nothing has been
                // shown yet, currentForm is null, so a later read tries again.
                if (appForm == null)
                {
                    appForm = currentForm;
                }
                return appForm;
            }
        }


       void _notifyForm_DoneProcess(object sender, EventArgs e)
        {
            if (DoneProcess != null)
            {
                DoneProcess(sender, e);
            }
        }

       void countryForm_ChangeCountry(object sender, EventArgs e)
        {
            // The selection is copied before SelectCountry is raised, so subscribers read it
            // through SelectedCountry.
            selCountry = _countryForm.SelectedCountry;
            SelectCountry(sender, e);
        }

        /// <summary>
        /// This handler is never attached to the notify form, so RepeatProcess is not raised from
        /// here.
        /// </summary>
        void _notifyForm_RepeatProcess(object sender, EventArgs e)
        {
            RepeatProcess(sender, e);
        }

        void restoreForm_Restore(object sender, EventArgs e)
        {
            //set restore parameter
            restoreParameter = _restoreForm.RestoreParam;
            // RestoreParam is filled just before this, so Restore subscribers can read it.
            Restore(sender, e);
        }


        private void linkLabelToTerms_Click(object sender, EventArgs e)
        {
            ShowTerms(sender, e);
        }

        private void menuRestore_Click(object sender, EventArgs e)
        {
            StartRestore(sender, e);

        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            ShowAbout(sender, e);
        }

        private void btnReg_Click(object sender, EventArgs e)
        {
            // The big button and the Activate menu item both raise StartRegistrate.
            StartRegistrate(sender, e);
        }

        private void linkLabelCountry_Click(object sender, EventArgs e)
        {
            // The country link and the Change country menu item both raise ChangeCountry.
            ChangeCountry(sender, e);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Exit(sender, e);
        }

        private void menuActivate_Click(object sender, EventArgs e)
        {
            StartRegistrate(sender, e);
        }

        private void menuCountry_Click(object sender, EventArgs e)
        {
            ChangeCountry(sender, e);
        }

        private void menuTerms_Click(object sender, EventArgs e)
        {
            ShowTerms(sender, e);
        }


        private void MainForm_Closed(object sender, EventArgs e)
        {
            // Any close of the main form sets DialogResult to OK and reports the process as done.
            DialogResult = DialogResult.OK;
            DoneProcess(sender, e);
        }

        private void menuAutorestore_Click(object sender, EventArgs e)
        {
            // The check mark is flipped before the event, so a handler reading the sender
            // MenuItem's Checked property sees the new state. ShowConfirmationForm resets it from
            // its argument.
            menuAutorestore.Checked = !menuAutorestore.Checked;
            ChangeAutorestore(sender, e);
        }

        private void menuFeedback_Click(object sender, EventArgs e)
        {
           // Raised only when a subscriber exists.
           if (OnFeedback != null)
           { 
               OnFeedback(sender, e);
           } 
        }


    }
}

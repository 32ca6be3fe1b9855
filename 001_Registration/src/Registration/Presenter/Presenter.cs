/*
 * Drives a device registration UI from background threads, reacting to the events of a MainForm
 * view. The constructor subscribes to every view event and starts InitStart on a new thread. It
 * then blocks in the message loop until the application exits. InitStart may swap in a downloaded
 * update, run feedback mode, or load the configuration and route to a restore or a country
 * confirmation. Activation comes from an SMS exchange or a web or SMS restore, all ending in
 * _config.SetRegistration. The public Result field is set to 1 after a successful registration and
 * to 5 after a verified update download.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Registration.Model;
using System.Windows.Forms;
using Registration.View;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Resources;
namespace Registration.Presenter
{
    class Presenter
    {
        /// <summary>
        /// View that every handler writes forms to; it is set once in the constructor.
        /// </summary>
        MainForm _viewer;
        /// <summary>
        /// Loaded in InitStart from a cfg file; it supplies the product name, support and web site
        /// details, test mode and registration.
        /// </summary>
        Configuration _config;
        /// <summary>
        /// Filled by WebProvider.Restore through ref. The restore paths then overwrite it in place
        /// with the reformatted message text.
        /// </summary>
        string error="";
        /// <summary>
        /// Exit code for the caller: 0 by default, 1 once a key is accepted, and 5 when a
        /// downloaded update passed its hash check.
        /// </summary>
        public int Result;

        public Presenter(MainForm viewer)
        {
            l10n.ChangeLang(SystemManager.LocalCountry);
            _viewer = viewer;
            _viewer.StartRegistrate += new EventHandler<EventArgs>(_viewer_StartRegistrate);
            _viewer.ChangeCountry += new EventHandler<EventArgs>(_viewer_ChangeCountry);
            _viewer.SelectCountry+=new EventHandler<EventArgs>(_viewer_SelectCountry);
            _viewer.DoneProcess += new EventHandler<EventArgs>(_viewer_DoneProcess);
            _viewer.StartRestore += new EventHandler<EventArgs>(_viewer_StartRestore);
            _viewer.Restore += new EventHandler<EventArgs>(_viewer_Restore);
            _viewer.ShowTerms += new EventHandler<EventArgs>(_viewer_ShowTerms);
            _viewer.ShowAbout += new EventHandler<EventArgs>(_viewer_ShowAbout);
            _viewer.Exit += new EventHandler<EventArgs>(_viewer_Exit);
            _viewer.Back += new EventHandler<EventArgs>(_viewer_Back);
            _viewer.ChangeAutorestore += new EventHandler<EventArgs>(_viewer_ChangeAutorestore);
            _viewer.OnFeedback += new EventHandler<EventArgs>(_viewer_OnFeedback);
            _viewer.SendFeedback += new EventHandler<EventArgs>(_viewer_SendFeedback);

            #region LoadConfig

            // The configuration object must exist before Init starts, because InitStart loads into
            // it on the background thread.
            _config = new Configuration();
            _viewer.ShowNotifyForm("", "Update mActivor", ImageType.WaitCursor, "", "", "", false);
            // Init has to come before Application.Run, because Run does not return until
            // Application.Exit is called, so this constructor only finishes when the program ends.
            Init();
            System.Windows.Forms.Application.Run(_viewer.ApplicationForm);
            #endregion
        }

        /// <summary>
        /// Writes the user's address and text to the log and sends the log as the feedback. The
        /// result screen's last flag is false only when the program was launched in feedback mode.
        /// </summary>
        void _viewer_SendFeedback(object sender, EventArgs e)
        {
            Loger.WriteToLog("FeedbackFromUser");
            Loger.WriteToLog("UserEmail:"+_viewer.UserEmail);
            Loger.WriteToLog(_viewer.FeedbackText);
            string subj = Parametrs.SupportName;
            _viewer.ShowNotifyForm(subj, "", ImageType.WaitCursor, "Send feedback", "", "", false);
            if (Loger.SendLog())
            {
                _viewer.ShowNotifyForm(subj, "", ImageType.Done, "Successfully sent", "", "", Parametrs.Action != ActionType.feedback);
            }
            else
            {
                _viewer.ShowNotifyForm(subj, "", ImageType.Error, "Error", "Your feedback it will be sent later", "", Parametrs.Action != ActionType.feedback);
            }
        }

        /// <summary>
        /// Runs StartFeedback on its own thread, so the log upload after the form is shown does not
        /// hold up the event.
        /// </summary>
        private void Feedback()
        {
            Thread newThread = new Thread(new ThreadStart(StartFeedback));
            newThread.Start();
        }

        private void StartFeedback()
        {
            Loger.WriteToLog("StartFeedback");
            _viewer.ShowFeedbackForm(Parametrs.SupportName, Parametrs.Action != ActionType.feedback);
            Loger.SendLog();
        }

        void _viewer_OnFeedback(object sender, EventArgs e)
        {
            Feedback();
        }

        void _viewer_ChangeAutorestore(object sender, EventArgs e)
        {
            // Flips the shared autorestore setting; the confirmation form reads it back through
            // Parametrs.Autorestore.
            Parametrs.Autorestore = !Parametrs.Autorestore;
        }

        void _viewer_Back(object sender, EventArgs e)
        {
            // In restore mode, Back repeats the automatic restore. Otherwise it returns to the
            // confirmation screen, which needs SmsInfo.CurrentCountry to be set.
            if (Parametrs.Action == ActionType.restore)
            {
                Loger.WriteToLog("StartRestor");
                _viewer_StartRestore(null, null);
            }else _viewer.ShowConfirmationForm(_config.Name, SmsInfo.CurrentCountry.Price, SmsInfo.CurrentCountry.FrendlyName, Parametrs.Autorestore);
        }

        void _viewer_ShowAbout(object sender, EventArgs e)
        {
            _viewer.ShowAboutForm();
        }

        void _viewer_ShowTerms(object sender, EventArgs e)
        {
            _viewer.ShowTermsForm(_config.Support, _config.Id, _config.Name, SystemManager.DeviceID, _config.WebSite, SmsInfo.CurrentCountry.Terms);
        }

        void _viewer_Exit(object sender, EventArgs e)
        {
            Application.Exit();
        }

        void _viewer_ChangeCountry(object sender, EventArgs e)
        {
            // Country names come from FrendlyName, so the choice returned through SelectedCountry
            // can be looked up again by FindCountryByName.
            List<string> names=new List<string>();
            foreach (Country c in SmsInfo.Countries)
            {
                names.Add(c.FrendlyName);
            }
            // An empty string is passed as the current choice when no country has been picked yet.
            if (SmsInfo.CurrentCountry != null) _viewer.ShowCountryForm(_config.Name, SmsInfo.CurrentCountry.FrendlyName, names.ToArray());
            else _viewer.ShowCountryForm(_config.Name, "", names.ToArray());
        }

        void _viewer_Restore(object sender, EventArgs e)
        {
            Thread newThread = new Thread(new ThreadStart(StartRestoreAgain));
            newThread.Start();
        }

        /// <summary>
        /// Restores with the parameter the user typed on the restore form. It then tries the same
        /// key sources and the same SetRegistration step as StartRestore.
        /// </summary>
        void StartRestoreAgain()
        {
            Loger.WriteToLog("StartRestoreAgain");
            _viewer.ShowNotifyForm(_config.Name, l10n.GetString("restproc"), ImageType.WaitCursor,
                l10n.GetString("restkey"), l10n.GetString("waitresp"), l10n.GetString("notstop"), false);
            bool res = false;
            string key="";
            if (!String.IsNullOrEmpty(_viewer.RestoreParam))
            {
                // Keeps the typed value as the default, so a later restore form is prefilled with
                // it.
                Parametrs.DefaultParam = _viewer.RestoreParam;
                key = WebProvider.Restore(_viewer.RestoreParam, ref error);
                // The incoming SMS is checked only when the web returned no key and the product is
                // not subscription-based.
                if (String.IsNullOrEmpty(key) && !Parametrs.HasSubscrable)
                {
                    key = SmsProvider.CheckSms();
                }
            }
            #region Registration by mail
            // A key wins over any error text. The error branch below runs only when no key was
            // found.
            if (!String.IsNullOrEmpty(key))
            {
                res = _config.SetRegistration(key);
            }
            #endregion Registration by mail

            else if (!String.IsNullOrEmpty(error))
            {
                string resultError = "";
                Loger.WriteToLog("RestoreError:" + error);
                try
                {
                    // Keeps the second line of the server message minus its first three
                    // characters, then puts a space before every character equal to its upper-case
                    // form. For example, "1. InvalidKey" becomes "Invalid Key". Digits and
                    // punctuation count as upper case, so they get a space too.
                    error = error.Split('\n')[1].Remove(0, 3);
                    resultError = error[0].ToString();
                    for (int i = 1; i < error.Length; i++)
                    {
                        if (error[i].ToString() == error[i].ToString().ToUpper())
                        {
                            resultError += " ";
                        }
                        resultError += error[i];
                    }
                    
                }
                catch { }
                Loger.SendLog();
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error, l10n.GetString("failed"), resultError, "", true);
                return;
            }
            // Reached with res false when there was neither a key nor an error text, giving the
            // generic failure with the support address.
            if (res)
            {
                Result = 1;
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softact"), ImageType.Done,
                    l10n.GetString("activated"), l10n.GetString("restart"), l10n.GetString("restinf"), false);
                // Runs only after a successful registration, with the product id from the
                // configuration.
                MessagesSender.Send(_config.Id);
            }
            else
            {
                Loger.WriteToLog("RestoreFail");
                Loger.SendLog();
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error,
                    l10n.GetString("failed"),
                    String.Format(l10n.GetString("writeus"), _config.Support), "", true);
            }
        }

        void _viewer_StartRestore(object sender, EventArgs e)
        {
            Thread newThread = new Thread(new ThreadStart(StartRestore));
            newThread.Start();
        }

        /// <summary>
        /// Automatic restore with an empty parameter. On failure it asks the user for input instead
        /// of showing an error, and that input leads to StartRestoreAgain.
        /// </summary>
        void StartRestore()
        {
            Loger.WriteToLog("StartRestore");
            _viewer.ShowNotifyForm(_config.Name, l10n.GetString("restproc"), ImageType.WaitCursor, 
                l10n.GetString("restkey"), l10n.GetString("waitresp"), l10n.GetString("notstop"), false);
            bool res = false;
            
            string key = WebProvider.Restore("", ref error);
            if (String.IsNullOrEmpty(key) && !Parametrs.HasSubscrable)
            {
                key = SmsProvider.CheckSms();
            }
            #region Registration by mail
            if (!String.IsNullOrEmpty(key))
            {
                res = _config.SetRegistration(key);
            }
            #endregion Registration by mail

            if (res)
            {
                Result = 1;
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softact"), ImageType.Done, 
                    l10n.GetString("activated"), l10n.GetString("restart"), l10n.GetString("restinf"), false);
                MessagesSender.Send(_config.Id);
            }
            else
            {
                // Parametrs.DefaultParam prefills the field with whatever StartRestoreAgain last
                // stored.
                _viewer.ShowRestoreForm(_config.Name, l10n.GetString("input"), Parametrs.DefaultParam);
            }
        }

        void _viewer_DoneProcess(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Handles the end of the SMS exchange in three cases. If the SMS was not sent, it shows an
        /// error. If it was sent but no reply came, it falls back to a restore. If a reply came, it
        /// registers with the key taken from it.
        /// </summary>
        void SmsProvider_DoneProcess(object sender, EventArgs e)
        {
            if (!SmsProvider.SmsSend)
            {
                Loger.WriteToLog("SmsNotSend");
                Loger.SendLog();
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error, l10n.GetString("failed"), l10n.GetString("notsend"), "", true);
                return;
            }
            if (!SmsProvider.ResponseGet)
            {
                Loger.WriteToLog("ResponseNotGet");
                Loger.SendLog();
                _viewer.ShowNotifyForm(_config.Name, l10n.GetString("restproc"), ImageType.WaitCursor, l10n.GetString("restkey"), l10n.GetString("waitresp"), l10n.GetString("notstop"), false);
                bool res = false;
                #region Registration by mail
                string key = WebProvider.Restore("", ref error);
                // Unlike the restore paths, this fallback checks SMS whenever the web key is
                // empty, without looking at HasSubscrable.
                if (String.IsNullOrEmpty(key))
                {
                    key = SmsProvider.CheckSms();
                }
                if (!String.IsNullOrEmpty(key))
                {
                    res = _config.SetRegistration(key);
                }
                #endregion Registration by mail

                else if (!String.IsNullOrEmpty(error))
                {
                    string resultError = "";
                    Loger.WriteToLog("RestoreError:" + error);
                    try
                    {
                        error = error.Split('\n')[1].Remove(0, 3);
                        resultError = error[0].ToString();
                        for (int i = 1; i < error.Length; i++)
                        {
                            if (error[i].ToString() == error[i].ToString().ToUpper())
                            {
                                resultError += " ";
                            }
                            resultError += error[i];
                        }
                    
                    }
                    catch { }
                    Loger.SendLog();
                    _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error, l10n.GetString("failed"), resultError, "", true);
                    return;
                }
                if (res)
                {
                    Result = 1;
                    _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softact"), ImageType.Done,
                        l10n.GetString("activated"), l10n.GetString("restart"), l10n.GetString("restinf"), false);
                    MessagesSender.Send(_config.Id);
                }
                else
                {
                    Loger.WriteToLog("RestoreFail");
                    Loger.SendLog();
                    _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error, 
                        l10n.GetString("failed"),
                        String.Format(l10n.GetString("writeus"), _config.Support), "", true);
                }
            }
            else
            {
                // Here the reply's key is used directly, and a false result from SetRegistration
                // is a registration failure rather than a restore failure.
                if (_config.SetRegistration(SmsProvider.Key))
                {
                    Result = 1;
                    _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softact"), ImageType.Done,
                        l10n.GetString("activated"), l10n.GetString("restart"), l10n.GetString("restinf"), false);
                    MessagesSender.Send(_config.Id);
                }
                else
                {
                    Loger.WriteToLog("RegistrationFail");
                    Loger.SendLog();
                    _viewer.ShowNotifyForm(_config.Name, l10n.GetString("softerror"), ImageType.Error,
                        l10n.GetString("failed"),
                        String.Format(l10n.GetString("writeus"), _config.Support), "", true);
                }
            }
        }

        void _viewer_StartRegistrate(object sender, EventArgs e)
        {
            // The handlers are attached before SendSMS, so progress and completion events from
            // this send are caught.
            SmsProvider.DoneProcess +=new EventHandler<EventArgs>(SmsProvider_DoneProcess);
            SmsProvider.ChangeState += new EventHandler<EventArgs>(SmsProvider_ChangeState);
            SmsProvider.SendSMS(SmsInfo.CurrentCountry, _config.TestMode);
        }

        /// <summary>
        /// The first argument carries the progress text rather than a sender, so it is cast to
        /// string for the notice.
        /// </summary>
        void SmsProvider_ChangeState(object state, EventArgs e)
        {
            _viewer.ShowNotifyForm(_config.Name, l10n.GetString("orderproc"), ImageType.WaitCursor, 
                l10n.GetString("activ"), (string)state, l10n.GetString("notstop"), false);
        }

        void _viewer_SelectCountry(object sender, EventArgs e)
        {
            Loger.WriteToLog("ChangeCountry:"+_viewer.SelectedCountry);
            // The name comes from the list built in _viewer_ChangeCountry. The result is read
            // right away for price and name, so it has to match a known country.
            Country c=SmsInfo.FindCountryByName(_viewer.SelectedCountry);
            SmsInfo.CurrentCountry = c;
            
            _viewer.ShowConfirmationForm(_config.Name, SmsInfo.CurrentCountry.Price, SmsInfo.CurrentCountry.FrendlyName, Parametrs.Autorestore);
        }

        public void Init()
        {
            Thread initial = new Thread(new ThreadStart(InitStart));
            initial.Start();
        }

        bool CompareVersion(string currentVersion, string siteVersion)
        {
            Loger.WriteToLog("CompareVersion("+currentVersion+", "+siteVersion+")");
            if (currentVersion == siteVersion) return false;
            try
            {
                string curVer = currentVersion.Split(' ')[0];
                string sitVer = siteVersion.Split(' ')[0];
                for (int i = 0; i < 4; i++)
                {
                    if (int.Parse(sitVer.Split('.')[i]) > int.Parse(curVer.Split('.')[i]))
                    {
                        return true;
                    }
                    if (int.Parse(sitVer.Split('.')[i]) < int.Parse(curVer.Split('.')[i]))
                    {
                        return false;
                    }
                }
            }
            catch (Exception exc) { Loger.WriteToLog(exc); }
            return false;
        }

        void WebProvider_DownloadFileUpdate(object state, EventArgs e)
        {
            // Progress text from the download arrives as the first argument.
            _viewer.ShowNotifyForm("", "Update mActivor", ImageType.WaitCursor, "", (string)state, "", false);
        }

        bool UpdateVersion()
        {
            string downloadUrl="";
            string fileName="";
            string hash = "";
            // Fills the download URL, file name and expected hash through ref. An empty return
            // means no version information, and startup goes on.
            string rec = WebProvider.GetLastVersion(ref downloadUrl, ref fileName, ref hash);
            if (!string.IsNullOrEmpty(rec))
            {
                if (CompareVersion(Version.Ver, rec))
                {
                    if (WebProvider.DownloadFile(downloadUrl, fileName, "new_galreLin.exe", WebProvider_DownloadFileUpdate))
                    {
                        string fileHash = "";
                        HashAlgorithm algorithm = new MD5CryptoServiceProvider();
                        // The file is opened from the program path, where DownloadFile was asked
                        // to save it under the fixed local name.
                        FileStream fs = new FileStream(SystemManager.GetProgrammPath() + "\\new_galreLin.exe", FileMode.Open);
                        fs.Position = 0;
                        byte[] hashByte = algorithm.ComputeHash(fs);
                        fs.Close();
                        for (int i = 0; i < hashByte.Length; i++)
                        {
                            // Builds an upper-case hex MD5 digest. Both sides are lowered before
                            // comparing, so the case of the server's hash does not matter.
                            fileHash += hashByte[i].ToString("X2");
                        }
                        if (fileHash.ToLower() == hash.ToLower())
                        {
                            // Exiting with 5 lets the caller pick up the downloaded file.
                            // Returning true stops InitStart from going on.
                            Result = 5;
                            Application.Exit();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void InitStart()
        {
            try
            {
                Loger.WriteToLog("Init");
                // The update check comes first, so a new version replaces this run before any
                // configuration is loaded.
                if (Parametrs.Update)
                {
                    if (UpdateVersion())
                    {
                        return;
                    }
                }
                if (Parametrs.Action == ActionType.feedback)
                {
                    _viewer_OnFeedback(null, null);
                    return;
                }
                _viewer.ShowNotifyForm("", l10n.GetString("req"), ImageType.WaitCursor, l10n.GetString("getprice"), "",
                    l10n.GetString("datserv"), false);
                Loger.SendLogFile();
                // The web configuration is refreshed before the local files are read.
                WebProvider.LoadNewConfiguration();
                // mActivor2.cfg is preferred, and mActivor.cfg is the fallback. If both fail, an
                // invalid-data error is shown.
                if (!_config.Load(Path.Combine(Parametrs.PathToProgram, "mActivor2.cfg")))
                {
                    if (!_config.Load(Path.Combine(Parametrs.PathToProgram, "mActivor.cfg")))
                    {
                        ThrowException(l10n.GetString("invalid"), l10n.GetString("dataerror"));
                        return;
                    }
                }
                // This has to be copied before the restore branch, because StartRestore reads
                // Parametrs.HasSubscrable to decide whether to check SMS.
                Parametrs.HasSubscrable = _config.HasSubscrable;
                // Restore mode skips the Enabled check and the country selection.
                if (Parametrs.Action == ActionType.restore)
                {
                    Loger.WriteToLog("StartRestor");
                    _viewer_StartRestore(null, null);
                    return;
                }
                if (!_config.Enabled)
                {
                    Loger.WriteToLog("ProductLocked");
                    ThrowException(l10n.GetString("locked"), "");
                    return;
                }
                if (SmsInfo.CurrentCountry != null)
                {
                    Loger.WriteToLog("ShowConfirmationForm");
                    _viewer.ShowConfirmationForm(_config.Name, SmsInfo.CurrentCountry.Price,
                        SmsInfo.CurrentCountry.FrendlyName, Parametrs.Autorestore);
                }
                else
                {
                    Loger.WriteToLog("CountryNotSet");
                    if (SmsInfo.Countries != null && SmsInfo.Countries.Count > 0)
                    {
                        // The first country is chosen as the default, so later screens that read
                        // CurrentCountry have a value. The form's last flag tells it whether any
                        // country exists.
                        SmsInfo.CurrentCountry = SmsInfo.Countries[0];
                        _viewer.ShowMissingCountryForm(_config.Name, SystemManager.LocalCountry, _config.WebSite,
                            _config.Support, true);
                    }
                    else _viewer.ShowMissingCountryForm(_config.Name, SystemManager.LocalCountry, _config.WebSite,
                        _config.Support, false);
                }
            }
            catch(Exception exc)
            {
                Loger.WriteToLog(exc);
                ThrowException(l10n.GetString("invalid"), l10n.GetString("dataerror"));
            }
        }

        /// <summary>
        /// Shows an error screen and sends the log rather than raising an exception. The caller
        /// must still return on its own.
        /// </summary>
        private void ThrowException(string errorHead, string errorBody)
        {
            _viewer.ShowNotifyForm(_config.Name, l10n.GetString("error"), ImageType.Error, 
                errorHead, errorBody, "", false);
            Loger.SendLog();
        }
    }
}

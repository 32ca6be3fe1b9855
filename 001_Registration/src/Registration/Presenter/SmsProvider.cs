using System;
using System.Collections.Generic;
using System.Text;
using Registration.View;
using Registration.Model;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Registration.Presenter
{
    class SmsProvider
    {
        public static event EventHandler<EventArgs> ChangeState;
        public static event EventHandler<EventArgs> DoneProcess;

        private static bool _SmsSend = false;
        private static bool _ResponseGet = false;
        private static String _Key = "";
        private static Country _currentCountry = null;
        private static Boolean _testMode = false;

        public static bool SmsSend
        {
            get { return _SmsSend; }
        }

        public static bool ResponseGet
        {
            get { return _ResponseGet; }
        }

        public static String Key
        {
            get { return _Key; }
        }

        private static bool IsNeedConfirm
        {
            get
            {
                return SystemManager.LocalCountry.ToLower() == "united states"; //only US
            }
        }

        private static string ConfirmRequest
        {
            get
            {
                return "Reply Y to continue";
            }
        }

        private static string ConfirmText
        {
            get
            {
                return "Y";
            }
        }

        public static void SendSMS(Country currentCountry, Boolean TestMode)
        {
            _currentCountry = currentCountry;
            _testMode = TestMode;
            System.Threading.Thread thread = new System.Threading.Thread(StartSendSMS);
            thread.Start();
        }

        private static void WriteState(String num)
        {
            String tmp = ReadState();
            if (String.IsNullOrEmpty(tmp))
            {
                tmp = num;
            }
            else
            {
                tmp = tmp + "," + num;
            }
            Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\galreLin\\Products", Parametrs.ProductID.ToString(), tmp);
        }

        private static String ReadState()
        {
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\galreLin\\Products", Parametrs.ProductID.ToString(), "");
            if (tmp == null)
            {
                return "";
            }
            return tmp.ToString();
        }

        private static String error = "";

        private static void StartSendSMS()
        {
            try
            {
                Loger.WriteToLog("StartSendSMS");
                String[] numForSend = _currentCountry.Numbers;
                ChangeState(l10n.GetString("chreg"), null);
                String restKey = WebProvider.Restore("", ref error);
                if ((String.IsNullOrEmpty(restKey)) && Parametrs.HasSubscrable == false)
                {
                    restKey = CheckSms();
                }
                if (!String.IsNullOrEmpty(restKey))
                {
                    _Key = restKey;
                    _SmsSend = true;
                    _ResponseGet = true;
                    DoneProcess(null, null);
                    return;
                }
                string preparedNumberList = WebProvider.GetSmsList(_currentCountry.FrendlyName);
                if (preparedNumberList != null)
                {
                    if (preparedNumberList == "")
                        numForSend = new string[] { };
                    else
                        numForSend = preparedNumberList.Split(',');
                }
                else
                {
                    //Remove alredy processed number
                    if (!Parametrs.HasSubscrable)
                    {
                        string numberList = ReadState();
                        List<String> numberListList = new List<String>(numForSend);
                        List<String> numberProcessedList = new List<String>(numberList.Split(','));
                        foreach (var number in numberProcessedList)
                        {
                            numberListList.Remove(number);
                        }
                        numForSend = numberListList.ToArray();
                    }
                }

                ChangeState(l10n.GetString("sendact"), null);
                if (_testMode)
                {
                    String testSmsBody = "M " + Parametrs.ProductID + " 0 " + SystemManager.DeviceID + " " + Uri.EscapeDataString(Parametrs.RegistrationParam);
                    int i = 1;
                    foreach (string SmsNumber in numForSend)
                    {
                        ChangeState(string.Format(l10n.GetString("sendsms"), i++), null);
                        _Key = WebProvider.TestSMSAPI(_currentCountry.FrendlyName, SmsNumber, testSmsBody);
                        WriteState(SmsNumber);
                        System.Threading.Thread.Sleep(5000);
                        SystemManager.WakeUp();
                    }
                    String PattSmsInfo = SmsInfo.PurchasedSmsConditionalSmsText + " " + Parametrs.ProductID + " key: ";
                    if (_Key.IndexOf(PattSmsInfo) == 0)
                    {
                        _Key = _Key.Remove(0, PattSmsInfo.Length);
                    }
                    else
                    {
                        _Key = "";
                    }
                    _SmsSend = true;
                    _ResponseGet = (!String.IsNullOrEmpty(_Key));
                }
                else
                {
                    String smsBody = _currentCountry.SmsBody + " M " + Convert.ToString(Parametrs.ProductID) + " " + Parametrs.ReselerID + " " + SystemManager.DeviceID + " " + Uri.EscapeDataString(Parametrs.RegistrationParam);
                    int i = 1;
                    foreach (string SmsNumber in numForSend)
                    {
                        ChangeState(string.Format(l10n.GetString("sendsms"), i++), null);
                        Loger.WriteToLog("SmsNumber:" + SmsNumber);
                        Loger.WriteToLog("SmsBody:" + smsBody);
                        Microsoft.WindowsMobile.PocketOutlook.SmsMessage sms = new Microsoft.WindowsMobile.PocketOutlook.SmsMessage(SmsNumber, smsBody);
                        sms.Send();
                        if (IsNeedConfirm)
                        {
                            String smsRequestNumber = WaitConfirmRequest(ConfirmRequest);
                            Loger.WriteToLog("requestNumber:" + smsRequestNumber);
                            Microsoft.WindowsMobile.PocketOutlook.SmsMessage confirm = new Microsoft.WindowsMobile.PocketOutlook.SmsMessage(smsRequestNumber, ConfirmText);
                            confirm.Send();
                        }
                        WriteState(SmsNumber);
                        System.Threading.Thread.Sleep(5000);
                        SystemManager.WakeUp();
                    }
                    _SmsSend = true;
                    int remainWaitTime = 120;
                    while ((_ResponseGet == false) && (remainWaitTime > 0))
                    {
                        ChangeState(string.Format(l10n.GetString("wait"), remainWaitTime), null);
                        remainWaitTime -= 20;
                        DateTime Begin = DateTime.Now;
                        String restKey1 = WebProvider.Restore("", ref error);
                        if (String.IsNullOrEmpty(restKey1))
                        {
                            restKey1 = CheckSms();
                        }
                        if (!String.IsNullOrEmpty(restKey1))
                        {
                            //Проверяем ответ на наличие ключа восстановления.
                            _Key = restKey1;
                            _ResponseGet = true;
                        }
                        TimeSpan ts = DateTime.Now - Begin;
                        int sleepTime = 0;
                        if (ts.TotalMilliseconds < 20000)
                            sleepTime = 20000 - (int)ts.TotalMilliseconds;
                        System.Threading.Thread.Sleep(sleepTime);//20sek
                        SystemManager.WakeUp();
                    }
                }

            }
            catch (Exception ex)
            {
                Loger.WriteToLog(ex);
                Loger.SendLog();
                _SmsSend = false;
                _ResponseGet = false;
            }
            DoneProcess(null, null);
        }

        public static string WaitConfirmRequest(string waitingValue)
        {
            DateTime timeStart = DateTime.Now;
            Loger.WriteToLog("WaitConfirmRequest(" + waitingValue + ")");
            try
            {
                int remainWaitTime = 180;
                while (remainWaitTime > 0)
                {
                    remainWaitTime -= 5;
                    if (!System.IO.File.Exists(SystemManager.GetProgrammPath() + "\\MAPI.dll"))
                    {
                        throw new Exception("MAPI.dll not found");
                    }
                    MAPIdotnet.MAPI mapi = new MAPIdotnet.MAPI();
                    MAPIdotnet.IMAPIMsgStore[] msgstores = mapi.MessageStores;
                    foreach (MAPIdotnet.IMAPIMsgStore store in msgstores)
                    {
                        MAPIdotnet.IMAPIFolder rft = store.ReceiveFolder.OpenFolder();
                        rft.SortMessagesByDeliveryTime(MAPIdotnet.TableSortOrder.TABLE_SORT_DESCEND);
                        MAPIdotnet.IMAPIMessage[] messages = rft.GetNextMessages(rft.NumSubItems);
                        foreach (MAPIdotnet.IMAPIMessage msg in messages)
                        {
                            msg.PopulateProperties(MAPIdotnet.EMessageProperties.Subject);
                            String subj = msg.Subject;
                            if ((subj.ToLower().IndexOf(waitingValue.ToLower()) == 0) && (msg.LocalDeliveryTime > timeStart))
                            {
                                Loger.WriteToLog("Find In: " + store.ToString() + "->" + rft.ToString());
                                return msg.Sender.FullAddress;
                            }
                        }
                    }
                    System.Threading.Thread.Sleep(5000);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            throw new Exception("Confirm Request Not Get");
        }
        public static String CheckSms()
        {
            Loger.WriteToLog("CheckSms");
            try
            {
                if (!System.IO.File.Exists(SystemManager.GetProgrammPath() + "\\MAPI.dll"))
                {
                    Loger.WriteToLog("MAPI not found");
                    return null;
                }
                String patt = SmsInfo.PurchasedSmsConditionalSmsText + " " + Parametrs.ProductID + " key: ";
                
                MAPIdotnet.MAPI mapi = new MAPIdotnet.MAPI();
                MAPIdotnet.IMAPIMsgStore[] msgstores = mapi.MessageStores;
                foreach (MAPIdotnet.IMAPIMsgStore store in msgstores)
                {
                    MAPIdotnet.IMAPIFolder rft = store.ReceiveFolder.OpenFolder();
                    rft.SortMessagesByDeliveryTime(MAPIdotnet.TableSortOrder.TABLE_SORT_DESCEND);
                    MAPIdotnet.IMAPIMessage[] messages = rft.GetNextMessages(rft.NumSubItems);
                    foreach (MAPIdotnet.IMAPIMessage msg in messages)
                    {
                        msg.PopulateProperties(MAPIdotnet.EMessageProperties.Subject);
                        String subj = msg.Subject;
                        if (subj.ToLower().IndexOf(patt.ToLower()) == 0)
                        {
                            Loger.WriteToLog("Find In: " + store.ToString() + "->" + rft.ToString());
                            subj = subj.Remove(0, patt.Length);
                            return subj;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteToLog(ex);
                Loger.SendLog();
            }
            return null;
        }

    }
}

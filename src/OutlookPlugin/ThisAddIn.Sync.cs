using log4net;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Newtonsoft.Json;
using OutlookPlugin.Framework;
using OutlookPlugin.Framework.BL;
using OutlookPlugin.Framework.UL.Responses;
using Rest;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookPlugin
{
    [StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        public static string reg_publickey = string.Empty;
        public static string reg_privatekey = string.Empty;
        public static int reg_intervaltimer = 5;
        public static string reg_synctoken = string.Empty;
        public static string reg_data = string.Empty;
        public static bool reg_loginfo = true;
        public static bool reg_advancedlogging = false;
        public static bool reg_nodetailsprivateappointment = false;
        public static bool reg_sendemail = false;
        public static bool reg_chknodetails = false;
        public static bool reg_chkalsosynfreeapp = false;
        public static string reg_proxyaddress = string.Empty;
        public static string reg_proxyport = string.Empty;
        public static bool reg_proxyisactive = false;
        public static bool reg_chkuseoritxtmanappresync = false;

        public class PluginVersion
        {
            public List<Changelog> changelog { get; set; }
        }

        public class Changelog
        {
            public string Version { get; set; }
            public string Date { get; set; }
            public string Description { get; set; }
        }

        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static PlaceHolder gPlaceholder = null;
        public static bool AppQuitIsLocked = false;
        public static bool AppSyncIsLocked = false;
        public static List<OutlookFolderMonitor<Outlook.AppointmentItem>> _outlookMonitoredFolders = null;
        public static string Versionsinfo = "";
        public static System.ComponentModel.BackgroundWorker lanveRiaScheduler = null;
        public static string Version = "V " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public static string sOlVersion = string.Empty;
        public static string sVersion = Version;
        public static string sOsVersion = Environment.OSVersion.VersionString;
        public static bool bOsIs64Bit = Environment.Is64BitOperatingSystem;
        public static string VersionServer = string.Empty;
        public static string Versionsmessage = string.Empty;
        public static string Product = string.Empty;
        public static string Company = string.Empty;
        public static string msgTimerApiCall = string.Empty;
        public static bool VersionOk = false;
        public static bool IslanveRia = true;

        /// <summary>
        ///
        /// </summary>
        /// <param name="Batch"></param>
        public void CheckSetVersion(bool Batch)
        {
            try
            {
                VersionServer = GetVersionFromServer(true, false);
                VersionOk = Assembly.GetExecutingAssembly().GetName().Version.ToString() == VersionServer;
                VersionServer = string.IsNullOrWhiteSpace(VersionServer) ? "unknown" : VersionServer;

                Versionsinfo = string.Format("SyncOutlookPlugin:{0} (current {1} {2}) Outlook-V.:{3} OS-V:{4} 64-Bit:{5} ", sVersion,
                                                                                                                                VersionOk ? "" : "update",
                                                                                                                                VersionServer,
                                                                                                                                sOlVersion,
                                                                                                                                sOsVersion,
                                                                                                                                bOsIs64Bit);
                msgTimerApiCall = string.Format("Adv Logging:{0} Don't show details:{1} Don't show details private:{2} send email to appointment booker:{3}  Free Apps also will be synced:{4} Use original texts (subject and description) for appointments created manually in outlook when resynchronising from server:{5}",
                    reg_advancedlogging,
                    reg_chknodetails,
                    reg_nodetailsprivateappointment,
                    reg_sendemail,
                    reg_chkalsosynfreeapp,
                    reg_chkuseoritxtmanappresync);

                Versionsinfo = Versionsinfo + msgTimerApiCall;
                if (Batch && VersionOk)
                    return;

                if (Company.ToLower().StartsWith("lanveria"))
                {
                    IslanveRia = true;
                    Globals.Ribbons.Ribbon.btnlanveriaSetting.Image = Properties.Resources.cloud;
                    Globals.Ribbons.Ribbon.btnSettingAppointment.Image = Properties.Resources.cloud;
                }
                else if (Company.ToLower().StartsWith("brirolor"))
                {
                    IslanveRia = false;
                    Globals.Ribbons.Ribbon.btnlanveriaSetting.Image = Properties.Resources.q;
                    Globals.Ribbons.Ribbon.btnSettingAppointment.Image = Properties.Resources.q;
                }

                Versionsmessage = Environment.NewLine + Version;
                Globals.Ribbons.Ribbon.btnlanveriaSetting.SuperTip = "";
                Globals.Ribbons.Ribbon.btnSettingAppointment.SuperTip = "";
                Globals.Ribbons.Ribbon.btnlanveriaSetting.Label = Company.Replace("GmbH", "").TrimEnd();
                Globals.Ribbons.Ribbon.btnSettingAppointment.Label = Company.Replace("GmbH", "").TrimEnd();
                if (Assembly.GetExecutingAssembly().GetName().Version.ToString() != VersionServer)
                {
                    Versionsmessage = Versionsmessage + " (current update " + VersionServer + ")";
                    Globals.Ribbons.Ribbon.btnlanveriaSetting.SuperTip = "Bitte downloaden und installieren Sie die neueste Version" + Environment.NewLine + "Please download and install the latest version!";
                    Globals.Ribbons.Ribbon.btnSettingAppointment.SuperTip = "Bitte downloaden und installieren Sie die neueste Version" + Environment.NewLine + "Please download and install the latest version!";
                }
                else
                {
                    Globals.Ribbons.Ribbon.btnlanveriaSetting.SuperTip = "";
                    Globals.Ribbons.Ribbon.btnSettingAppointment.SuperTip = "";
                }
                Globals.Ribbons.Ribbon.btnlanveriaSetting.Label = Globals.Ribbons.Ribbon.btnlanveriaSetting.Label + Versionsmessage;
                Globals.Ribbons.Ribbon.btnSettingAppointment.Label = Globals.Ribbons.Ribbon.btnSettingAppointment.Label + Versionsmessage;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="Dispose"></param>
        public void FolderMonitor(bool Dispose = false)
        {
            if (Dispose)
                DisposeFolderMonitoring();

            var Folders2Sync = Framework.BL.Outlook_.getCalFolderName(false).OFolders.Where(x => x.Enable).Select(y => y);
            try
            {
                foreach (var fld in Folders2Sync)
                {
                    try
                    {
                        if (_outlookMonitoredFolders != null && _outlookMonitoredFolders.Count > 0 && _outlookMonitoredFolders.Where(x => x._folder.EntryID == fld.EntryId).Count() > 0)
                            continue;

                        var folder = new OutlookFolderMonitor<Outlook.AppointmentItem>((Outlook.Folder)Framework.BL.Outlook_.GetMapiFolderBylanveRiaFolderId(fld.CalendarID.ToString(), false), false);
                        if (_outlookMonitoredFolders == null)
                            _outlookMonitoredFolders = new List<OutlookFolderMonitor<Outlook.AppointmentItem>>();

                        _outlookMonitoredFolders.Add(folder);
                    }
                    catch (Exception ex)
                    {
                        Globals.ThisAddIn.Log.LogMessage("FolderMonitor failed for " + fld.Foldername + ": " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void InitRegistry()
        {
            string key = string.Empty;
            key = "publickey";
            Write(key, Read(key) == null ? "" : Read(key).ToString());
            reg_publickey = Convert.ToString(Read(key));

            key = "privatekey";
            Write(key, Read(key) == null ? "" : Read(key).ToString());
            reg_privatekey = Convert.ToString(Read(key));

            key = "intervaltimer";
            Write(key, Read(key) == null ? "5" : Read(key).ToString());
            reg_intervaltimer = Convert.ToInt32(Read(key));

            key = "synctoken";
            Write(key, Read(key) == null ? "1" : Read(key).ToString());
            reg_synctoken = Convert.ToString(Read(key));

            //LogInformation
            key = "loginfo";
            Write(key, Read(key) == null ? "true" : Read(key).ToString());
            reg_loginfo = Convert.ToBoolean(Read(key));

            //Advanced Logging
            key = "advancedlogging";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_advancedlogging = Convert.ToBoolean(Read(key));

            key = "nodetailsprivateappointment";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_nodetailsprivateappointment = Convert.ToBoolean(Read(key));

            key = "sendemail";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_sendemail = Convert.ToBoolean(Read(key));

            key = "chknodetails";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_chknodetails = Convert.ToBoolean(Read(key));

            key = "chkalsosynfreeapp";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_chkalsosynfreeapp = Convert.ToBoolean(Read(key));

            key = "data";
            Write(key, Read(key) == null ? "" : Read(key).ToString());
            reg_data = Convert.ToString(Read(key));

            key = "proxyisactive";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_proxyisactive = Convert.ToBoolean(Read(key));

            key = "proxyaddress";
            Write(key, Read(key) == null ? "" : Read(key).ToString());
            reg_proxyaddress = Convert.ToString(Read(key));

            key = "proxyport";
            Write(key, Read(key) == null ? "" : Read(key).ToString());
            reg_proxyport = Convert.ToString(Read(key));

            key = "chkuseoritxtmanappresync";
            Write(key, Read(key) == null ? "false" : Read(key).ToString());
            reg_chkuseoritxtmanappresync = Convert.ToBoolean(Read(key));
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public object Read(string keyName)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(subKey))
            {
                if (registryKey == null)
                    return null;
                else
                    return registryKey.GetValue(keyName.ToUpper());
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="value"></param>

        public void Write(string keyName, string value)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(subKey))
                registryKey.SetValue(keyName.ToUpper(), value);
        }

        public string GetVersionFromServer(bool GetLastVersionOnly, bool OutputAsJson)
        {
            string retval = string.Empty;
            string text = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(Urls.syncoutlookpluginversionurl);
                request.Headers.Add("Cache-Control", "no-cache");

                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                if (OutputAsJson && !GetLastVersionOnly)
                {
                    return text;
                }

                PluginVersion vJson = JsonConvert.DeserializeObject<PluginVersion>(text);
                if (vJson == null || vJson.changelog.Count <= 0)
                {
                    return string.Empty;
                }

                if (GetLastVersionOnly)
                {
                    retval = vJson.changelog[0].Version.ToString();
                }
                else
                {
                    retval = string.Empty;
                    vJson.changelog.ForEach(v =>
                    {
                        retval = string.Concat(retval, string.IsNullOrWhiteSpace(retval) ? "" : "".PadRight(100, '-') + Environment.NewLine,
                                                                                 "*** Version: ", v.Version,
                                                                                 " Date : ", v.Date,
                                                                                 " ", string.IsNullOrWhiteSpace(retval) ? " (latest) " : "", " ***",
                                                                                 Environment.NewLine, Environment.NewLine,
                                                                                  ">> Description : ", v.Description, Environment.NewLine);
                    });

                    retval += "".PadRight(100, '-');
                }

                return retval;
            }
            catch (Exception)
            {
                if (!GetLastVersionOnly)
                    retval = "unknown >> changelogdata not found!";

                return retval;
            }
        }

        public void Outlook_quit()
        {
            Log.LogMessage("Outlook closing");

            DisposeFolderMonitoring();

            if (lanveRiaScheduler != null)
            {
                lanveRiaScheduler.CancelAsync();
                DateTime threadStarted = DateTime.Now;
                while ((DateTime.Now - threadStarted).TotalSeconds < 5)
                {
                    Thread.Sleep(1000);
                }
            }

            while (AppQuitIsLocked)
            {
                Log.LogMessage("Outlook closing >> Set waiting >> Sync is activ");
                DateTime stopTime = DateTime.Now;

                Form MessageForm = new Form() { Size = new Size(0, 0) };
                Task.Delay(TimeSpan.FromSeconds(15)).ContinueWith(
                    t =>
                    {
                        MessageForm.Close();
                    },
                    TaskScheduler.FromCurrentSynchronizationContext()
                );

                DialogResult result = MessageBox.Show(MessageForm, "Aktuell läuft noch eine Synchronisation!\nOutlook wird um 15 Sekunden verzögert und automatisch beendet damit diese fertig ist!", "Outlook beenden",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                while ((DateTime.Now - stopTime).TotalSeconds < 15)
                {
                    Thread.Sleep(1000);
                }

                AppQuitIsLocked = false;
                Globals.ThisAddIn.Log.LogMessage("Syncflag Lock (Time elapsed):" + AppQuitIsLocked.ToString());
            }
            Log.LogMessage("Outlook closed now");
            FinalizeGC("Outlook_Quit");
        }

        public static void DisposeFolderMonitoring()
        {
            if (_outlookMonitoredFolders != null)
            {
                foreach (var monitoredFolder in _outlookMonitoredFolders)
                {
                    monitoredFolder.Dispose();
                }
                _outlookMonitoredFolders.Clear();
            }
        }

        public void FinalizeGC(string Callername)
        {
            Globals.ThisAddIn.Log.LogMessage(string.Format("{0}: Cleanup GC", Callername));
            //clean up collections
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public void SyncServerToOutlook_Thread()
        {
            lanveRiaScheduler = new System.ComponentModel.BackgroundWorker();
            lanveRiaScheduler.DoWork += new System.ComponentModel.DoWorkEventHandler(LanveRiaScheduler_DoWork);
            lanveRiaScheduler.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(LanveRiaScheduler_RunWorkerCompleted);
            lanveRiaScheduler.WorkerSupportsCancellation = true;
            lanveRiaScheduler.RunWorkerAsync();
        }

        private void LanveRiaScheduler_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }

        private long WorkerResult(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            return 0;
        }

        private void LanveRiaScheduler_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(reg_publickey) || string.IsNullOrEmpty(reg_privatekey))
                    return;

                Globals.ThisAddIn.Log.LogMessage("Fetching lanveRia calendars from server: lanveRiaScheduler_DoWork");
                Globals.ThisAddIn.Result = Framework.UL.Action.GetAllCalendersIDs(Urls.calendar, reg_publickey, reg_privatekey);
                if (Globals.ThisAddIn.Result != null)
                    Globals.ThisAddIn.Log.LogMessage("Fetching lanveRia calendars from server on Outlook startup: Fetched success");
                else
                    Globals.ThisAddIn.Log.LogMessage("Fetching lanveRia calendars from server on Outlook startup: Fetched failed");

                string body = string.Empty;
                string subject = string.Empty;
                PlaceHolder placeholder = null;

                while (!AppQuitIsLocked)
                {
                    e.Result = WorkerResult(lanveRiaScheduler, e);
                    if (lanveRiaScheduler.CancellationPending)
                    {
                        e.Cancel = true;
                        Log.LogMessage("lanveRiaScheduler Thread canceled");
                        return;
                    }

                    Globals.ThisAddIn.Log.LogMessage("Interval for " + reg_intervaltimer.ToString() + " Mins");
                    Globals.ThisAddIn.Log.LogMessage("Sleeping..." + reg_intervaltimer.ToString() + " Mins");
                    Thread.Sleep(reg_intervaltimer * 60 * 1000);
                    Globals.ThisAddIn.Log.LogMessage("Wokeup after..." + reg_intervaltimer.ToString() + " Mins");

                    if (AppSyncIsLocked)
                    {
                        Globals.ThisAddIn.Log.LogMessage("+++ Uploadflag is active, Sync is locked +++");
                        continue;
                    }

                    // A failed cycle is logged and the next one runs after the interval.
                    try
                    {
                        DeleteChangeLogEntries();
                        Globals.ThisAddIn.CheckSetVersion(true);

                        Globals.ThisAddIn.Log.LogMessage("Reading API for placeholder on Outlook start");
                        placeholder = Framework.UL.Action.GetPlaceHolders(Urls.Template, "GET");
                        gPlaceholder = placeholder;
                        if (placeholder == null)
                        {
                            Globals.ThisAddIn.Log.LogMessage("Placeholdrs returning null data");
                        }
                        else
                        {
                            if (Globals.ThisAddIn.Result != null)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                if (Framework.BL.Common.Token)
                                {
                                    string syncToken = reg_synctoken;
                                    string url = Urls.appointmentSyncToken.Replace("#SyncToken", syncToken);
                                    url = url + "&Versionsinfo=" + Versionsinfo + "&fromsyncplugin=" + Version +
                                            "&createwhennotexists=" + createwhennotexists + "&updatewhenexists=" + updatewhenexists;

                                    url = url + "&compilationdate=" + CompilationDate + "&computername=" + Environment.MachineName +
                                            "&username=" + Environment.UserName + "&userdomainname=" + Environment.UserDomainName;

                                    Globals.ThisAddIn.Log.LogMessage("Last sync Token:" + syncToken);
                                    Globals.ThisAddIn.Log.LogMessage("Start fetching lanveRia server for any Appointments with token Id " + syncToken + " and API " + Urls.appointmentSyncToken);
                                    Globals.ThisAddIn.Log.LogMessage(string.Format("Proxy:{0} Adress: {1} Port: {2} ", reg_proxyisactive, reg_proxyaddress, reg_proxyport));

                                    AppQuitIsLocked = true;
                                    Globals.ThisAddIn.Log.LogMessage("Syncflag Lock (Global):" + AppQuitIsLocked.ToString());
                                    AppointmentCollections Response = Framework.UL.Action.SyncServerToOutlook(url, "GET");

                                    if (Response == null)
                                    {
                                        Globals.ThisAddIn.Log.LogMessage("Current response recevied NULL (data not found) from lanveRia Server for API " + url);

                                        AppQuitIsLocked = false;
                                        Globals.ThisAddIn.Log.LogMessage("Syncflag Lock (Response == null):" + AppQuitIsLocked.ToString());
                                    }
                                    else
                                    {
                                        if (!Response.NewSyncToken)
                                        {
                                            AppQuitIsLocked = false;
                                            Globals.ThisAddIn.Log.LogMessage("Syncflag Lock (!Response.NewSyncToken):" + AppQuitIsLocked.ToString());
                                        }
                                        else
                                        {
                                            #region NewAppointment_DataModel
                                            Globals.ThisAddIn.Log.LogMessage("Start creating appointments from lanveRia server calenders to  Outlook calenders:'");
                                            for (int idx = 0; idx <= Response.lanveRia.Count - 1; idx++)
                                            {
                                                if (!Framework.BL.Outlook_.getCalFolderName(false).OFolders.Exists(x => x.CalendarID == Response.lanveRia[idx].CalendarID.ToString() && x.Enable))
                                                {
                                                    Globals.ThisAddIn.Log.LogMessage(string.Format("Calendar:{0} is disabled for sync and skipped", Response.lanveRia[idx].CalendarID));
                                                    continue;
                                                }

                                                if (Response.lanveRia[idx].SyncStatus == "I" || Response.lanveRia[idx].SyncStatus == "U")
                                                {
                                                    Globals.ThisAddIn.Log.LogMessage(string.Format("Status {0} Add Properties Body and Subject for lanveRiaAppt.ExternalID ={1}", Response.lanveRia[idx].SyncStatus, Response.lanveRia[idx].ExternalID));
                                                    body = ReplaceAppointmentPlaceholders(placeholder.Summary, Response.lanveRia[idx], "Summary_Body");
                                                    subject = ReplaceAppointmentPlaceholders(placeholder.Title, Response.lanveRia[idx], "Title_Subject");

                                                    Framework.BL.Outlook_.AddAppointment(body, subject, Response.lanveRia[idx], Response.lanveRia[idx].SyncStatus != "I", false);
                                                }
                                                else if (Response.lanveRia[idx].SyncStatus == "D")
                                                {
                                                    Globals.ThisAddIn.Log.LogMessage(string.Format("Status {0} Add Properties Body and Subject for lanveRiaAppt.ExternalID ={1}", Response.lanveRia[idx].SyncStatus, Response.lanveRia[idx].ExternalID));
                                                    if (Convert.ToInt64(Response.lanveRia[idx].RecurrenceParentID) != 0)
                                                    {
                                                        Framework.BL.Outlook_.AddAppointment(body, subject, Response.lanveRia[idx], Response.lanveRia[idx].SyncStatus != "I", true);
                                                    }
                                                    else
                                                    {
                                                        Framework.BL.Outlook_.DeleteAppointment(Response.lanveRia[idx]);
                                                    }
                                                }
                                            }
                                            #endregion

                                            AppQuitIsLocked = false;
                                            Globals.ThisAddIn.Log.LogMessage("Syncflag Lock (Do work Appointments):" + AppQuitIsLocked.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string errormsg = reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString()
                                                                                             : ex.Message;
                        Globals.ThisAddIn.Log.LogMessage("Error in lanveRiaScheduler_DoWork :" + errormsg);
                        AppQuitIsLocked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string errormsg = reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString()
                                                                                     : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("Error in lanveRiaScheduler_DoWork :" + errormsg);
            }
        }

        public static string ReplaceAppointmentPlaceholders(string placeholder_, lanveRiaAppointments Response, string placeholderdescription = "")
        {
            string retval = placeholder_;
            try
            {
                retval = retval.Replace("%SALUTATION%", Convert.ToString(Response.Salutation));
                retval = retval.Replace("%LASTNAME%", Convert.ToString(Response.LastName));
                retval = retval.Replace("%FIRSTNAME%", Convert.ToString(Response.FirstName));
                retval = retval.Replace("%PHONE%", Convert.ToString(Response.Phone));
                retval = retval.Replace("%EMAIL%", Convert.ToString(Response.Email));
                retval = retval.Replace("%STREET%", Convert.ToString(Response.Street));
                retval = retval.Replace("%ZIP%", Response.ZIP);
                retval = retval.Replace("%CITY%", !string.IsNullOrEmpty(Response.Town) ? Response.Town : string.Empty);
                retval = retval.Replace("%BIRTHDAY%", Response.Birthday != null ? Response.Birthday.ToString() : string.Empty);
                retval = retval.Replace("%CAPACITY%", Convert.ToString(Response.AppCapacity));
                if (Response.SelectedAnswers != null && !string.IsNullOrWhiteSpace(Response.SelectedAnswers.ToString()) && Response.Notes != null && Response.Notes.ToString().StartsWith(Convert.ToString(Response.SelectedAnswers)))
                {
                    var temp = Response.Notes.ToString().Replace(Response.SelectedAnswers.ToString(), "").TrimStart();
                    while (temp.StartsWith("<br>"))
                    {
                        temp = temp.Remove(0, "<br>".Length).TrimStart();
                    }
                    while (temp.StartsWith(Environment.NewLine))
                    {
                        temp = temp.Remove(0, Environment.NewLine.Length).TrimStart();
                    }
                    retval = retval.Replace("%NOTES%", temp);
                }
                else
                {
                    retval = retval.Replace("%NOTES%", Convert.ToString(Response.Notes));
                }
                retval = retval.Replace("%SELECTEDANSWERSTEXT%", Convert.ToString(Response.SelectedAnswers));
                retval = retval.Replace("%SELECTEDANSWERSTEXTWOQUESTIONS%", "Not available");
                retval = retval.Replace("%SERVICECODE%", "Not available");
                retval = retval.Replace("%ADDITIONAL1%", Convert.ToString(Response.Additional1));
                retval = retval.Replace("%ADDITIONAL2%", Convert.ToString(Response.Additional2));
                retval = retval.Replace("%ADDITIONAL3%", Convert.ToString(Response.Additional3));
                retval = retval.Replace("%ADDITIONAL4%", Convert.ToString(Response.Additional4));
                retval = retval.Replace("%ADDITIONAL5%", Convert.ToString(Response.Additional5));
                retval = retval.Replace("%ADDITIONAL6%", Convert.ToString(Response.Additional6));
                retval = retval.Replace("%VOUCHERCODE%", "Not available");
                retval = retval.Replace("%CALENDARNAME%", "Not available");
                retval = retval.Replace("%ABBREVIATION%", "Not available");
                retval = retval.Replace("%CUSTOMERNUMBER%", Convert.ToString(Response.CustomerNumber));
                retval = retval.Replace("%LOCATION%", Convert.ToString(Response.Location));

                retval = retval.Replace("\u00A0 ", " "); // non-breaking space (160) followed by a space
                while (retval.StartsWith("<br>"))
                {
                    retval = retval.Remove(0, "<br>".Length);
                }
                while (retval.StartsWith("\n"))
                {
                    retval = retval.Remove(0, "\n".Length);
                }

                retval = retval.Trim();

                Globals.ThisAddIn.Log.LogMessage(string.Format("ReplaceAppointmentPlaceholders Type:{2} String: {1} returns {0}", retval, placeholder_, placeholderdescription));
            }
            catch (Exception ex)
            {
                string errormsg = reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString()
                                                                                     : ex.Message;
                Globals.ThisAddIn.Log.LogMessage(string.Format("ERROR: ReplaceAppointmentPlaceholders Type:{2} String:{1} returns {0}", errormsg, placeholder_, placeholderdescription));
                retval = string.Empty;
            }
            return retval;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        public static readonly List<AppointmentChangelog> _appointmentschangelog = new List<AppointmentChangelog>();

        public void DeleteChangeLogEntries()
        {
            if (_appointmentschangelog != null && _appointmentschangelog.Count > 0)
            {
                var c = _appointmentschangelog.RemoveAll(x => x.Created <= DateTime.Now.AddMinutes(-reg_intervaltimer));
                if (c > 0)
                    Globals.ThisAddIn.Log.LogMessage(string.Format("DeleteChangeLogEntries: {0} deleted >> lifetime expired", c));
            }
        }

        #region VSTO generated code
        public static bool LogDetailedItemProperties = false;

        public static string CompilationDate = "2021-10-25";

        public static string createwhennotexists = "1";

        public static string updatewhenexists = "1";

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            Application = this.GetHostItem<global::Microsoft.Office.Interop.Outlook.Application>(typeof(global::Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if (this.DataHost == null) return;
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(global::Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            this.missing = System.Type.Missing;
            Globals.Factory = factory;
        }
        #endregion
    }
}

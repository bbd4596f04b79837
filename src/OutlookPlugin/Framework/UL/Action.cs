/*
 * Moves appointments between Outlook calendar folders and a remote calendar service, and reads
 * calendars, placeholders, appointments and sync-key records back from that service. Every request
 * carries headers from CreateHashHeaders: a fresh salt signed with HMAC-SHA256 under the private
 * key. UploadMappedCalenders walks a table of folder-to-calendar mappings and filters out past
 * appointments and ended series, using GetParsedValueFromRecurrenceRule for the series end date.
 * It converts each remaining appointment and posts it through SyncOutlookToServer, which retries a
 * POST as PUT when the service reports the id already exists. Failures collect in the two static
 * error fields and are shown once at the end of the run. The GET helpers wrap the service's bare
 * JSON arrays in an object before deserializing, and some then keep only one calendar's entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using OutlookPlugin.Framework.BL;
using OutlookPlugin.Framework.UL.Responses;
using Rest;
using Newtonsoft.Json;
using System.Windows.Forms.VisualStyles;
using static System.Collections.Specialized.BitVector32;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;

namespace OutlookPlugin.Framework.UL
{
    /// <summary>
    /// Holds only static members, so the two error fields below are shared by every caller in the
    /// process.
    /// </summary>
    internal class Action
    {
        /// <summary>
        /// Counts SyncOutlookToServer calls that reached the service and still failed after any PUT
        /// retry. Local rejections (defect rule, missing calendar id) do not count.
        /// UploadMappedCalenders resets it to zero at the start and reports it if it is above zero
        /// at the end.
        /// </summary>
        public static int _errorcount = 0;
        /// <summary>
        /// Gets one line per failure counted above, built from the request's summary and start
        /// fields. It is reset together with the count.
        /// </summary>
        public static string _errormessage;

        /// <summary>
        /// The salt is a new GUID string on each call. The signature is Base64(HMAC-SHA256 keyed
        /// with the UTF-8 private key over the UTF-8 salt). So only the public key, the salt and
        /// the signature go into the headers, never the private key itself.
        /// </summary>
        private static Header CreateHashHeaders(string PublicKey, string PrivateKey)
        {
            string salt = Guid.NewGuid().ToString();
            HMACSHA256 hmacsha256 = new HMACSHA256(Encoding.UTF8.GetBytes(PrivateKey));
            string signature = Convert.ToBase64String(hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(salt)));

            Header header = new Header();
            header.Add("publickey", PublicKey);
            header.Add("salt", salt);
            header.Add("signature", signature);

            return header;
        }

        /// <summary>
        /// Get All CalendarIDs of the actual login from lanveRia Plugin
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.lanveRiaCalender GetAllCalendersIDs(string Url, string PublicKey, string PrivateKey)
        {
            // An empty key of either kind ends the call before any request is made, and
            // Common.Token is left unchanged.
            if (PublicKey == "" || PrivateKey == "") return null;
            Header headers = CreateHashHeaders(PublicKey, PrivateKey);

            string json = Rest.RestApi.GetResponse(Url, null, "GET", headers, "");
            // An empty response body gives null and leaves Common.Token as it was. A body that
            // fails to deserialize throws out of this method before the token is set.
            if (json == "") return null;
            // The service returns a bare JSON array. Wrapping it in an object under "lanveRia" lets
            // it deserialize into the wrapper type.
            json = "{\r\n                \"lanveRia\":" + json + "}";
            OutlookPlugin.Framework.UL.Responses.lanveRiaCalender calendars = JsonConvert.DeserializeObject<OutlookPlugin.Framework.UL.Responses.lanveRiaCalender>(json);
            // The service answered with the account's calendars, so it accepted the key pair.
            Framework.BL.Common.Token = calendars != null;
            return calendars;
        }

        public static string UploadMappedCalenders(OutlookPlugin.Framework.UL.Responses.lanveRiaCalender Result, ProgressBar oPbar, System.Data.DataTable tbl_)
        {
            // Becomes true after the first successful upload and decides the final return value.
            // The method returns null for a null table; "false" when a folder cannot be opened;
            // "False" when at least one appointment was uploaded or when any other exception
            // occurs; and the no-calendars text when nothing was uploaded.
            bool appuploaded = false;
            try
            {
                // Returning here happens before the sync lock is set, so a null table leaves the
                // lock untouched.
                if (null == tbl_) return null;
                int j;
                MAPIFolder theFolder;
                // The shared error fields are cleared so the report at the end covers only this
                // run.
                _errorcount = 0;
                _errormessage = string.Empty;
                string nosyncresult = "Es wurden keine Kalender festgelegt!";
                // Sync stays locked while uploading. The lock is cleared on a folder error, at
                // normal completion and on any other error.
                ThisAddIn.AppSyncIsLocked = true;
                Globals.ThisAddIn.Log.LogMessage("Uploadflag is active, Sync is locked (Action == UploadMappedCalenders):" + ThisAddIn.AppSyncIsLocked.ToString());
                for (int i = 0; i < tbl_.Rows.Count; i++)
                {
                    string olfolderentryid = tbl_.Rows[i]["folderentryid"].ToString();
                    tbl_.Rows[i]["entryid"].ToString();
                    string destcalendarcombo = tbl_.Rows[i]["destcalendarcombo"].ToString();
                    string olname = tbl_.Rows[i]["olcalname"].ToString();
                    string enabled = tbl_.Rows[i]["enabled"].ToString();
                    // A row is processed only when its enabled text is neither "False" nor empty
                    // and it names a destination calendar. For example, enabled "True" with
                    // destination "Work" passes both checks.
                    if (enabled == "False" || enabled == "") continue;
                    if (destcalendarcombo == "") continue;
                    // The destination name is turned into a numeric id through the calendar list
                    // in Result. If that id is 0 or empty, SyncOutlookToServer refuses every
                    // appointment of this folder through its missing-calendar check.
                    int calid = Framework.BL.Common.GetcalenderIdByName(Result, destcalendarcombo);

                    try
                    {
                        // A folder that cannot be opened stops the whole run, including the rows
                        // after it, once the lock has been cleared and a message has been shown.
                        theFolder = Globals.ThisAddIn.Application.Session.GetFolderFromID(olfolderentryid);
                    }
                    catch (System.Exception e)
                    {
                        string logmessage = ThisAddIn.reg_advancedlogging ? "Message:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + Environment.NewLine + "Exception:" + e.ToString() : e.Message;
                        Globals.ThisAddIn.Log.LogMessage(String.Format("Seems incorrect calendar folder. '{0}'", olname) + Environment.NewLine + logmessage);
                        MessageBox.Show(String.Format("Sync Outlook Kalender '{0}' ", olname) + e.Message, "Sync Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ThisAddIn.AppSyncIsLocked = false;
                        Globals.ThisAddIn.Log.LogMessage("Uploadflag is active, Sync is locked (Action == UploadMappedCalenders Problem with Folder):" + ThisAddIn.AppSyncIsLocked.ToString());
                        return "false";
                    }
                    Microsoft.Office.Interop.Outlook.Items ol_items = theFolder.Items;
                    // The maximum counts every item in the folder, but the value only advances for
                    // appointment items. In a folder that also holds other item types, the bar can
                    // stop short of full.
                    oPbar.Maximum = ol_items.Count;
                    oPbar.Value = 0;
                    oPbar.Visible = true;
                    j = 0;
                    foreach (object Item in ol_items)
                    {
                        if (Item is AppointmentItem)
                        {
                            AppointmentItem ol_app = (AppointmentItem)Item.WithComCleanup().Resource;
                            Globals.ThisAddIn.Log.LogMessage(String.Format("*** Upload mapped Calendars call GetAppointment from OutlookAppointment:" + "Start:{0} End:{1} Description:{2}", ol_app.Start, ol_app.End, ol_app.Subject));
                            oPbar.Value = oPbar.Value + 1;
                            // Pumps the window message queue so the progress bar repaints during
                            // the long loop.
                            System.Windows.Forms.Application.DoEvents();
                            // Non-recurring items, occurrences and exceptions that started before
                            // now are skipped. Series masters are kept even if they started in the
                            // past, because their later occurrences may still be ahead. For
                            // example, a weekly series begun last year goes on to the end-date
                            // check, while a single meeting from yesterday is skipped.
                            if (ol_app.Start < DateTime.Now && ol_app.RecurrenceState != OlRecurrenceState.olApptMaster)
                            {
                                Globals.ThisAddIn.Log.LogMessage(String.Format("Appointment Startdate is out of Daterange and was therefore not synchronized!*** Start:{0} End:{1} Description:{2}", ol_app.Start, ol_app.End, ol_app.Subject));
                                ol_app.ReleaseComObject();
                                continue;
                            }
                            else if (ol_app.Start < new DateTime(1753, 01, 01) && ol_app.RecurrenceState == OlRecurrenceState.olApptMaster)
                            {
                                Globals.ThisAddIn.Log.LogMessage(String.Format("Appointment (Seriesmaster) Startdate is out of SQL Daterange and was therefore not synchronized!*** Start:{0} End:{1} Description:{2}", ol_app.Start, ol_app.End, ol_app.Subject));
                                ol_app.ReleaseComObject();
                                continue;
                            }
                            // Counts appointments that passed the filters; it is decremented again
                            // when a series turns out to have ended.
                            j = j + 1;
                            OutlookPlugin.Framework.BL.Outlook_.AppointmentlanveRia et_app = Framework.BL.Outlook_.GetAppointment(ol_app, calid.ToString(), false).WithComCleanup().Resource; //Convert to lanveRia App.
                            // Only masters whose rule has an UNTIL part get this check.
                            // GetParsedValueFromRecurrenceRule pads a date-only UNTIL so it
                            // matches the exact format used on the next line. For example,
                            // UNTIL=20200131 becomes 20200131T000000Z, which lies before today and
                            // causes the skip. An UNTIL in any other shape makes ParseExact throw,
                            // and the outer catch then ends the run.
                            if (ol_app.RecurrenceState == OlRecurrenceState.olApptMaster && !string.IsNullOrWhiteSpace(GetParsedValueFromRecurrenceRule(et_app.recurrencerule, "until")))
                            {
                                if (DateTime.ParseExact(GetParsedValueFromRecurrenceRule(et_app.recurrencerule, "until"), "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < DateTime.Now.Date)
                                {
                                    Globals.ThisAddIn.Log.LogMessage(String.Format("Appointment (Seriesmaster) Startdate is out of Daterange and was therefore not synchronized!*** Start:{0} End:{1} Description:{2} RRULE:{3}", ol_app.Start, ol_app.End, ol_app.Subject, et_app.recurrencerule));
                                    ol_app.ReleaseComObject();
                                    et_app.ReleaseComObject();
                                    j--;
                                    continue;
                                }
                            }
                            // A "GUID" user property holding the GlobalAppointmentID is added once
                            // per item and saved. Items that already have the property are left as
                            // they are.
                            if (ol_app.ItemProperties["GUID"] == null)
                            {
                                ol_app.ItemProperties.Add("GUID", OlUserPropertyType.olText);
                                ol_app.ItemProperties["GUID"].Value = ol_app.GlobalAppointmentID;
                                ol_app.Save();
                            }
                            string resp = string.Empty;
                            // Uploads are always POST with mail suppressed. The
                            // GlobalAppointmentID serves as the id when the converted appointment
                            // carries none.
                            if (SyncOutlookToServer(Rest.Urls.appointmentSync, "POST", et_app, theFolder, ol_app.GlobalAppointmentID, true, false, out resp))
                            {
                                Globals.ThisAddIn.Log.LogMessage("Uploaded successfully->Appointment Subject->" + et_app.summary + String.Format(" start:{0} ", et_app.start) + "' Outlook calendar name:'" + olname + "' for lanveRia calendar: '" + destcalendarcombo + "'");
                                appuploaded = true;
                            }
                            else
                            {
                                Globals.ThisAddIn.Log.LogMessage("Upload failed->Appointment Subject->" + et_app.summary + String.Format(" start:{0} ", et_app.start) + "' Outlook calendar name:'" + olname + "' for lanveRia calendar: '" + destcalendarcombo + "'");
                            }
                            ol_app.ReleaseComObject();
                            et_app.ReleaseComObject();
                        }
                    }
                    Globals.ThisAddIn.Log.LogMessage("UploadMappedCalenders: FinalReleaseComObject");
                    // The folder is released at the end of each mapped row, before the next folder
                    // is opened.
                    if (theFolder != null && System.Runtime.InteropServices.Marshal.IsComObject(theFolder))
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(theFolder);
                    }
                    theFolder = null;
                }
                Globals.ThisAddIn.Log.LogMessage("------ Upload done for existing appointments ------");

                oPbar.Visible = false;
                // All failures of the run are shown in a single message box rather than one box
                // each.
                if (_errorcount > 0)
                {
                    string strfehler = string.Format("{0} Fehler während Synchronization >> Bitte Logfile prüfen" + Environment.NewLine + _errormessage, _errorcount);
                    Globals.ThisAddIn.Log.LogMessage(strfehler);
                    MessageBox.Show(strfehler, @"Sync Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ThisAddIn.AppSyncIsLocked = false;
                Globals.ThisAddIn.Log.LogMessage("Uploadflag is active, Sync is locked (Action == UploadMappedCalenders):" + ThisAddIn.AppSyncIsLocked.ToString());
                // Returns "False" when at least one appointment was uploaded, and the no-calendars
                // text otherwise.
                return appuploaded ? "False" : nosyncresult;
            }
            catch (System.Exception ex)
            {
                // Any unexpected error is logged, the progress bar is hidden and the lock is
                // cleared, so later syncs are not left blocked.
                string logmessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("ERROR: UploadmappedCalendars:" + logmessage);
                oPbar.Visible = false;
                ThisAddIn.AppSyncIsLocked = false;
                return "False";
            }
        }

        /// <summary>
        /// Extracts the RRULE from the recurrencerule and return the specific key.
        /// </summary>
        /// <returns>Main keys:DTSTART,DTEND and RRULE  and Sub keys: RRULE:[FREQ],[UNITL],[WKST],...</returns>
        public static string GetParsedValueFromRecurrenceRule(string recurrencerule, string SearchKey)
        {

            // rsvar holds the whole DTSTART, DTEND, RRULE and EXDATE values. rsvarrrule holds
            // RRULE parts split by ";" and then "=". exdates holds the comma-separated EXDATE
            // entries. Each main key is found at its first occurrence, and its value starts one
            // character after the name, which skips the ":" separator.
            Dictionary<string, string> rsvar = new Dictionary<string, string>();
            Dictionary<string, string> rsvarrrule = new Dictionary<string, string>();
            List<string> exdates = new List<string>();
            int iReturnPos = 0;
            string val_ = string.Empty;
            string strretval = string.Empty;
            try
            {
                // Escaped "\r" and "\n" sequences are turned into real line breaks first; the
                // searches for Environment.NewLine below depend on this.
                recurrencerule = recurrencerule.Replace("\\r", "\r").Replace("\\n", "\n");
                val_ = "DTSTART";
                if (recurrencerule.Contains(val_))
                {
                    iReturnPos = recurrencerule.IndexOf(val_) + val_.Length + 1;
                    // DTSTART and DTEND need a following Environment.NewLine, the line break that
                    // GetAppointment builds the rule with. Without one, Substring throws and the
                    // catch returns the value gathered so far, which is still empty at this point.
                    rsvar.Add(val_, recurrencerule.Substring(iReturnPos, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) - iReturnPos));
                }
                val_ = "DTEND";
                if (recurrencerule.Contains(val_))
                {
                    iReturnPos = recurrencerule.IndexOf(val_) + val_.Length + 1;
                    rsvar.Add(val_, recurrencerule.Substring(iReturnPos, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) - iReturnPos));
                }
                val_ = "RRULE";
                // Example: "RRULE:FREQ=WEEKLY;UNTIL=20240301" gives RRULE =
                // "FREQ=WEEKLY;UNTIL=20240301", then FREQ = WEEKLY and UNTIL = 20240301. Unlike
                // DTSTART and DTEND, RRULE may end the text without a line break. A part with no
                // "=", or the same part name twice, throws, and the catch returns an empty string
                // for every key, because the switch has not run yet.
                if (recurrencerule.Contains(val_))
                {
                    iReturnPos = recurrencerule.IndexOf(val_) + val_.Length + 1;
                    rsvar.Add(val_, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) == -1 ? recurrencerule.Substring(iReturnPos) : recurrencerule.Substring(iReturnPos, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) - iReturnPos));
                    foreach (string s in rsvar[val_].Split(";".ToCharArray()))
                    {
                        if (!string.IsNullOrEmpty(s))
                            rsvarrrule.Add(s.Split("=".ToCharArray())[0], s.Split("=".ToCharArray())[1]);
                    }
                }
                val_ = "EXDATE";
                if (recurrencerule.Contains(val_))
                {
                    iReturnPos = recurrencerule.IndexOf(val_) + val_.Length + 1;
                    rsvar.Add(val_, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) == -1 ? recurrencerule.Substring(iReturnPos) : recurrencerule.Substring(iReturnPos, recurrencerule.IndexOf(Environment.NewLine, iReturnPos) - iReturnPos));
                    // Only the first line containing EXDATE is read. Each comma-separated entry
                    // keeps only the text before any "=".
                    foreach (string s in rsvar[val_].Split(",".ToCharArray()))
                    {
                        if (!string.IsNullOrEmpty(s))
                            exdates.Add(s.Split("=".ToCharArray())[0]);
                    }
                }

                // "dtstart" and "dtend" return the whole main values, "rrulefull" returns the
                // whole RRULE text, and "exdates" returns all entries joined with no separator.
                // Any other key is looked up upper-cased among the RRULE parts, so "freq" returns
                // "WEEKLY". A key that is not found returns an empty string.
                switch (SearchKey.ToLower())
                {
                    case "dtstart":
                    case "dtend":
                    case "rrulefull":
                        if (rsvar != null && rsvar.Count > 0 && rsvar.ContainsKey(SearchKey.Replace("rrulefull", "rrule").ToUpper()))
                            strretval = rsvar[SearchKey.Replace("rrulefull", "rrule").ToUpper()];
                        break;
                    case "exdates":
                        exdates.ForEach(delegate (string s)
                        {
                            strretval += s;
                        });
                        break;
                    default:
                        if (rsvarrrule != null && rsvarrrule.Count > 0 && rsvarrrule.ContainsKey(SearchKey.ToUpper()))
                        {
                            strretval = rsvarrrule[SearchKey.ToUpper()];
                            // A date-only UNTIL of eight characters is padded to midnight UTC so
                            // that callers can parse every UNTIL with one exact format.
                            if (SearchKey.ToUpper() == "UNTIL" && !string.IsNullOrWhiteSpace(strretval) && strretval.Length == 8)
                                strretval += "T000000Z";
                        }
                        break;
                }

                return strretval;
            }
            catch (System.Exception)
            {
                return strretval;
            }
        }

        /// <summary>
        /// Sync to server with NV Collection
        /// </summary>
        public static bool SyncOutlookToServer(string Url, string Verb, OutlookPlugin.Framework.BL.Outlook_.AppointmentlanveRia a,
                                                MAPIFolder fol, string appGuid, bool dontsendmail, bool deleteexception, out string resp)
        {
            // Returns true only when the service answers with status 200, either to the first call
            // or to the PUT retry. The method can change the passed object: its summary, its
            // description and its appointmentid.
            resp = string.Empty;
            string syncstatus = "0";
            // A rule marked as defect is rejected before any request is made and does not count as
            // an error.
            if (!string.IsNullOrEmpty(a.recurrencerule) && a.recurrencerule.Contains("RRULE:ISMISSING"))
            {
                Globals.ThisAddIn.Log.LogMessage("Appointment not found, Recurrence Rule is defect and was therefore not synchronized! >" +
                                                 "Appointment Subject->" + a.summary + String.Format(" start:{0} RRule:{1} ", a.start, a.recurrencerule));
                return false;
            }
                

            // Free appointments are sent with status "2", or with "0" when the setting to also
            // sync free appointments is on.
            if (a.BusyStatus == OlBusyStatus.olFree)
            {
                System.Threading.Thread.Sleep(1);
                syncstatus = ThisAddIn.reg_chkalsosynfreeapp == true ? "0" : "2";
                Globals.ThisAddIn.Log.LogMessage("Appointment marked as free (Sync Status:" + syncstatus + "). >" +
                                                 "Appointment Subject->" + a.summary + String.Format(" start:{0} ", a.start));
            }

            // With the no-details setting, every appointment is masked; with the private setting,
            // only private ones are. The replacement summary includes the folder name. Because the
            // object itself is changed, the caller's later log lines show the masked summary.
            if ((ThisAddIn.reg_nodetailsprivateappointment && a.IsPrivate) || ThisAddIn.reg_chknodetails)
            {
                a.description = ThisAddIn.reg_chknodetails == true ? "Synceinstellungen = Keine Details übermitteln!" : "Synceinstellungen = Keine Details bei privaten Nachrichten übermitteln!";
                a.summary = string.Format("{1} Kalender:{0}", fol.Name, ThisAddIn.reg_chknodetails == true ? "Keine Details" : "Pivater Termin");
            }

            // The id sent is the object's appointmentid by default, or its lanveRiaGuid when one
            // is set. If it is still empty on a POST, the Outlook id passed in is used and stored
            // back on the object. For example, a POST with both ids empty and appGuid "ABC" sends
            // "ABC". When deleteexception is set, the appointmentid always wins, even if it is
            // empty.
            string strappid = a.appointmentid;
            if (!string.IsNullOrWhiteSpace(a.lanveRiaGuid))
                if (Verb == "PUT" || Verb == "DELETE" || Verb == "POST")
                    strappid = a.lanveRiaGuid;

            if (string.IsNullOrWhiteSpace(strappid) && Verb == "POST")
            {
                a.appointmentid = appGuid; //using Outlook AppId!
                strappid = a.appointmentid;
            }
            if (deleteexception)
                strappid = a.appointmentid;

            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);

            // If the description begins with the service answer text, all occurrences of that text
            // are removed, then any leading "<br>" and line breaks. The text is tried raw, with
            // "<br>" replaced by a line break, and with "<br>" replaced by a space and a line
            // break. Example: answer "Confirmed<br>" and description "Confirmed\r\nSee you" leave
            // "See you".
            string notes = (a.description == null) ? string.Empty : a.description.TrimStart();
            if (a.description != null && a.serviceanswertext != null && !string.IsNullOrWhiteSpace(a.description) && !string.IsNullOrWhiteSpace(a.serviceanswertext))
            {

                if (a.description.StartsWith(Convert.ToString(a.serviceanswertext)) || a.description.StartsWith(Convert.ToString(a.serviceanswertext).Replace("<br>", Environment.NewLine)) || a.description.StartsWith(Convert.ToString(a.serviceanswertext).Replace("<br>", " " + Environment.NewLine)))
                {
                    notes = a.description.Replace(a.serviceanswertext, "").TrimStart();
                    notes = notes.Replace(a.serviceanswertext.Replace("<br>", Environment.NewLine), "").TrimStart();
                    notes = notes.Replace(a.serviceanswertext.Replace("<br>", " " + Environment.NewLine), "").TrimStart();
                    while (notes.StartsWith("<br>")) notes = notes.Remove(0, "<br>".Length).TrimStart();
                    while (notes.StartsWith(Environment.NewLine)) notes = notes.Remove(0, Environment.NewLine.Length).TrimStart();
                }
            }

            // The code below reads fields by position: 0 is appointmentid, 1 is start, 5 is
            // calendarid and 6 is summary. Inserting a field before calendarid would shift all of
            // these.
            NameValueCollection nvc = new NameValueCollection { { "appointmentid", strappid },
                        {"start", a.start}, {"end",a.end},
                        {"startutc",a.startutc}, {"endutc",a.endutc},
                        {"calendarid", a.calendarid}, {"summary",a.summary},
                        {"description",notes}, {"location",a.location},
                        {"recurrencerule",a.recurrencerule}, {"recurrenceparentid",a.recurrenceparentid},
                        {"recurrenceid",a.recurrenceid},
                        {"fromsyncplugin",ThisAddIn.Version}, 
                        { "createwhennotexists", ThisAddIn.createwhennotexists },
                        { "updatewhenexists", ThisAddIn.updatewhenexists },
                        {"status",syncstatus} };
            // Mail flags are added only when the setting is on and the caller has not suppressed
            // them. The upload path always suppresses them.
            if (ThisAddIn.reg_sendemail && !dontsendmail)
            {
                nvc.Add("sendemail", "1");
                nvc.Add("sendemailsync", "1"); //new flag
            }

            //Check for missing Calendarid
            if (string.IsNullOrWhiteSpace(nvc[5]) || nvc[5] == "0")
            {
                Globals.ThisAddIn.Log.LogMessage(string.Format("Missing CalendarID >> CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                nvc[0], nvc[5], nvc[1], nvc[6]));
                return false;
            }

            string json = Rest.RestApi.GetResponse(Url, Verb, headers, nvc);
            resp = json;
            string errorMsg = string.Empty;
            Globals.ThisAddIn.Log.LogMessage("SyncOutlookToServer: Response for " + Verb + ":" + json);
            // Success is decided by finding the status element in the response text, not by the
            // HTTP result.
            if (json.IndexOf("<status>200</status>") >= 0)
            {
                Globals.ThisAddIn.Log.LogMessage(String.Format("ApiResponse 200 CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                nvc[0], nvc[5], nvc[1], nvc[6]));
                return true;
            }
            else
            {
                Globals.ThisAddIn.Log.LogMessage(String.Format("Error ApiResponse <> 200 CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                nvc[0], nvc[5], nvc[1], nvc[6]));
                // The expected "already exists" response for this id is built here, and the
                // response is compared with it only up to the closing statusmsg tag. On a match,
                // the same data is sent again as PUT with the mail flags removed, to the same Url
                // and with the same headers.
                errorMsg = string.Format(@"<response><status>400</status><statusmsg>Appointment with the ID {0} already exists! Use PUT verb to update an existing appointment.</statusmsg><request></request></response>", nvc[0]);
                if (resp.Contains("</statusmsg>") && errorMsg.Contains("</statusmsg>") && resp.Substring(0, resp.IndexOf("</statusmsg>")).Equals(errorMsg.Substring(0, errorMsg.IndexOf(
                    "</statusmsg>"))))
                {
                    Verb = "PUT";
                    resp = string.Empty;
                    Globals.ThisAddIn.Log.LogMessage("Second Try with PUT because OL app already exists in lanveRia >> API calling for Action  " + Verb + " ,Api name " + Rest.Urls.appointmentSync);
                    nvc.Remove("sendemail");
                    nvc.Remove("sendemailsync");
                    resp = Rest.RestApi.GetResponse(Url, Verb, headers, nvc);
                    if (resp.IndexOf("<status>200</status>") >= 0)
                    {
                        Globals.ThisAddIn.Log.LogMessage(String.Format("ApiResponse 200 CalendarSync for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                        nvc[0], nvc[5], nvc[1], nvc[6]));
                        return true;
                    }
                }
                // Reached when the first response is not 200 and either no retry was made or the
                // PUT also failed.
                _errormessage += string.Format("{0} Begin:{1}{2}", nvc[6], nvc[1], Environment.NewLine);
                _errorcount += 1;
                return false;
            }
        }

        public static bool SetSyncKeysTransaction(AppointmentItem a, DateTime OriginalDate, Framework.UL.Responses.lanveRiaAppointments lanveRiaApp, string recurrenceid, string recurrencerule, string appid)
        {
            try
            {
                // Posts a record that links an Outlook appointment to a server appointment. The
                // record holds local and UTC times to the minute, the stored sync token, the
                // server appointment's ID as recurrenceparentid, and a fixed direction flag of
                // "0".
                string url = Rest.Urls.synckeystransactionsbaseurl;
                // For an exception occurrence, the recurrence id is appended, so ExternalID "X1"
                // with recurrenceid "20240105" becomes "X1_20240105". Other appointments use the
                // ExternalID unchanged.
                string externalid = Convert.ToString(lanveRiaApp.ExternalID);
                if (a.RecurrenceState == OlRecurrenceState.olApptException)
                    externalid += "_" + recurrenceid;
                NameValueCollection nvc = new NameValueCollection { {"appointmentid", appid},{"start",a.Start.ToString("yyyy-MM-dd HH:mm")},{"end",a.End.ToString("yyyy-MM-dd HH:mm")},
                    { "startutc",a.StartUTC.ToString("yyyy-MM-dd HH:mm")},{"endutc",a.EndUTC.ToString("yyyy-MM-dd HH:mm")},
                    {"appcalendarid", Convert.ToString(lanveRiaApp.CalendarID)}, {"synckey", ThisAddIn.reg_synctoken},
                    {"recurrencerule", Convert.ToString(recurrencerule)},{"recurrenceparentid", Convert.ToString(lanveRiaApp.ID)},{"recurrenceid", recurrenceid},
                    {"syncdirectionisfromet","0"},{"externalid",externalid},{"recurrencestate",Convert.ToString(a.RecurrenceState)}
                };

                Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);
                string json = Rest.RestApi.GetResponse(url, "POST", headers, nvc);
                Globals.ThisAddIn.Log.LogMessage("SyncOutlookToServer: Response for POST:" + json);
                // Position 11 in the collection is externalid, which the log lines use to identify
                // the record.
                if (json.IndexOf("<status>200</status>") >= 0)
                {
                    Globals.ThisAddIn.Log.LogMessage(String.Format("ApiResponse 200 SetSyncKeysTransaction for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                   nvc[11], nvc[5], nvc[1], (recurrenceid + ":" + lanveRiaApp.Notes)));
                    return true;
                }
                else
                {
                    Globals.ThisAddIn.Log.LogMessage(String.Format("Error ApiResponse <> 200 SetSyncKeysTransaction for Appointment:{0} Calendarid:{1} Start:{2} Description:{3}",
                                                    nvc[11], nvc[5], nvc[1], (recurrenceid + ":" + lanveRiaApp.Notes)));
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Any error, including a failed request, is logged and turned into false, so
                // callers only see the boolean.
                string logmessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage(String.Format("ERROR: SetSyncKeysTransaction returns:{0}", logmessage));
                return false;
            }
        }

        /// <summary>
        /// Get PlaceHolders from lanveRiaServer
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.PlaceHolder GetPlaceHolders(string Url, string Verb)
        {
            // This overload sends no body. The placeholder array is wrapped under "PlaceHolder" so
            // it can be deserialized into RootObject.
            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);

            string json = Rest.RestApi.GetResponse(Url, null, Verb, headers);
            // Returns null for an empty body, one that contains "Bad Request" or an empty list.
            // Only the first placeholder is returned.
            if (json == "" || json.Contains("Bad Request")) return null;
            Globals.ThisAddIn.Log.LogMessage("GetPlaceHolders: Response for " + Verb + ":" + json);
            json = "{\r\n                \"PlaceHolder\":" + json + "}";
            return JsonConvert.DeserializeObject<RootObject>(json).PlaceHolder.FirstOrDefault();
        }

        /// <summary>
        /// Sync to OutlookClient with NameValueCollection
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.AppointmentCollections SyncServerToOutlook(string Url, string Verb)
        {
            // This GetResponse overload also returns a new sync token through its out parameter.
            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);
            string newsynctoken = "";
            string json = Rest.RestApi.GetResponse(Url, null, Verb, headers, out newsynctoken);
            if (json == "") return null;
            json = "{\"lanveRia\":" + json + "}";
            Globals.ThisAddIn.Log.LogMessage("SyncServerToOutlook: Response for " + Verb + ":" + json);
            OutlookPlugin.Framework.UL.Responses.AppointmentCollections oResult = JsonConvert.DeserializeObject<OutlookPlugin.Framework.UL.Responses.AppointmentCollections>(json);
            // The token is compared before it is written, so the flag measures it against the
            // token held before this call. An empty token also differs from a non-empty stored
            // one, so NewSyncToken is set even though nothing is written.
            if (newsynctoken.Trim() != ThisAddIn.reg_synctoken)
                oResult.NewSyncToken = true;
            if (newsynctoken.Trim() != "")
            {
                // A non-empty token is saved under "synctoken", and the settings are then reloaded
                // through InitRegistry.
                Globals.ThisAddIn.Write("synctoken", newsynctoken);
                Globals.ThisAddIn.InitRegistry();
            }
            return oResult;
        }

        /// <summary>
        /// Sync to OutlookClient
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.AppointmentCollections GetSeriesMasterExceptions(string Url, string Verb, string CalId)
        {
            // Same request-and-wrap shape as SyncServerToOutlook, but the sync token is not read
            // or updated.
            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);

            string json = Rest.RestApi.GetResponse(Url, null, Verb, headers);
            if (json == "") return null;
            json = "{\"lanveRia\":" + json + "}";
            Globals.ThisAddIn.Log.LogMessage("GetSeriesMasterExceptions: Response for " + Verb + ":" + json);
            OutlookPlugin.Framework.UL.Responses.AppointmentCollections oResult = JsonConvert.DeserializeObject<OutlookPlugin.Framework.UL.Responses.AppointmentCollections>(json);
            // With a CalId given, only appointments of that calendar are kept; an empty CalId
            // keeps them all. A non-numeric CalId makes Convert.ToInt32 throw, and the exception
            // leaves this method.
            if (!string.IsNullOrWhiteSpace(CalId) && oResult != null && oResult.lanveRia != null && oResult.lanveRia.Count > 0)
                oResult.lanveRia.RemoveAll(x => x.CalendarID != Convert.ToInt32(CalId));
            return oResult;
        }

        /// <summary>
        /// Sync to OutlookClient
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.AppointmentCollections GetReccurenceParentIDFromExternalID(string Url, string Verb, string CalId)
        {
            // Does the same request, wrap and calendar filter as GetSeriesMasterExceptions; only
            // the Url the caller passes and the log label differ.
            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);

            string json = Rest.RestApi.GetResponse(Url, null, Verb, headers);
            if (json == "") return null;
            json = "{\"lanveRia\":" + json + "}";
            Globals.ThisAddIn.Log.LogMessage("GetReccurenceParentIDFromExternalID: Response for " + Verb + ":" + json);
            OutlookPlugin.Framework.UL.Responses.AppointmentCollections oResult = JsonConvert.DeserializeObject<OutlookPlugin.Framework.UL.Responses.AppointmentCollections>(json);
            if (!string.IsNullOrWhiteSpace(CalId) && oResult != null && oResult.lanveRia != null && oResult.lanveRia.Count > 0)
                oResult.lanveRia.RemoveAll(x => x.CalendarID != Convert.ToInt32(CalId));
            return oResult;

        }

        /// <summary>
        /// Sync to OutlookClient
        /// </summary>
        public static OutlookPlugin.Framework.UL.Responses.SyncKeysTransactionsCollection GetSyncKeysTransactionsFromExternalID(string Url, string Verb, string CalId)
        {
            // The records are wrapped under "SyncKeysTransaction" and filtered on AppCalendarID
            // rather than CalendarID.
            Header headers = CreateHashHeaders(ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);

            string json = Rest.RestApi.GetResponse(Url, null, Verb, headers);
            // Besides an empty body, a body equal to the fixed 400 error text gives null instead
            // of a deserialization attempt.
            if (json == "" || json == "Der Remoteserver hat einen Fehler zurückgegeben: (400) Ungültige Anforderung.") return null;
            json = "{\"SyncKeysTransaction\":" + json + "}";
            Globals.ThisAddIn.Log.LogMessage("GetSyncKeysTransactionsFromExternalID: Response for " + Verb + ":" + json);
            OutlookPlugin.Framework.UL.Responses.SyncKeysTransactionsCollection oResult = JsonConvert.DeserializeObject<OutlookPlugin.Framework.UL.Responses.SyncKeysTransactionsCollection>(json);
            if (!string.IsNullOrWhiteSpace(CalId) && oResult != null && oResult.SyncKeysTransaction != null && oResult.SyncKeysTransaction.Count > 0)
                oResult.SyncKeysTransaction.RemoveAll(x => x.AppCalendarID != Convert.ToInt32(CalId));
            return oResult;
        }

    }
}

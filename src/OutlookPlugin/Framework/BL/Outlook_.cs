/*
 * Moves calendar appointments between Outlook items and the server's appointment records,
 * including recurring series, which travel as text with DTSTART, DTEND, RRULE and EXDATE lines.
 * Outbound, Sync turns an item into an AppointmentlanveRia through GetAppointment. For a series
 * master, GetIcsRecurString rebuilds the rule from the Outlook RecurrencePattern and, as a side
 * effect, pushes each changed or deleted occurrence to the server through
 * ExceptionFromOutlookTolanveRia or DeleteExceptionFromOutlookTolanveRia. Inbound, AddAppointment
 * finds or creates the item, SetReccouranceForObject parses the rule back into a pattern, and
 * ExceptionFromlanveRiaToOutlook edits or deletes a single occurrence. Every folder lookup goes
 * through the static mapping table tbl, which getCalFolderName must load before
 * GetMapiFolderBylanveRiaFolderId, FindAppointmentByID or GetlanveRiaFolderByMapiFolderId run, and
 * COM objects fetched along the way are released in finally blocks or through WithComCleanup
 * wrappers.
 */
using System;
using System.Resources;
using System.Text;
using Microsoft.Office.Tools.Ribbon;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using System.Data;
using OutlookPlugin.Framework.UL;
using OutlookPlugin.Framework.UL.Responses;
using Microsoft.Office.Interop;

namespace OutlookPlugin.Framework.BL
{
    /// <summary>
    /// Holds only static members, so the mapping table and the Add flag below are shared by every
    /// caller in the process.
    /// </summary>
    public class Outlook_
    {
        #region Functions
        /// <summary>
        /// Mapping table, with one row per mapping of a server calendar id (column entryid) to an
        /// Outlook folder (column folderentryid), plus the columns enabled, olcalname,
        /// destcalendarcombo and optionally exchangestoretype. It stays null until getCalFolderName
        /// loads it, and the lookup methods call tbl.Select or tbl.Rows on it directly, so they
        /// throw if it has not been loaded.
        /// </summary>
        public static System.Data.DataTable tbl = null;
        /// <summary>
        /// Shared flag that this class sets just before item saves and deletes (AddAppointment,
        /// AddGuid, DeleteAppointment, ExceptionFromlanveRiaToOutlook). Nothing here resets it, and
        /// in AddAppointment it can also be set to false.
        /// </summary>
        public static bool Add = false;

        /// <summary>
        /// Konvertieren des FreeBusy Objectes aus Outlook in lanveRia
        /// </summary>
        public static AppointmentlanveRia GetAppointment(AppointmentItem a, string CalId = "", bool IsDeleting = false)
        {

            // The object is returned even when a COM call below throws, so on failure the caller
            // gets whatever fields were filled before the error and only a log line records it.
            AppointmentlanveRia clsApp = new AppointmentlanveRia();
            try
            {
                Globals.ThisAddIn.Log.LogMessage($"GetAppointment from OutlookAppointment:Start:{a.Start} End:{a.End} Description:{a.Subject}" + clsApp.summary + ", " + clsApp.start + ": ");
                clsApp.appointmentid = a.GlobalAppointmentID;
                // Local and UTC times are stored as minute-precision strings, e.g. 2020-01-11
                // 12:30. Seconds are dropped, so a DTSTART rebuilt from startutc always ends in 00
                // seconds.
                clsApp.start = a.Start.ToString("yyyy-MM-dd HH:mm");
                clsApp.end = a.End.ToString("yyyy-MM-dd HH:mm");
                clsApp.startutc = a.StartUTC.ToString("yyyy-MM-dd HH:mm");
                clsApp.endutc = a.EndUTC.ToString("yyyy-MM-dd HH:mm");
                clsApp.calendarid = CalId;
                clsApp.summary = a.Subject;
                clsApp.description = a.Body;
                // Recurrence fields start out null and are only filled for a series master further
                // down; Sync overwrites recurrenceid and recurrenceparentid for occurrences.
                clsApp.recurrencerule = null;
                clsApp.recurrenceparentid = null;
                clsApp.recurrenceid = null;
                // Only olPrivate counts as private; normal, personal and confidential items all
                // give false.
                clsApp.IsPrivate = a.Sensitivity == OlSensitivity.olPrivate;
                clsApp.BusyStatus = a.BusyStatus;
                // The GUID user property, written by AddAppointment and AddGuid, takes precedence
                // as the server id. Without it, the Outlook GlobalAppointmentID is used, and since
                // the object is freshly created the inner null check always lets that fallback
                // apply.
                if (a.ItemProperties["GUID"] != null)
                {
                    clsApp.lanveRiaGuid = a.ItemProperties["GUID"].Value.ToString();
                } else
                {
                    if (clsApp.lanveRiaGuid == null)
                        clsApp.lanveRiaGuid = a.GlobalAppointmentID.ToString();
                }
                // The service answer text set by AddAppointment is sent back unchanged when the
                // property exists; otherwise the field stays null.
                if (a.ItemProperties["SERVICEANSWERTEXT"] != null)
                {
                    clsApp.serviceanswertext = a.ItemProperties["SERVICEANSWERTEXT"].Value.ToString();
                }                
                clsApp.location = a.Location;
                // The rule is built only for a series master and only when not deleting.
                // DeleteExceptionFromOutlookTolanveRia passes IsDeleting true, which also keeps
                // GetIcsRecurString (and its exception pushes) from running again inside its own
                // exception loop.
                if (a.RecurrenceState == OlRecurrenceState.olApptMaster && !IsDeleting)
                {
                    RecurrencePattern p = a.GetRecurrencePattern();
                    // Rebuilds compact UTC stamps from the minute strings, e.g. startutc
                    // 2020-01-11 11:30 gives DTSTART:20200111T113000Z.
                    string strTmp = "DTSTART:" + FormatICalDateTime(clsApp.startutc) + "Z";
                    string strEnd = "DTEND:" + FormatICalDateTime(clsApp.endutc) + "Z";
                    string strRecRule = GetIcsRecurString(a, clsApp.calendarid);
                    // GetIcsRecurString returns at least "RRULE:", so a master whose pattern could
                    // not be read is sent as RRULE:ISMISSING. On the inbound side that part has no
                    // "=" and SetReccouranceForObject fails on it.
                    if (string.IsNullOrEmpty(strRecRule) || strRecRule == "RRULE:") strRecRule += "ISMISSING";
                    // The three lines are joined with Environment.NewLine, the separator
                    // SetReccouranceForObject searches for; DTSTART and DTEND must each be
                    // followed by a line break there.
                    string strIcsRecRule = strTmp + System.Environment.NewLine + strEnd + System.Environment.NewLine + strRecRule;
                    clsApp.recurrencerule = strIcsRecRule;
                    clsApp.recurrenceparentid = null;
                    clsApp.recurrenceid = null;
                    Globals.ThisAddIn.Log.LogMessage($"GetIcsReccourancestring returns {strIcsRecRule}");
                }
            }
            catch (System.Exception ex)
            {
                // With advanced logging on, the full stack trace is logged; otherwise only the
                // message. The same pattern repeats in every catch block of this class.
                string strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("Failed to update appointment Summary:" + clsApp.summary + ", Start:" + clsApp.start + " " + strMessage);
            }
            return clsApp;
        }

        #region PRIVATE
        /// <summary>
        /// Left-pads a single-digit value with one zero, e.g. 7 gives "07" and 12 stays "12".
        /// </summary>
        private static string Pad2Digits(int val)
        {
            if (val.ToString().Length < 2)
            {
                return "0" + val.ToString();
            }
            else
            {
                return val.ToString();
            }
        }

        /// <summary>
        /// Writes yyyyMMddTHHmmss without a zone marker and without converting the DateTime kind,
        /// e.g. 2020-01-11 12:30:00 gives 20200111T123000. Callers append the Z themselves, whether
        /// or not they converted to UTC first.
        /// </summary>
        public static string FormatICalDateTime(DateTime date)
        {
            return date.Year.ToString() + Pad2Digits(date.Month) + Pad2Digits(date.Day) + "T" +
                Pad2Digits(date.Hour) + Pad2Digits(date.Minute) + Pad2Digits(date.Second);
        }
        /// <summary>
        /// Parses the minute strings from GetAppointment with Convert.ToDateTime, which uses the
        /// current culture, then formats as above.
        /// </summary>
        private static string FormatICalDateTime(string date)
        {
            return FormatICalDateTime(Convert.ToDateTime(date));
        }
        #endregion
        /// <summary>
        /// Konvertierung der ICS Reccurrance Daten in Outlook RecurrencePattern
        /// </summary>
        private static RecurrencePattern SetReccouranceForObject(AppointmentItem app, lanveRiaAppointments lanveRiaAppt, out bool AppMustBeSaved, List<lanveRiaAppointments> exceptionapps = null, SyncKeysTransactionsCollection SyncKeysTransactionsCollection = null, bool isExceptionAndDelete = false, string RecurrenceID = "")
        {
            // Defaults to true and becomes false only when ExceptionFromlanveRiaToOutlook has
            // already saved or deleted an occurrence itself. AddAppointment receives it as
            // EXDATEExists and uses it to skip its own final save.
            AppMustBeSaved = true;
            string RecurrenceRule = string.Empty;
            // lstOut_main keeps the raw value of each of the DTSTART, DTEND, RRULE and EXDATE
            // lines; lstOut keeps the RRULE parts split into key and value.
            Dictionary<string, string> lstOut_main = new Dictionary<string, string>();
            Dictionary<string, string> lstOut = new Dictionary<string, string>();
            List<string> lstExDate = new List<string>();
            int begin = 0;
            string verifyvalue = string.Empty;
            try
            {
                // A null rule throws here; the catch at the end then returns null, and
                // AddAppointment deletes the item.
                RecurrenceRule = lanveRiaAppt.RecurrenceRule.ToString();
                Globals.ThisAddIn.Log.LogMessage(string.Format("Set Reccourance for Item {0}", RecurrenceRule));
                verifyvalue = "DTSTART";

                if (RecurrenceRule.Contains(verifyvalue))
                {
                    // begin skips the key and the one separator character after it, so for
                    // "DTSTART:20200111T113000Z" plus a line break the value is 20200111T113000Z.
                    // If no line break follows, IndexOf returns -1, Substring throws and the
                    // method returns null.
                    begin = RecurrenceRule.IndexOf(verifyvalue) + verifyvalue.Length + 1;
                    lstOut_main.Add(verifyvalue, RecurrenceRule.Substring(begin, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) - begin));
                }

                verifyvalue = "DTEND";

                if (RecurrenceRule.Contains(verifyvalue))
                {
                    begin = RecurrenceRule.IndexOf(verifyvalue) + verifyvalue.Length + 1;
                    lstOut_main.Add(verifyvalue, RecurrenceRule.Substring(begin, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) - begin));
                }

                verifyvalue = "RRULE";

                // The RRULE value runs to the next line break, or to the end of the text when no
                // EXDATE line follows.
                if (RecurrenceRule.Contains(verifyvalue))
                {
                    begin = RecurrenceRule.IndexOf(verifyvalue) + verifyvalue.Length + 1;
                    lstOut_main.Add(verifyvalue, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) == -1 ? RecurrenceRule.Substring(begin) : RecurrenceRule.Substring(begin, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) - begin));//ensure to read at least one line if "EXDATE:" not exists

                    // Each part must be key=value. "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE" gives
                    // FREQ=WEEKLY, INTERVAL=2 and BYDAY=MO,WE. A part without "=" (such as
                    // ISMISSING) throws on index 1, and a repeated key throws in Dictionary.Add;
                    // both make the method return null.
                    foreach (string val in lstOut_main[verifyvalue].Split(";".ToCharArray()))
                    {
                        if (!string.IsNullOrEmpty(val))
                            lstOut.Add(val.Split("=".ToCharArray())[0], val.Split("=".ToCharArray())[1]);
                    }
                }

                // EXDATE entries are split on commas, and each entry keeps the text before any
                // "=", so plain stamps such as 20200111T113000Z are kept whole. A non-empty list
                // later triggers the exception handling.
                verifyvalue = "EXDATE";

                if (RecurrenceRule.Contains(verifyvalue))
                {
                    begin = RecurrenceRule.IndexOf(verifyvalue) + verifyvalue.Length + 1;
                    lstOut_main.Add(verifyvalue, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) == -1 ? RecurrenceRule.Substring(begin) : RecurrenceRule.Substring(begin, RecurrenceRule.IndexOf(System.Environment.NewLine, begin) - begin));//ensure to read at least one line if "EXDATE:" not exists
                    foreach (string val in lstOut_main[verifyvalue].Split(",".ToCharArray()))
                    {
                        if (!string.IsNullOrEmpty(val))
                            lstExDate.Add(val.Split("=".ToCharArray())[0]);
                    }
                }
                // All pattern changes below go to the item's RecurrencePattern object; the item is
                // not saved here, so the caller's Save is what persists them.
                RecurrencePattern objRP = app.GetRecurrencePattern();
                // Without a FREQ key, the recurrence type is left as Outlook already had it.
                if (lstOut.ContainsKey("FREQ"))
                {
                    switch (lstOut["FREQ"])
                    {
                        // Hourly series are rejected with null, so AddAppointment marks the item
                        // and deletes it instead of creating it.
                        case "HOURLY":
                            Globals.ThisAddIn.Log.LogMessage("Stündliche Serientermine werden in Outlook nicht unterstützt.\r\nTermin wird in Outlook nicht erstellt.");
                            return null;
                        // A daily rule whose BYDAY names no weekend days, with INTERVAL missing or
                        // at most 1, becomes weekly. "FREQ=DAILY;BYDAY=MO,TU,WE,TH,FR" becomes a
                        // weekly pattern whose Monday-to-Friday mask is set at the BYDAY step
                        // below. This mirrors GetIcsRecurString, which writes such weekly patterns
                        // as FREQ=DAILY.
                        case "DAILY": { objRP.RecurrenceType = OlRecurrenceType.olRecursDaily;
                                if (lstOut.ContainsKey("BYDAY")
                                        && !lstOut["BYDAY"].Contains("SA")
                                        && !lstOut["BYDAY"].Contains("SU")
                                        && (!lstOut.ContainsKey("INTERVAL")
                                            || Convert.ToInt32(lstOut["INTERVAL"]) <= 1))
                                {
                                    objRP.RecurrenceType = OlRecurrenceType.olRecursWeekly;
                                }

                                break;
                            }
                        case "WEEKLY": objRP.RecurrenceType = OlRecurrenceType.olRecursWeekly;
                            break;
                        case "MONTHLY": objRP.RecurrenceType = OlRecurrenceType.olRecursMonthly;
                            // A monthly rule becomes the "nth weekday" type as soon as BYSETPOS is
                            // present. BYSETPOS=-1 maps to Instance 5, the value GetIcsRecurString
                            // turns back into -1, so "BYSETPOS=-1;BYDAY=FR" means the last Friday;
                            // other values are used as given.
                            if (lstOut.ContainsKey("BYMONTHDAY"))
                                objRP.DayOfMonth = Convert.ToInt32(lstOut["BYMONTHDAY"]);
                            if (lstOut.ContainsKey("BYSETPOS"))
                            {
                                objRP.RecurrenceType = OlRecurrenceType.olRecursMonthNth;
                                objRP.Instance = (Convert.ToInt16(lstOut["BYSETPOS"]) != -1 ? Convert.ToInt16(lstOut["BYSETPOS"]) : 5);
                            }

                            break;
                        // Yearly rules take month and day directly, or switch to the
                        // nth-weekday-of-month type when BYSETPOS is present, with the same -1 to
                        // 5 mapping as monthly rules.
                        case "YEARLY": objRP.RecurrenceType = OlRecurrenceType.olRecursYearly;
                            if (lstOut.ContainsKey("BYMONTH"))
                                objRP.MonthOfYear = Convert.ToInt32(lstOut["BYMONTH"]);
                            if (lstOut.ContainsKey("BYMONTHDAY"))
                                objRP.DayOfMonth = Convert.ToInt32(lstOut["BYMONTHDAY"]);
                            if (lstOut.ContainsKey("BYSETPOS"))
                            {
                                objRP.RecurrenceType = OlRecurrenceType.olRecursYearNth;
                                objRP.Instance = (Convert.ToInt16(lstOut["BYSETPOS"]) != -1 ? Convert.ToInt16(lstOut["BYSETPOS"]) : 5);
                                // Setting the type starts the pattern anew, so the month is set again.
                                if (lstOut.ContainsKey("BYMONTH"))
                                    objRP.MonthOfYear = Convert.ToInt32(lstOut["BYMONTH"]);
                            }

                            break;
                    }
                }

                // dtStart and dtEnd stay at DateTime.MinValue when their stamp does not parse;
                // they are passed on to ExceptionFromlanveRiaToOutlook.
                DateTime dtParsed, dtStart = default(DateTime), dtEnd = default(DateTime);

                // A missing DTSTART key throws KeyNotFoundException and the method returns null.
                // The Z is matched as a literal, so the parsed value has an unspecified kind:
                // PatternStartDate gets it as is, while ToLocalTime treats it as UTC, e.g. 11:30Z
                // gives a 12:30 StartTime at UTC+1.
                if (DateTime.TryParseExact(Convert.ToString(lstOut_main["DTSTART"]), "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtParsed))
                {
                    objRP.PatternStartDate = dtParsed;
                    objRP.StartTime = dtParsed.ToLocalTime();
                    dtStart = dtParsed;
                }

                // PatternEndDate first takes DTEND and may later be replaced by UNTIL. Of the two
                // Duration assignments, the second one stays: the minutes from DTSTART to DTEND,
                // e.g. 11:30Z to 12:30Z gives 60.
                if (DateTime.TryParseExact(Convert.ToString(lstOut_main["DTEND"]), "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtParsed))
                {
                    objRP.PatternEndDate = dtParsed;
                    objRP.EndTime = dtParsed.ToLocalTime();
                    dtEnd = dtParsed;
                    objRP.Duration = Convert.ToInt32((objRP.PatternEndDate - objRP.PatternStartDate).TotalMinutes);
                    objRP.Duration = Convert.ToInt32((dtEnd - dtStart).TotalMinutes);
                }

                // The BYDAY mask is applied to every type except daily, which includes the weekly
                // type chosen for workday-only daily rules.
                if (lstOut.ContainsKey("BYDAY"))
                {
                    if (objRP.RecurrenceType != OlRecurrenceType.olRecursDaily)
                        objRP.DayOfWeekMask = days_of_week_mask(lstOut["BYDAY"].ToString());
                }

                // With neither COUNT nor UNTIL the series has no end. With COUNT, Occurrences is
                // set and UNTIL is ignored, which matters because GetIcsRecurString writes both.
                if (!lstOut.ContainsKey("COUNT") && !lstOut.ContainsKey("UNTIL"))
                {
                    objRP.NoEndDate = (!lstOut.ContainsKey("COUNT") && !lstOut.ContainsKey("UNTIL"));
                }
                else
                {
                    objRP.NoEndDate = false;

                    if (lstOut.ContainsKey("COUNT"))
                        objRP.Occurrences = Convert.ToInt32(lstOut["COUNT"]);

                    if (lstOut.ContainsKey("UNTIL") && !lstOut.ContainsKey("COUNT"))
                    {
                        // An UNTIL that does not parse is skipped and the DTEND-based end date
                        // stays. An UNTIL before the pattern start rejects the series with null,
                        // so the item is deleted.
                        if (DateTime.TryParseExact(Convert.ToString(lstOut["UNTIL"]), "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtParsed))
                        {
                            if (dtParsed < objRP.PatternStartDate)
                            {
                                Globals.ThisAddIn.Log.LogMessage("Serientermin >> Das Ende liegt vor dem Beginn.\r\nTermin wird in Outlook nicht erstellt.");
                                return null;
                            }
                            else
                            {
                                objRP.PatternEndDate = dtParsed.ToLocalTime();
                            }
                        }
                    }
                }


                // Only positive intervals are applied. Yearly types store the interval multiplied
                // by 12, e.g. INTERVAL=2 becomes 24; GetIcsRecurString divides by 12 again on the
                // way out.
                if (lstOut.ContainsKey("INTERVAL"))
                {
                    if (Convert.ToInt32(lstOut["INTERVAL"]) > 0)
                    {
                        if (objRP.RecurrenceType == OlRecurrenceType.olRecursYearly || objRP.RecurrenceType == OlRecurrenceType.olRecursYearNth)
                        {
                            objRP.Interval = Convert.ToInt32(lstOut["INTERVAL"]) * 12;
                        }
                        else
                        {
                            objRP.Interval = Convert.ToInt32(lstOut["INTERVAL"]);
                        }
                    }

                }

                // Occurrence handling runs when the rule lists EXDATE entries or the server sent
                // changed occurrences; otherwise AppMustBeSaved stays true and the caller saves
                // the series.
                if (lstExDate.Count > 0 || (exceptionapps != null && exceptionapps.Count > 0))
                {
                    ExceptionFromlanveRiaToOutlook(out AppMustBeSaved, SyncKeysTransactionsCollection, lanveRiaAppt.ExternalID, exceptionapps, dtStart, dtEnd, lanveRiaAppt, lstExDate, isExceptionAndDelete, RecurrenceID);
                }

                return objRP;
            }
            catch (System.Exception ex)
            {
                // Any parse or COM error ends up here, and the null return makes AddAppointment
                // delete the item and report false.
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("ERROR: SetReccouranceForObject is crashed " + strMessage);
                return null;
            }
        }
        /// <summary>
        /// Konvertieren des Reccouring Outlook Objektes in eine ICS Reccourancestring
        /// </summary>
        private static string GetIcsRecurString(AppointmentItem a, string CalId = "")
        {
            // The result starts as "RRULE:" and is returned unchanged when no matching item or
            // pattern is found, or when an error occurs before anything was appended.
            string ret = "RRULE:";
            Application objOutlook = null;
            MAPIFolder objFolder = null;
            Items items = null;
            AppointmentItem apptItem = null;
            RecurrencePattern p = null;
            Exceptions exceptions = null;
            AppointmentItem appt = null;
            // Set when the matched series has an end date before now. Its changed and deleted
            // occurrences are then only logged and not sent to the server, while their EXDATE
            // stamps are still written.
            Boolean HasPreviousOccurenceOutOfRange = false;
            try
            {
                StringBuilder returnData = new StringBuilder();
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                string globalAppointmentID = string.Empty;
                string oKey = string.Empty;
                string tmpString = string.Empty;
                globalAppointmentID = a.GlobalAppointmentID;
                // start works out to a.Start minus one millisecond, and end to a.End plus one day
                // minus one millisecond. For 09:00 to 10:00 on 2020-01-11 the window is
                // 08:59:59.999 to 09:59:59.999 on 2020-01-12.
                start = a.Start.AddDays(-1).AddHours(24).AddMilliseconds(-1);
                end = a.End.AddDays(1).AddMilliseconds(-1);
                tmpString = "[Start]<=\"" + start.ToString("g") + "\" AND [End]>=\"" + end.ToString("g") + "\"";
                // Only this second filter reaches Restrict: items starting at or after the window
                // start and ending at or before its end. The "g" format drops seconds and follows
                // the current culture, so the comparison is to the minute.
                tmpString = "[Start]>=\"" + start.ToString("g") + "\" AND [End]<=\"" + end.ToString("g") + "\"";
                oKey = $"Suchkriterien:{tmpString} für GUID:{globalAppointmentID} liefern >>";
                Globals.ThisAddIn.Log.LogMessage($"GetIcsRecurString >> Check Rec:{oKey}");

                // A calendar id without a folder gives null here, the Items access throws, and the
                // catch returns the bare "RRULE:".
                objFolder = GetMapiFolderBylanveRiaFolderId(CalId);
                items = objFolder.Items;
                // Sort by [Start] comes before IncludeRecurrences, which Outlook needs to expand
                // the occurrences of a series in the collection; Restrict then keeps the window.
                items.Sort("[Start]");
                items.IncludeRecurrences = true;
                items = items.Restrict(tmpString);
                object objItem = items.GetFirst();

                // The loop walks the restricted items until one carries the same
                // GlobalAppointmentID as the series, then stops. Every visited item is released
                // before moving on.
                bool runOnlyOnce = true;
                do
                {
                    if (objItem != null)
                    {
                        if (objItem is AppointmentItem)
                        {
                            apptItem = (AppointmentItem)objItem;
                            if (globalAppointmentID == apptItem.GlobalAppointmentID)
                            {
                                p = apptItem.GetRecurrencePattern();
                                // Remembers whether the series has already ended, which decides at
                                // the exception loop below whether occurrences are pushed to the
                                // server.
                                if (!p.NoEndDate)
                                {
                                    if (p.PatternEndDate < DateTime.Now)
                                    {
                                        HasPreviousOccurenceOutOfRange = true;
                                    }
                                }
                                runOnlyOnce = false;
                            }
                        }
                        if (Marshal.IsComObject(objItem)) Marshal.ReleaseComObject(objItem);
                        objItem = items.GetNext();
                    }
                } while (objItem != null & runOnlyOnce);

                if (p != null)
                {

                    // Each branch writes FREQ, then COUNT and UNTIL when the series has an end
                    // date. UNTIL is PatternEndDate formatted as is and marked Z, and a midnight
                    // time is replaced by 21:59:59, e.g. UNTIL=20200120T000000Z becomes
                    // UNTIL=20200120T215959Z.
                    if (p.RecurrenceType == OlRecurrenceType.olRecursDaily)
                    {
                        ret += "FREQ=DAILY";
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }
                        if (p.Interval > 0)
                        {
                            ret += ";INTERVAL=" + p.Interval.ToString();
                        }
                        // Daily rules list all seven days, so the weekend days stop
                        // SetReccouranceForObject from turning them into a weekly pattern on the
                        // way back in.
                        ret += ";BYDAY=SU,MO,TU,WE,TH,FR,SA";
                    }
                    else if (p.RecurrenceType == OlRecurrenceType.olRecursMonthly)
                    {
                        ret += "FREQ=MONTHLY";
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }
                        if (p.Interval > 0)
                        {
                            ret += ";INTERVAL=" + p.Interval.ToString();
                        }
                        // A monthly-by-date rule sends the day of month, e.g. BYMONTHDAY=15.
                        ret += ";BYMONTHDAY=" + p.DayOfMonth.ToString();
                    }
                    else if (p.RecurrenceType == OlRecurrenceType.olRecursMonthNth)
                    {
                        ret += "FREQ=MONTHLY";
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }
                        if (p.Interval > 0)
                        {
                            ret += ";INTERVAL=" + p.Interval.ToString();
                        }
                        // Instance 5 is Outlook's "last" position and is written as BYSETPOS=-1;
                        // positions 1 to 4 go through week_num unchanged.
                        if (p.Instance.ToString() == "5")//https://docs.microsoft.com/en-us/office/vba/api/outlook.recurrencepattern.instance
                        {
                            ret += ";BYSETPOS=-1";//-1 means for Outlook business logik the last day of moth
                            ret += ";BYDAY=" + days_of_week("", p);
                        }
                        else
                        {
                            ret += ";BYSETPOS=" + week_num(p.Instance);
                            ret += ";BYDAY=" + days_of_week("", p);
                        }
                    }
                    else if (p.RecurrenceType == OlRecurrenceType.olRecursWeekly)
                    {
                        // A weekly pattern with exactly Monday to Friday and interval 1 is written
                        // as FREQ=DAILY, the inverse of the workday rule in
                        // SetReccouranceForObject. Any other mask, or a larger interval, stays
                        // FREQ=WEEKLY.
                        ret += (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olMonday) && p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olTuesday) && p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olWednesday) && p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olThursday) && p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olFriday) && !p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olSaturday) && !p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olSunday) && p.Interval == 1? "FREQ=DAILY" : "FREQ=WEEKLY");
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }
                        if (p.Interval > 0)
                        {
                            ret += ";INTERVAL=" + p.Interval.ToString();
                        }
                        // An interval of 0 is written as INTERVAL=1, so a weekly rule always
                        // carries an interval.
                        if (p.Interval == 0)
                        {
                            ret += ";INTERVAL=" + 1;
                        }
                        ret += ";BYDAY=" + days_of_week("", p);
                    }
                    else if (p.RecurrenceType == OlRecurrenceType.olRecursYearly)
                    {
                        ret += "FREQ=YEARLY";
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }

                        // Yearly intervals are divided by 12 and always written, e.g. 12 gives
                        // INTERVAL=1. A 0 would give INTERVAL=0, which SetReccouranceForObject
                        // ignores because it applies only positive values.
                        ret += $";INTERVAL={p.Interval / 12}";

                        ret += ";BYMONTHDAY=" + p.DayOfMonth.ToString();
                        ret += ";BYMONTH=" + p.MonthOfYear.ToString();

                    }
                    else if (p.RecurrenceType == OlRecurrenceType.olRecursYearNth)
                    {
                        ret += "FREQ=YEARLY";
                        if (!p.NoEndDate)
                        {
                            ret += ";COUNT=" + p.Occurrences.ToString();
                            ret += ";UNTIL=" + FormatICalDateTime(p.PatternEndDate) + "Z";
                            ret = ret.Replace("T000000", "T215959");
                        }
                        if (p.Interval > 0)
                        {
                            ret += ";INTERVAL=" + (p.Interval / 12).ToString();
                        }
                        ret += ";BYMONTH=" + p.MonthOfYear.ToString();
                        ret += ";BYSETPOS=" + week_num(p.Instance);
                        ret += ";BYDAY=" + days_of_week("", p);
                    }

                    // Exceptions go on a second line, "EXDATE:", as a comma list. Each exception
                    // adds two stamps, one converted to UTC and one unconverted, both marked Z,
                    // e.g. 12:30 local at UTC+1 gives 20200111T113000Z,20200111T123000Z.
                    if (p.Exceptions.Count > 0)
                    {
                        ret += Environment.NewLine + "EXDATE:";
                        foreach (Microsoft.Office.Interop.Outlook.Exception objExceptions in p.Exceptions)
                        {
                            // Each exception is handled in its own try, so one failing exception
                            // is logged and the loop continues with the next one.
                            try
                            {
                                if (!objExceptions.Deleted)
                                {

                                    ret = ret + FormatICalDateTime(objExceptions.OriginalDate.ToUniversalTime()) + "Z,";
                                    ret = ret + FormatICalDateTime(objExceptions.OriginalDate) + "Z,";
                                    Globals.ThisAddIn.Log.LogMessage($"Exception from Reccurence for Date {objExceptions.OriginalDate} ");
                                    // The series id sent with the occurrence is the GUID user
                                    // property of the master when present, otherwise its
                                    // GlobalAppointmentID, matching the choice GetAppointment
                                    // makes.
                                    string seriesGuid = "";
                                    if (a.ItemProperties["GUID"] != null)
                                    {
                                        seriesGuid = a.ItemProperties["GUID"].Value.ToString();
                                    }
                                    else
                                    {
                                        seriesGuid = a.GlobalAppointmentID;
                                    }
                                    if (HasPreviousOccurenceOutOfRange)
                                    {
                                        Globals.ThisAddIn.Log.LogMessage(string.Format("Appointment (Seriesmaster) Exception Startdate is out of Daterange and was therefore not synchronized!*** Start:{0} End:{1} OriginalDate:{2} Description:{3} RRULE:{4}",
                                                 objExceptions.AppointmentItem.Start, objExceptions.AppointmentItem.End, objExceptions.OriginalDate, objExceptions.AppointmentItem.Subject, ret));
                                    }
                                    else
                                    {
                                        // A changed occurrence is pushed to the server while the
                                        // rule is still being built, so building a master's rule
                                        // has server-side effects.
                                        ExceptionFromOutlookTolanveRia(objExceptions.AppointmentItem, objExceptions.OriginalDate, seriesGuid, CalId);
                                    }
                                }
                                else
                                {
                                    // For deleted occurrences, the series start time of day is
                                    // added to OriginalDate before formatting, and the same moment
                                    // is passed to the server delete.
                                    ret = ret + FormatICalDateTime(objExceptions.OriginalDate.Add(p.StartTime.TimeOfDay).ToUniversalTime()) + "Z,";
                                    ret = ret + FormatICalDateTime(objExceptions.OriginalDate.Add(p.StartTime.TimeOfDay)) + "Z,";
                                    Globals.ThisAddIn.Log.LogMessage($"Exception (DELETE) from Reccurence for Date {objExceptions.OriginalDate} ");
                                    string seriesGuid = "";
                                    if (a.ItemProperties["GUID"] != null)
                                    {
                                        seriesGuid = a.ItemProperties["GUID"].Value.ToString();
                                    }
                                    else
                                    {
                                        seriesGuid = a.GlobalAppointmentID;
                                    }

                                    ComObjectWrapper<AppointmentItem> managedObjectWrapper = a.WithComCleanup();

                                    if (HasPreviousOccurenceOutOfRange)
                                    {
                                        Globals.ThisAddIn.Log.LogMessage(string.Format("Appointment (Seriesmaster) Exception (DELETE) Startdate is out of Daterange and was therefore not synchronized!*** OriginalDate:{0}  RRULE:{1}", objExceptions.OriginalDate, ret));
                                    }
                                    else
                                    {
                                        AppointmentItem app = managedObjectWrapper.Resource;
                                        // The master item is handed over through the cleanup
                                        // wrapper, and DeleteExceptionFromOutlookTolanveRia builds
                                        // the server id from its GUID and the UTC stamp of the
                                        // occurrence.
                                        DeleteExceptionFromOutlookTolanveRia(app, objExceptions.OriginalDate.Add(p.StartTime.TimeOfDay), seriesGuid, CalId);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                                Globals.ThisAddIn.Log.LogMessage("Error: GetIcsReccourancestring ExceptionsLoop" + strMessage);
                            }
                        }
                        // Drops the trailing comma left by the last appended stamp.
                        ret = ret.Substring(0, ret.Length - 1);
                    }
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("GetIcsReccourancestring is crashed " + strMessage);
                // On an error, whatever was appended so far is returned, so the rule may be
                // partial.
                return ret;
            }
            finally
            {
                // Releases the pattern, the last matched item and the folder this method fetched,
                // in that order.
                if (p != null && Marshal.IsComObject(p))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:p (reccurence pattern)");
                    Marshal.ReleaseComObject(p);
                    p = null;
                }

                if (apptItem != null && Marshal.IsComObject(apptItem))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:apptItem");
                    Marshal.ReleaseComObject(apptItem);
                    apptItem = null;
                }

                if (exceptions != null && Marshal.IsComObject(exceptions))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:exceptions");
                    Marshal.ReleaseComObject(exceptions);
                    exceptions = null;
                }

                if (appt != null && Marshal.IsComObject(appt))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:exception");
                    Marshal.ReleaseComObject(appt);
                    appt = null;
                }

                if (objFolder != null && Marshal.IsComObject(objFolder))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:folder");
                    Marshal.ReleaseComObject(objFolder);
                    objFolder = null;
                }

                if (objOutlook != null && Marshal.IsComObject(objOutlook))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:application");
                    Marshal.ReleaseComObject(objOutlook);
                    objOutlook = null;
                }
            }
        }

        /// <summary>
        /// Die Änderungen werden in die Exceptionliste geschrieben und eine Aktualisierung durchgeführt
        /// </summary>
        private static void ExceptionFromlanveRiaToOutlook(out bool AppMustBeSaved, SyncKeysTransactionsCollection SyncKeysTransactionsCollection, string guid, List<lanveRiaAppointments> exceptionapps, DateTime dtStartMaster, DateTime dtEndMaster, lanveRiaAppointments lanveRiaApp, List<string> exceptions, bool isExceptionAndDelete = false, string RecurrenceID = "", DateTime dtStart = new DateTime(), DateTime dtEnd = new DateTime())
        {
            // Stays true unless this method saves or deletes an Outlook occurrence itself, which
            // tells AddAppointment not to save the series again.
            AppMustBeSaved = true;
            string checkData = string.Empty;
            StringBuilder returnData = null;
            int ExceptionFoundInOL = 0;
            Application objOutlook = null;
            MAPIFolder objFolder = null;
            Items calendarItems = null;
            Items restrictedItems = null;
            AppointmentItem objOutlookAppointment = null;
            AppointmentItem parentItem = null;
            object item = null;

            try
            {
                // Without server transactions, an empty list is used. If no changed occurrence is
                // added below, the loop has nothing to search and the method returns with
                // AppMustBeSaved still true.
                if (SyncKeysTransactionsCollection == null)
                {
                    SyncKeysTransactionsCollection = new SyncKeysTransactionsCollection();
                    SyncKeysTransactionsCollection.SyncKeysTransaction = new List<SyncKeysTransaction>();
                }
                //If existing and not deleted lanveRiaApp then change exceptions
                if (lanveRiaApp.SyncStatus != "D" && exceptionapps != null && exceptionapps.Count > 0)
                {
                    // The first changed occurrence's RecurrenceID, e.g. 20200111T123000Z, replaces
                    // the master start; if it does not parse, dtStartMaster becomes
                    // DateTime.MinValue. The end keeps the master end's time of day on that date,
                    // e.g. 13:30 gives 2020-01-11 13:30.
                    DateTime.TryParseExact(exceptionapps[0].RecurrenceID.ToString(), "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtStartMaster);
                    DateTime dtDate = new DateTime();
                    dtDate = dtStartMaster.Date;
                    dtEndMaster = dtDate.Add(dtEndMaster.TimeOfDay);
                    // Builds an in-memory transaction for the changed occurrence; it is only added
                    // to the local list that drives the search below.
                    SyncKeysTransaction syncKeysTransaction = new SyncKeysTransaction();
                    syncKeysTransaction.ID = 0;//Unused
                    syncKeysTransaction.AppID = 0;//Unused
                    syncKeysTransaction.ExternalID = guid;
                    syncKeysTransaction.TimeStamp = DateTime.Now;
                    // CustomerID is copied from the first existing transaction, or -1 when the
                    // list was empty.
                    syncKeysTransaction.CustomerID = (SyncKeysTransactionsCollection == null || SyncKeysTransactionsCollection.SyncKeysTransaction.Count == 0) ? -1 : SyncKeysTransactionsCollection.SyncKeysTransaction[0].CustomerID;
                    syncKeysTransaction.AppCalendarID = exceptionapps[0].CalendarID;
                    syncKeysTransaction.StartDateTime = dtStartMaster;
                    // ToUniversalTime treats the unspecified kind as local, and the loop below
                    // converts back with ToLocalTime, so the search uses the RecurrenceID clock
                    // value itself.
                    syncKeysTransaction.StartDateTimeUTC = dtStartMaster.ToUniversalTime();
                    syncKeysTransaction.EndDateTime = dtEndMaster;
                    syncKeysTransaction.EndDateTimeUTC = dtEndMaster.ToUniversalTime();
                    // reg_synctoken must be numeric; otherwise Convert throws and the catch ends
                    // the method without touching Outlook.
                    syncKeysTransaction.SyncKey = Convert.ToInt32(ThisAddIn.reg_synctoken);
                    syncKeysTransaction.SyncDirectionIsFromET = true;
                    syncKeysTransaction.RecurrenceRule = "";
                    syncKeysTransaction.RecurrenceParentID = 0;
                    syncKeysTransaction.RecurrenceID = RecurrenceID;//Keeping connection to outlook_guid and lanveRia_guid
                    SyncKeysTransactionsCollection.SyncKeysTransaction.Add(syncKeysTransaction);
                }

                // Newest transactions come first, and the Where predicate keeps every entry, so
                // the direction flag does not filter anything.
                foreach (SyncKeysTransaction obj in SyncKeysTransactionsCollection.SyncKeysTransaction.OrderByDescending(x => x.TimeStamp).Where(x => x.SyncDirectionIsFromET == true || true).ToList())
                {
                    dtStart = obj.StartDateTimeUTC.ToLocalTime();
                    dtEnd = obj.EndDateTimeUTC.ToLocalTime();
                    string tmpString = string.Empty;
                    // The filter finds items that cover the whole transaction window: starting at
                    // or before its start and ending at or after its end, to the minute in the
                    // current culture's "g" format.
                    tmpString = "[Start]<=\"" + dtStart.ToString("g") + "\" AND [End]>=\"" + dtEnd.ToString("g") + "\"";
                    checkData = $"Suchkriterien:{tmpString} für GUID:{guid} liefern >>";
                    returnData = new StringBuilder();

                    Globals.ThisAddIn.Log.LogMessage($"ExceptionFromlanveRiaToOutlook >> Check Rec:{checkData}");
                    // The previous transaction's folder and items are released before they are replaced.
                    restrictedItems.ReleaseComObject();
                    calendarItems.ReleaseComObject();
                    objFolder.ReleaseComObject();
                    // Each transaction can point to a different calendar, so folder and items are
                    // fetched anew per transaction; a missing folder throws and ends the method in
                    // the catch.
                    objFolder = GetMapiFolderBylanveRiaFolderId(obj.AppCalendarID.ToString());
                    calendarItems = objFolder.Items;
                    calendarItems.Sort("[Start]");
                    calendarItems.IncludeRecurrences = true;
                    restrictedItems = calendarItems.Restrict(tmpString);
                    item = restrictedItems.GetFirst();
                    do
                    {
                        if (item != null)
                        {
                            if (item is AppointmentItem)
                            {
                                objOutlookAppointment = (AppointmentItem)item;
                                //Rule is clear! if Recurring && GUID from Outlook == GUID from lanveRia then exception!
                                if (objOutlookAppointment.IsRecurring
                                    && ((string.IsNullOrEmpty(guid) || guid == "")
                                        || guid == objOutlookAppointment.GlobalAppointmentID
                                        || (objOutlookAppointment.UserProperties["GUID"] != null && objOutlookAppointment.UserProperties["GUID"].Value.ToString() == guid)))
                                {
                                    ExceptionFoundInOL = ExceptionFoundInOL + 1;
                                    returnData.AppendLine("#" + ExceptionFoundInOL.ToString() + "\tStart: " + objOutlookAppointment.Start.ToString() + "\tEnd: " + objOutlookAppointment.End.ToString() + "\tSubject: " + objOutlookAppointment.Subject + "\tBody: " + objOutlookAppointment.Body + "\tIsRecurring: " + objOutlookAppointment.IsRecurring + "\tRecurrenceState: " + objOutlookAppointment.RecurrenceState + "\tLocation: " + objOutlookAppointment.Location + "\tGUID: " + objOutlookAppointment.GlobalAppointmentID);
                                    // For an occurrence the parent is its series master; it is
                                    // only held so that it can be released before returning.
                                    parentItem = objOutlookAppointment.Parent as AppointmentItem;

                                    Globals.ThisAddIn.Log.LogMessage($"ExceptionFromlanveRiaToOutlook returns:{returnData.ToString()}");
                                    //If existing and not deleted lanveRiaApp then change exceptions
                                    if (lanveRiaApp.SyncStatus != "D" && exceptionapps != null && exceptionapps.Count > 0)
                                    {
                                        // Start and End come from the first changed occurrence,
                                        // parsed back from its strings with the current culture.
                                        objOutlookAppointment.Start = DateTime.Parse(exceptionapps[0].StartDateTime.ToString());
                                        objOutlookAppointment.End = DateTime.Parse(exceptionapps[0].EndDateTime.ToString());
                                        objOutlookAppointment.Location = exceptionapps[0].Location;
                                        string strSubject = objOutlookAppointment.Subject;
                                        // Subject and body are rebuilt from the placeholder
                                        // templates. A subject that is blank once commas and
                                        // spaces are removed, e.g. ", ", gets the previous subject
                                        // back.
                                        objOutlookAppointment.Subject = ThisAddIn.ReplaceAppointmentPlaceholders(ThisAddIn.gPlaceholder.Title, exceptionapps[0], "Title_Subject");
                                        objOutlookAppointment.Body = ThisAddIn.ReplaceAppointmentPlaceholders(ThisAddIn.gPlaceholder.Summary, exceptionapps[0], "Summary_Body");
                                        if (string.IsNullOrWhiteSpace(objOutlookAppointment.Subject == null ? "" : objOutlookAppointment.Subject.Replace(",", "").Trim()))
                                            objOutlookAppointment.Subject = strSubject;
                                        returnData = new StringBuilder();
                                        returnData.AppendLine("Start: " + objOutlookAppointment.Start.ToString() + "\tEnd: " + objOutlookAppointment.End.ToString() + "\tSubject: " + objOutlookAppointment.Subject + "\tBody: " + objOutlookAppointment.Body + "\tIsRecurring: " + objOutlookAppointment.IsRecurring + "\tRecurrenceState: " + objOutlookAppointment.RecurrenceState + "\tLocation: " + objOutlookAppointment.Location + "\tGUID: " + objOutlookAppointment.GlobalAppointmentID);
                                        // A delete request removes the occurrence instead of
                                        // saving it. Both paths set AppMustBeSaved to false and
                                        // Add to true before the COM call.
                                        if (isExceptionAndDelete)
                                        {
                                            Globals.ThisAddIn.Log.LogMessage($"ExceptionFromlanveRiaToOutlook returns deleted and found Appointment:{returnData.ToString()}");
                                            AppMustBeSaved = false;
                                            Add = true;
                                            objOutlookAppointment.Delete();
                                        }
                                        else
                                        {
                                            Globals.ThisAddIn.Log.LogMessage($"ExceptionFromlanveRiaToOutlook returns changed and found Appointment:{returnData.ToString()}");
                                            AppMustBeSaved = false;
                                            Add = true;
                                            objOutlookAppointment.Save();
                                        }

                                    }
                                    else if (isExceptionAndDelete)
                                    {
                                        Globals.ThisAddIn.Log.LogMessage($"ExceptionFromlanveRiaToOutlook returns deleted and not found Appointment:{returnData.ToString()}");
                                        AppMustBeSaved = false;
                                        Add = true;
                                        objOutlookAppointment.Delete();
                                    }
                                    if (parentItem != null && Marshal.IsComObject(parentItem)) Marshal.ReleaseComObject(parentItem);
                                    parentItem = null;
                                    if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                                    // Only the first matching occurrence is handled per call; the
                                    // method returns right after it.
                                    return;
                                }
                            }
                            if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                            item = restrictedItems.GetNext();
                        }
                    } while (item != null && ExceptionFoundInOL <= 100);
                }
                return;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage($"ERROR: ExceptionFromlanveRiaToOutlook returns:{strMessage}");
                return;
            }
            finally
            {
                // Releases what the last pass still holds: the current item, the last matched
                // occurrence, the collections and the folder.
                if (item != null && Marshal.IsComObject(item))
                {
                    Globals.ThisAddIn.Log.LogMessage("ExceptionFromlanveRiaToOutlook: ReleaseComObject:item");
                    Marshal.ReleaseComObject(item);
                    item = null;
                }

                if (objOutlookAppointment != null && Marshal.IsComObject(objOutlookAppointment))
                {
                    Globals.ThisAddIn.Log.LogMessage("ExceptionFromlanveRiaToOutlook: ReleaseComObject:appItem");
                    Marshal.ReleaseComObject(objOutlookAppointment);
                    objOutlookAppointment = null;
                }

                if (calendarItems != null && Marshal.IsComObject(calendarItems))
                {
                    Globals.ThisAddIn.Log.LogMessage("ExceptionFromlanveRiaToOutlook: ReleaseComObject:calendarItems");
                    Marshal.ReleaseComObject(calendarItems);
                    calendarItems = null;
                }

                if (restrictedItems != null && Marshal.IsComObject(restrictedItems))
                {
                    Globals.ThisAddIn.Log.LogMessage("ExceptionFromlanveRiaToOutlook: ReleaseComObject:restrictedItems");
                    Marshal.ReleaseComObject(restrictedItems);
                    restrictedItems = null;
                }

                if (objFolder != null && Marshal.IsComObject(objFolder))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:folder");
                    Marshal.ReleaseComObject(objFolder);
                }

                if (objOutlook != null && Marshal.IsComObject(objOutlook))
                {
                    Globals.ThisAddIn.Log.LogMessage("GetIcsRecurString: ReleaseComObject:application");
                    Marshal.ReleaseComObject(objOutlook);
                }
            }
        }
        /// <summary>
        /// Die Änderung in Outlook löschen in lanveRia
        /// </summary>
        private static void DeleteExceptionFromOutlookTolanveRia(AppointmentItem a, DateTime OriginalDate, string externalid, string CalId)
        {
            string originalStartUtc = "";
            try
            {
                // The occurrence key is its start in UTC, e.g. 12:30 local at UTC+1 gives
                // 20200111T113000Z, a 16-character stamp.
                originalStartUtc = FormatICalDateTime(OriginalDate.ToUniversalTime()) + "Z";
                // IsDeleting true skips rebuilding the series rule, which would call
                // GetIcsRecurString, the method that called this one.
                AppointmentlanveRia appointmentlanveRia = GetAppointment(a, CalId, true);
                MAPIFolder mAPIFolder = (MAPIFolder)a.Parent;
                // The id becomes the series id plus "_" plus the key, e.g. abc_20200111T113000Z.
                // This is the shape AddAppointment recognises by the 16-character part after the
                // underscore.
                appointmentlanveRia.appointmentid = (string.IsNullOrWhiteSpace(appointmentlanveRia.lanveRiaGuid) ? appointmentlanveRia.appointmentid : appointmentlanveRia.lanveRiaGuid) + "_" + originalStartUtc;
                string strReturn = string.Empty;
                // A DELETE for that single occurrence id is sent with the master's folder and
                // GlobalAppointmentID; the response text is not checked here.
                UL.Action.SyncOutlookToServer(Rest.Urls.appointmentSync, "DELETE", appointmentlanveRia, mAPIFolder, a.GlobalAppointmentID, true, true, out strReturn);
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage($"ERROR: DeleteExceptionFromOutlookTolanveRia returns:{strMessage}");
            }
        }
        /// <summary>
        /// Exception von Outlook nach lanveRia
        /// </summary>
        private static void ExceptionFromOutlookTolanveRia(AppointmentItem a, DateTime OriginalDate, string externalid, string CalId)
        {
            string act_lanveRiaguid = "";
            string originalStartUtc = "";
            try
            {
                originalStartUtc = FormatICalDateTime(OriginalDate.ToUniversalTime()) + "Z";//20191122T110000Z
                // The template's @externalid is replaced with the series id, so the server returns
                // the records belonging to that series.
                string _Url = Rest.Urls.appointmentAppIDFromExternalID.Replace("@externalid", externalid);
                Globals.ThisAddIn.Log.LogMessage($"Start fetching lanveRia server GetAppIDFromExternalID for Id {externalid} and API {_Url}");
                // A null response, such as an unknown series, is logged and nothing is sent.
                var AppoIds = UL.Action.GetReccurenceParentIDFromExternalID(_Url, "GET", CalId) as UL.Responses.AppointmentCollections;
                if (AppoIds == null)
                {
                    Globals.ThisAddIn.Log.LogMessage($"Current response recevied NULL (data not found) from lanveRia Server for API {_Url}");
                    return;
                }

                Globals.ThisAddIn.Log.LogMessage("Start creating exceptions >> Update from Outlook calenders to lanveRia server calenders'");
                // Each returned record gets a transaction entry and then a PUT of the occurrence
                // as an exception, with the record ID as parent id. Only the last call lets Sync
                // release the occurrence object, so it stays usable for the earlier ones.
                for (int index = 0; index <= AppoIds.lanveRia.Count - 1; index++)
                {
                    act_lanveRiaguid = AppoIds.lanveRia[index].ID;
                    UL.Action.SetSyncKeysTransaction(a, OriginalDate, AppoIds.lanveRia[index], originalStartUtc, string.Empty, string.Empty);
                    Sync(a, "PUT", true, originalStartUtc, act_lanveRiaguid, index == AppoIds.lanveRia.Count - 1);
                }
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage($"ERROR: ExceptionFromOutlookTolanveRia returns:{strMessage}");
            }
        }

        /// <summary>
        /// Returns null when the server gives no data or the request fails.
        /// ExceptionFromlanveRiaToOutlook then starts with an empty collection.
        /// </summary>
        public static SyncKeysTransactionsCollection GetSyncKeysTransactions(string externalid, string CalendarID)
        {
            try
            {
                // Same @externalid template scheme as ExceptionFromOutlookTolanveRia, but against
                // the transaction list.
                string _Url = Rest.Urls.synckeystransactions.Replace("@externalid", externalid);
                Globals.ThisAddIn.Log.LogMessage($"Start fetching lanveRia server GetSyncKeysTransactionsFromExternalID for Id {externalid} and API {_Url}");
                var collection = UL.Action.GetSyncKeysTransactionsFromExternalID(_Url, "GET", CalendarID) as UL.Responses.SyncKeysTransactionsCollection;
                if (collection == null)
                {
                    Globals.ThisAddIn.Log.LogMessage($"Current response recevied NULL (data not found) from lanveRia Server for API {_Url}");
                    return null;
                }

                Globals.ThisAddIn.Log.LogMessage("Start creating exceptions >> Update from Outlook calenders to lanveRia server calenders'");
                return collection;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage($"ERROR: GetSyncKeysTransactions returns:{strMessage}");
                return null;
            }
        }

        /// <summary>
        /// Maps Outlook's Instance to BYSETPOS: 5, Outlook's "last", becomes "-1", and any other
        /// value is written as its number, e.g. 2 gives "2".
        /// </summary>
        private static string week_num(int w)
        {
            if (w == 5)
                return "-1";
            return "" + w;
        }

        /// <summary>
        /// Builds the mask by substring search, so "MO,WE,FR" gives Monday, Wednesday and Friday. A
        /// prefixed token such as "2MO" also sets Monday, dropping the number, and a text with no
        /// day names gives an empty mask.
        /// </summary>
        private static OlDaysOfWeek days_of_week_mask(string BYDAY)
        {
            var days_of_week_return = (OlDaysOfWeek)0;

            if (BYDAY.Contains("MO"))
                days_of_week_return = OlDaysOfWeek.olMonday;
            if (BYDAY.Contains("TU"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olTuesday;
            if (BYDAY.Contains("WE"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olWednesday;
            if (BYDAY.Contains("TH"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olThursday;
            if (BYDAY.Contains("FR"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olFriday;
            if (BYDAY.Contains("SA"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olSaturday;
            if (BYDAY.Contains("SU"))
                days_of_week_return = days_of_week_return | OlDaysOfWeek.olSunday;

            return days_of_week_return;
        }

        /// <summary>
        /// Lists the days in the fixed order MO to SU, comma-separated, each prefixed with w, e.g.
        /// a Monday-and-Friday mask with w "" gives "MO,FR". An empty mask gives "".
        /// </summary>
        private static string days_of_week(string w, RecurrencePattern p)
        {
            string ret = "";

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olMonday))
                ret = w + "MO";

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olTuesday))
            {
                if (ret != "") ret += ",";
                ret += w + "TU";
            }

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olWednesday))
            {
                if (ret != "") ret += ",";
                ret += w + "WE";
            }

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olThursday))
            {
                if (ret != "") ret += ",";
                ret += w + "TH";
            }

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olFriday))
            {
                if (ret != "") ret += ",";
                ret += w + "FR";
            }

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olSaturday))
            {
                if (ret != "") ret += ",";
                ret += w + "SA";
            }

            if (p.DayOfWeekMask.HasFlag(OlDaysOfWeek.olSunday))
            {
                if (ret != "") ret += ",";
                ret += w + "SU";
            }


            return ret;
        }

        /// <summary>
        /// Matches full English month names and three-letter forms, ignoring case; any other text
        /// gives 1, as January would.
        /// </summary>
        private static int month_num(string m)
        {
            m = m.ToLower();

            if (m == "january" || m == "jan") return 1;
            if (m == "february" || m == "feb") return 2;
            if (m == "march" || m == "mar") return 3;
            if (m == "april" || m == "apr") return 4;
            if (m == "may") return 5;
            if (m == "june" || m == "jun") return 6;
            if (m == "july" || m == "jul") return 7;
            if (m == "august" || m == "aug") return 8;
            if (m == "september" || m == "sep") return 9;
            if (m == "october" || m == "oct") return 10;
            if (m == "november" || m == "nov") return 11;
            if (m == "december" || m == "dec") return 12;
            return 1;
        }
        /// <summary>
        /// Returns the index of the next Environment.NewLine at or after startIndex, or -1 when
        /// there is none.
        /// </summary>
        private static int GetLineBreak(string s, int startIndex)
        {
            return s.IndexOf(Environment.NewLine, startIndex);
        }
        /// <summary>
        /// Keeps the text from the first colon on, colon included, e.g. "DTSTART:20200111T113000Z"
        /// gives ":20200111T113000Z"; without a colon, Substring(-1) throws.
        /// </summary>
        private static string GetDateTimeString(string s)
        {
            return s.Substring(s.IndexOf(":"));
        }
        /// <summary>
        /// Returns the MAPIFolder on which the appointments associated with the intervall  
        /// </summary>
        public static MAPIFolder GetMapiFolderBylanveRiaFolderId(string calId, bool OnlyActivSyncFolders = false)
        {
            // Matches calId against the entryid column, optionally only enabled rows; when several
            // rows match, the first one decides the folder.
            DataRow[] drs = tbl.Select("entryid='" + calId + "'" + (OnlyActivSyncFolders ? " and enabled = 'True'" : ""));
            if (drs.Length > 0)
            {
                string folderEntryId = drs[0]["folderentryid"].ToString();
                // The session wrapper releases the NameSpace when the block ends; a folder id
                // Outlook cannot open gives null instead of an exception.
                using (ComObjectWrapper<NameSpace> session = Globals.ThisAddIn.Application.Session.WithComCleanup())
                {
                    try
                    {
                        return session.Resource.GetFolderFromID(folderEntryId, null);
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }                    
                }
            }
            return null;
        }

        public static lanveRia GetlanveRiaFolderByMapiFolderId(string MapiFolderEntryId)
        {
            lanveRia lanveRiaFolder = new lanveRia();
            try
            {                
                // Only enabled mappings count. Without one, the returned object keeps its default
                // fields, and Sync then fails reading FolderId, so its catch logs the error and
                // nothing is sent.
                DataRow[] drs = tbl.Select("folderentryid ='" + MapiFolderEntryId + "' and enabled = 'True'");
                if (drs.Length > 0)
                {
                    lanveRiaFolder.FolderName = drs[0]["destcalendarcombo"].ToString();
                    // The server calendar id is looked up by the name stored in the
                    // destcalendarcombo column.
                    int calId = Common.GetcalenderIdByName(Globals.ThisAddIn.Result, lanveRiaFolder.FolderName);
                    lanveRiaFolder.FolderId = calId.ToString();
                }
                return lanveRiaFolder;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("Error GetlanveRiaFolderByMapiFolderId " + MapiFolderEntryId + " " + strMessage);
                return lanveRiaFolder;
            }
        }
        /// <summary>
        /// Das sind die Daten aus der Mapping Tabelle
        /// Ein MAPI Folder kann mehrfach vorkommen
        /// z.B. ,  MAPIfOLDER, 4 , false , false
        ///  z.B. ,  MAPIfOLDER, 28 , true , false
        /// z.B. ,  MAPIfOLDER, 37 , false , false
        /// </summary>
        public static Folders2Sync getCalFolderName(bool executeInit = true)
        {
            // The non-short-circuit "|" evaluates both sides; the table is reloaded whenever
            // executeInit is true, and otherwise only when it was still null.
            if (tbl == null | executeInit)
                tbl = Common.GetMappedData();
            if (tbl == null)
            {
                return null;
            }
            Folders2Sync Folders2Sync = new Folders2Sync();
            for (int row = 0; row <= tbl.Rows.Count - 1; row++)
            {
                String strFoldername = tbl.Rows[row]["olcalname"].ToString();
                string EntryId = tbl.Rows[row]["folderentryid"].ToString();
                // Columns that may be missing from the table are checked first and give "" when
                // absent, which also replaces the Folder2Sync default store type.
                string ExchangeStoreType = tbl.Columns.IndexOf("exchangestoretype") != -1 ? tbl.Rows[row]["exchangestoretype"].ToString() : "";
                string CalendarID = tbl.Columns.IndexOf("entryid") != -1 ? tbl.Rows[row]["entryid"].ToString() : "";

                Folder2Sync Folder2Sync = new Folder2Sync();
                // Only the exact text "True" enables a folder; any other value leaves Enable
                // false.
                if (tbl.Rows[row]["enabled"].ToString() == "True")
                {
                    Folder2Sync.Enable = true;
                }
                Folder2Sync.Foldername = strFoldername;
                Folder2Sync.EntryId = EntryId;
                Folder2Sync.ExchangeStoreType = ExchangeStoreType;
                Folder2Sync.CalendarID = CalendarID;
                Folders2Sync.OFolders.Add(Folder2Sync);
            }
            return Folders2Sync;
        }
        /// <summary>
        /// Data sent to the server; all times are strings in the formats set by GetAppointment, and
        /// recurrencerule holds the DTSTART, DTEND and RRULE lines.
        /// </summary>
        public class AppointmentlanveRia
        {
            public string appointmentid;
            public string start;
            public string end;
            public string startutc;
            public string endutc;
            public string calendarid;
            public string summary;
            public string description;
            public string recurrencerule;
            public string recurrenceparentid;
            public string recurrenceid;
            public bool IsPrivate;
            public OlBusyStatus BusyStatus;
            public string lanveRiaGuid;
            public string location;
            public string serviceanswertext;
        }
        public class Folder2Sync
        {
            public string Foldername;
            public string EntryId;
            public bool Enable;
            /// <summary>
            /// The default "number name" text for a non-Exchange store is replaced in
            /// getCalFolderName by the table value or "".
            /// </summary>
            public string ExchangeStoreType = ((int)Microsoft.Office.Interop.Outlook.OlExchangeStoreType.olNotExchange).ToString() + " " + Microsoft.Office.Interop.Outlook.OlExchangeStoreType.olNotExchange.ToString();//Not available in Outlook < 15 -> olNotExchange          
            public string CalendarID = string.Empty;
        }
        public class Folders2Sync
        {
            /// <summary>
            /// Receives one entry per mapping row, so the same Outlook folder can appear more than
            /// once.
            /// </summary>
            public List<Folder2Sync> OFolders = new List<Folder2Sync>();
        }
        #region Misleiding Texts
        public static string GetWatchedFolderInfos(string calId = "")
        {
            string info = string.Empty;
            NameSpace ns = null;
            MAPIFolder folder = null;

            using (ComObjectWrapper<NameSpace> session = Globals.ThisAddIn.Application.Session.WithComCleanup())
            {
                try
                {
                    // With no calendar id, only the session's default Deleted Items folder is
                    // described.
                    if (string.IsNullOrWhiteSpace(calId))
                    {
                        ns = session.Resource;
                        folder = ns.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                    }
                    else
                    {
                        // For a mapped calendar, the text starts as
                        // "Folder:<path>|ExchangeStoreType:<number> <name>", where GetHashCode of
                        // the enum gives its numeric value and a missing store gives "-1 unknown".
                        folder = (GetMapiFolderBylanveRiaFolderId(calId) != null ? GetMapiFolderBylanveRiaFolderId(calId) : null);
                        if (folder != null)
                        {
                            info = "Folder:" + folder.FullFolderPath + "|ExchangeStoreType:" + (folder.Store != null ? folder.Store.ExchangeStoreType.GetHashCode().ToString() + " "
                            + folder.Store.ExchangeStoreType.ToString() : "-1 unknown");
                        }
                        // Adds the Deleted Items folder reached through the calendar's session,
                        // then further down the one reached through the calendar's own store.
                        folder = (GetMapiFolderBylanveRiaFolderId(calId) != null ? GetMapiFolderBylanveRiaFolderId(calId).Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems) : null);
                    }
                    if (folder != null)
                        info += "|DeletedItemsFolder:" + folder.FullFolderPath + "|ExchangeStoreType:" + (folder.Store != null ? folder.Store.ExchangeStoreType.GetHashCode().ToString() + " "
                            + folder.Store.ExchangeStoreType.ToString() : "-1 unknown");

                    folder = (GetMapiFolderBylanveRiaFolderId(calId) != null ? GetMapiFolderBylanveRiaFolderId(calId).Store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems) : null);
                    if (folder != null)
                    {
                        // Errors while describing the store's Deleted Items folder are swallowed,
                        // so the text built so far is still returned.
                        try
                        {
                            info += "|DeletedItemsFolderFromOLCalendar:" + folder.FullFolderPath + "|ExchangeStoreType:" + (folder.Store != null ? folder.Store.ExchangeStoreType.GetHashCode().ToString() + " "
                            + folder.Store.ExchangeStoreType.ToString() : "-1 unknown");
                        }
                        catch (System.Exception ex) { }
                    }
                    if (folder != null && Marshal.IsComObject(folder))
                        Marshal.ReleaseComObject(folder);
                    return info;
                }
                finally
                {
                    if (folder != null && Marshal.IsComObject(folder))
                        Marshal.ReleaseComObject(folder);
                    if (ns != null && Marshal.IsComObject(ns))
                        Marshal.ReleaseComObject(ns);
                    session.ReleaseComObject();
                }
            }
        }
        #endregion
        #region BusinessLogic
        private static AppointmentItem FindAppointmentByID(string guid, string calendarid)
        {
            // Only rows whose entryid equals calendarid are searched, in the folder mapped to that
            // calendar.
            for (int row = 0; row < tbl.Rows.Count; row++)
            {
                if (tbl.Rows[row]["entryid"].ToString() != calendarid)
                {
                    continue;
                }
                MAPIFolder fol = GetMapiFolderBylanveRiaFolderId(tbl.Rows[row]["entryid"].ToString());//Important is entry (CalendarId) not folderEntryId!!!
                // A mapped but unopenable folder ends the search at once with null.
                if (fol == null)
                {
                    Globals.ThisAddIn.Log.LogMessage(string.Format("Folder not found: {0} (FindAppointmenByID)", tbl.Rows[row]["entryid"]));
                    return null;
                }
                // Searches on the GUID user property that AddAppointment and AddGuid write, so
                // items without it are never found here.
                AppointmentItem app = (AppointmentItem)fol.Items.Find("[GUID]='" + guid + "'");
                if (app != null)
                {
                    Globals.ThisAddIn.Log.LogMessage(string.Format("Found Appointment item GUID: {0} in Calendar:{2} {1}", guid, fol.Name, calendarid));
                    return app;
                }
                Globals.ThisAddIn.Log.LogMessage(string.Format("Appointment item not found GUID: {0} in Calendar:{2} {1}", guid, fol.Name, calendarid));
            }
            return null;
        }

        public static void DeleteAppointment(lanveRiaAppointments lanveRiaApp)
        {
            // Deleting requires the item to carry the server id in its GUID property; when it
            // cannot be found, only a log line is written.
            AppointmentItem objAppointment = FindAppointmentByID(lanveRiaApp.ExternalID, lanveRiaApp.CalendarID.ToString()).WithComCleanup().Resource;

            if (objAppointment != null)
            {
                Globals.ThisAddIn.Log.LogMessage(string.Format("DeleteItem for lanveRiaAppt.ExternalID ={0}", lanveRiaApp.ExternalID));
                Add = true;
                objAppointment.Delete();
            }
            else
            {
                Globals.ThisAddIn.Log.LogMessage(string.Format("Item not exists in Outlook for Command >> DeleteItem for lanveRiaAppt.ExternalID ={0}", lanveRiaApp.ExternalID));
            }
            objAppointment.ReleaseComObject();
        }

        public static bool AddAppointment(string Body, string Title, lanveRiaAppointments lanveRiaAppt, bool updateApp, bool isExceptionAndDelete = false)
        {
            // Returns true only after the final Save; every early exit returns false, including
            // the ones where occurrences were already saved or the item was deleted.
            AppointmentItem app = null;
            try
            {
                bool hasReccourance = false;
                bool EXDATEExists = false;
                string externalid = lanveRiaAppt.ExternalID;
                string CalId = lanveRiaAppt.CalendarID.ToString();
                // Calendars without a mapped folder are skipped with false before anything is
                // created.
                MAPIFolder folderAddAppointments = GetMapiFolderBylanveRiaFolderId(lanveRiaAppt.CalendarID.ToString());
                if (folderAddAppointments == null)
                {
                    Globals.ThisAddIn.Log.LogMessage(string.Format("folderAddAppointments == null for lanveRiaAppt.CalendarID.ToString() ={0}", lanveRiaAppt.CalendarID.ToString()));
                    return false;
                }

                String strSubject = string.Empty;
                String strBody = string.Empty;
                // Set when an existing item is found and updateApp is false; it then keeps Add
                // true at the final save.
                bool IsUpdatingLineByLine = false;
                OlSensitivity Orig_olSensitivity = OlSensitivity.olNormal;
                app = FindAppointmentByID(lanveRiaAppt.ExternalID, lanveRiaAppt.CalendarID.ToString()).WithComCleanup().Resource;

                string act_lanveRiaguid = string.Empty;
                lanveRiaAppointments lanveRiaAppt_ = null;
                string Reccurenceid_ = string.Empty;
                //handling edit and existing
                if (app == null && lanveRiaAppt.ExternalID.Contains("_") && (lanveRiaAppt.ExternalID.Length - lanveRiaAppt.ExternalID.IndexOf("_") - 1) == 16)
                {
                    Reccurenceid_ = Convert.ToString(lanveRiaAppt.RecurrenceID);
                    var seriesExternalId = lanveRiaAppt.ExternalID.Substring(0, (lanveRiaAppt.ExternalID.Length - (lanveRiaAppt.ExternalID.Length - lanveRiaAppt.ExternalID.IndexOf("_"))));
                    lanveRiaAppt_ = lanveRiaAppt;
                    app = FindAppointmentByID(seriesExternalId, lanveRiaAppt.CalendarID.ToString()).WithComCleanup().Resource;
                }

                // When neither the id nor the series id is found, a new item is created in the
                // mapped folder.
                if (app == null)
                {
                    Globals.ThisAddIn.Log.LogMessage(string.Format("folderapp == null for lanveRiaAppt.ExternalID ={0}", lanveRiaAppt.ExternalID));
                    app = (AppointmentItem)folderAddAppointments.Items.Add(OlItemType.olAppointmentItem);
                    System.Object appoint = Globals.ThisAddIn.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
                    appoint.ReleaseComObject();
                    if (updateApp)
                    {
                        Globals.ThisAddIn.Log.LogMessage(string.Format("!!! CreateItem for missing Update folderapp lanveRiaAppt.ExternalID ={0}", lanveRiaAppt.ExternalID));
                    }
                    else
                    {
                        Globals.ThisAddIn.Log.LogMessage(string.Format("!!! CreateItem for lanveRiaAppt.ExternalID ={0}", lanveRiaAppt.ExternalID));
                    }
                }
                else
                {
                    Globals.ThisAddIn.Log.LogMessage(string.Format("UpdateItem for lanveRiaAppt.ExternalID ={0}", lanveRiaAppt.ExternalID));
                    // The previous subject, body and sensitivity are kept so that the privacy and
                    // blank-title rules below can restore them.
                    strSubject = app.Subject;
                    strBody = app.Body;
                    Orig_olSensitivity = app.Sensitivity;
                    if (!updateApp)
                    {
                        IsUpdatingLineByLine = true;
                        Add = true;
                    }
                }
                DateTime dtStart = new DateTime();
                bool tryParseStart = false;
                // The start is parsed with the current culture, but it is only applied in the
                // non-recurring branch further down.
                tryParseStart = DateTime.TryParse(lanveRiaAppt.StartDateTime, out dtStart);

                List<lanveRiaAppointments> lanveRiaAppts_ = null;
                //handling edit and existing
                if (Convert.ToInt64(lanveRiaAppt.RecurrenceParentID) != 0 || isExceptionAndDelete || lanveRiaAppt_ != null)//handling edit exceptions
                {
                    // The series id is taken from the occurrence record when the id was split
                    // above, otherwise from the appointment's own parent id.
                    act_lanveRiaguid = (lanveRiaAppt_ != null ? lanveRiaAppt_.RecurrenceParentID.ToString() : lanveRiaAppt.RecurrenceParentID.ToString());
                    hasReccourance = true;
                    string _Url = Rest.Urls.appointmentSeriesMasterExceptions.Replace("@appid", act_lanveRiaguid);
                    Globals.ThisAddIn.Log.LogMessage($"Start fetching lanveRia server GetSeriesMasterExceptions for Id {act_lanveRiaguid} and API {_Url}");
                    // The calendar id is passed only when the id was split above; otherwise an
                    // empty calendar id is sent.
                    var AppoIds = UL.Action.GetSeriesMasterExceptions(_Url, "GET", (lanveRiaAppt_ != null && !string.IsNullOrWhiteSpace(lanveRiaAppt_.CalendarID.ToString()) ? lanveRiaAppt.CalendarID.ToString() : "")) as UL.Responses.AppointmentCollections;
                    if (AppoIds == null)
                        Globals.ThisAddIn.Log.LogMessage($"Current response recevied NULL (data not found) from lanveRia Server for API {_Url}");

                    Globals.ThisAddIn.Log.LogMessage("Start creating exceptions >> Update from lanveRia server calenders to  Outlook calenders:'");
                    for (int c_ = 0; AppoIds != null && c_ <= AppoIds.lanveRia.Count - 1; c_++)
                    {
                        // Only records with status I, U or D are used. A record without a parent
                        // is the series master: its item becomes the target and its data replaces
                        // lanveRiaAppt, so the master's rule is applied.
                        if (AppoIds.lanveRia[c_].SyncStatus == "I" || AppoIds.lanveRia[c_].SyncStatus == "U" || AppoIds.lanveRia[c_].SyncStatus == "D")
                        {
                            if (Convert.ToInt64(AppoIds.lanveRia[c_].RecurrenceParentID) == 0)
                            {
                                app = FindAppointmentByID(AppoIds.lanveRia[c_].ExternalID, AppoIds.lanveRia[c_].CalendarID.ToString()).WithComCleanup().Resource;
                                if (app != null)
                                {
                                    lanveRiaAppt = AppoIds.lanveRia[c_];
                                    lanveRiaAppt.ExternalID = AppoIds.lanveRia[c_].ExternalID;//!!! for deleting when Recurrence = 0
                                }
                            }
                            else
                            {
                                // Records with a parent are changed occurrences and are kept only
                                // when their ExternalID equals the id this call started with.
                                if (lanveRiaAppts_ == null)
                                    lanveRiaAppts_ = new List<lanveRiaAppointments>();
                                //Das ExternalID hat sich geändert, da über serialisiertes Objekt abgearbeitet wird und dadurch neue Änderungen nicht miterfasst werden
                                //Bsp. appointmentid	"7jnssytljnkcqd73sc3trso9ks_20200111T123000Z"	string
                                // appointmentid	"7jnssytljnkcqd73sc3trso9ks"	string
                                if (externalid == AppoIds.lanveRia[c_].ExternalID)
                                {
                                    lanveRiaAppts_.Add(AppoIds.lanveRia[c_]);//reccorance exceptions
                                }
                            }
                        }
                    }
                    // When the server list held no matching occurrence, the occurrence record from
                    // the id split becomes the only entry.
                    if (lanveRiaAppt_ != null && lanveRiaAppts_ == null)
                    {
                        lanveRiaAppts_ = new List<lanveRiaAppointments>();
                        lanveRiaAppts_.Add(lanveRiaAppt_);
                    }
                }

                if (((app != null) && app.RecurrenceState != OlRecurrenceState.olApptNotRecurring) || (lanveRiaAppt.RecurrenceRule != null && !string.IsNullOrWhiteSpace(lanveRiaAppt.RecurrenceRule.ToString())))//sets or clears the recurrence pattern from the item
                {
                    // Transactions are fetched for the original id and calendar; a null result
                    // leaves ExceptionFromlanveRiaToOutlook to work from an empty list.
                    SyncKeysTransactionsCollection SyncKeysTransactionsCollection = GetSyncKeysTransactions(externalid, CalId);
                    // A master whose server record has no rule loses its recurrence and is then
                    // saved as a single appointment further down.
                    if (app.IsRecurring && app.RecurrenceState == OlRecurrenceState.olApptMaster && (lanveRiaAppt.RecurrenceRule == null || lanveRiaAppt.RecurrenceRule.ToString() == ""))
                    {
                        app.ClearRecurrencePattern();
                    }
                    else
                    {
                        // A rule that cannot be applied marks the item with the GUID "DELETE" plus
                        // the id and BillingInformation lanveRia_ERROR, deletes it and returns
                        // false.
                        if (SetReccouranceForObject(app, lanveRiaAppt, out EXDATEExists, lanveRiaAppts_, SyncKeysTransactionsCollection, isExceptionAndDelete, Reccurenceid_) == null)
                        {
                            app.ItemProperties.Add("GUID", OlUserPropertyType.olText, true, Type.Missing);
                            app.ItemProperties["GUID"].Value = "DELETE" + lanveRiaAppt.ExternalID;
                            app.BillingInformation = "lanveRia_ERROR";
                            Globals.ThisAddIn.Log.LogMessage($"app.Delete() for lanveRiaAppt.ExternalID ={lanveRiaAppt.ExternalID}, there is an Error by setting recurrencepattern ");
                            app.Delete();
                            return false;
                        }
                        // Traced for a recurring item with a non-empty rule, this returns false
                        // without saving when the occurrence step already saved or deleted an
                        // item, or when the rule text contains "EXDATE:".
                        if ((!EXDATEExists || lanveRiaAppt.RecurrenceRule == null || Convert.ToString(lanveRiaAppt.RecurrenceRule).Contains("EXDATE:"))
                            && (app.IsRecurring || lanveRiaAppt.RecurrenceRule == null || lanveRiaAppt.RecurrenceRule.ToString() == "")
                            && (!app.IsRecurring || (lanveRiaAppt.RecurrenceRule != null && lanveRiaAppt.RecurrenceRule.ToString() != "")))
                        {
                            Globals.ThisAddIn.Log.LogMessage($"NOT app.Save() for lanveRiaAppt.ExternalID ={lanveRiaAppt.ExternalID}, it is done before (Exceptions ...) ");
                            return false;
                        }
                    }
                }
                else
                {
                    // A non-recurring path with no item cannot happen after the creation above,
                    // but is guarded with false.
                    if (app == null)
                    {
                        return false;
                    }
                    if (tryParseStart)//Prophilactic date check to be sure that never real date can be null!!!
                    {
                        app.Start = dtStart;
                    }
                    // The end reuses dtStart as parse target, and each time is only set when its
                    // text parses, so an unparseable value leaves the item's time unchanged.
                    tryParseStart = DateTime.TryParse(lanveRiaAppt.EndDateTime, out dtStart);
                    if (tryParseStart)//Prophilactic date check to be sure that never real date can be null!!!
                    {
                        app.End = dtStart;
                    }
                }
                // BillingInformation "lanveRia" marks the item, and the GUID property is what
                // FindAppointmentByID and GetAppointment read back as the server id.
                app.BillingInformation = "lanveRia";
                app.ItemProperties.Add("GUID", OlUserPropertyType.olText, true, Type.Missing);
                app.ItemProperties["GUID"].Value = lanveRiaAppt.ExternalID;
                app.ItemProperties.Add("SERVICEANSWERTEXT", OlUserPropertyType.olText, true, Type.Missing);
                app.ItemProperties["SERVICEANSWERTEXT"].Value = lanveRiaAppt.SelectedAnswers;

                // Private items, the no-details setting, the listed marker texts in Notes or
                // SummaryCalDav, or CalDav bookings with the original-text setting keep the
                // previous subject and body. For a new item these are empty strings, so such items
                // get an empty subject and body.
                if (Orig_olSensitivity == OlSensitivity.olPrivate
                    || ThisAddIn.reg_chknodetails                  
                    || (lanveRiaAppt.Notes != null && (lanveRiaAppt.Notes.ToString().IndexOf("Keine Details Kalender:") > -1)
                    || (lanveRiaAppt.Notes != null && (lanveRiaAppt.Notes.ToString().IndexOf("Pivater Termin Kalender:") > -1))
                    || (lanveRiaAppt.Notes != null && lanveRiaAppt.Notes.ToString().IndexOf("Synceinstellungen = Keine Details übermitteln!") > -1)
                        || (lanveRiaAppt.Notes != null && lanveRiaAppt.Notes.ToString().IndexOf("Synceinstellungen = Keine Details bei privaten Nachrichten übermitteln!") > -1)
                    || (lanveRiaAppt.SummaryCalDav != null && lanveRiaAppt.SummaryCalDav.ToString().IndexOf("Keine Details Kalender:") > -1)
                    || (lanveRiaAppt.SummaryCalDav != null && (lanveRiaAppt.SummaryCalDav.ToString().IndexOf("Pivater Termin Kalender:") > -1))
                    || (lanveRiaAppt.SummaryCalDav != null && lanveRiaAppt.SummaryCalDav.ToString().IndexOf("Synceinstellungen = Keine Details übermitteln!") > -1)
                    || (lanveRiaAppt.SummaryCalDav != null && lanveRiaAppt.SummaryCalDav.ToString().IndexOf("Synceinstellungen = Keine Details bei privaten Nachrichten übermitteln!") > -1)
                    || ThisAddIn.reg_chkuseoritxtmanappresync && lanveRiaAppt.BookingTypeOriginal.IndexOf("CalDavSync") > -1
                    ))
                {
                    app.Body = strBody;
                    app.Subject = strSubject;
                }else
                { 
                    // "<br>" tags become line breaks. The subject comes from Title unless it is
                    // empty or only commas and spaces, then from SummaryCalDav, and if that is
                    // still blank, from the previous subject.
                    app.Body = Body.Replace("<br>", System.Environment.NewLine);
                    app.Subject = (Title == null || string.IsNullOrEmpty(Title.ToString()) || Title.Replace(",", "").Trim().ToString() == "" ? (lanveRiaAppt.SummaryCalDav == null || string.IsNullOrEmpty(lanveRiaAppt.SummaryCalDav.ToString()) ? "" : lanveRiaAppt.SummaryCalDav.ToString()) : Title.ToString());
                    if (string.IsNullOrWhiteSpace(app.Subject == null ? "" : app.Subject.Replace(",", "").Trim()))
                        app.Subject = strSubject;
                }
                
                if (!string.IsNullOrWhiteSpace(app.Subject))
                    app.Subject.Contains(",");
                app.Location = (lanveRiaAppt.Location);
                
                MAPIFolder folderParent = (MAPIFolder)app.Parent;
                Globals.ThisAddIn.Log.LogMessage(string.Format("app.Save() for lanveRiaAppt.ExternalID ={0}", lanveRiaAppt.ExternalID));
                // Add is true when updateApp is set, the item was an existing line-by-line update,
                // or the item has no recurrence handling; a new series created with updateApp
                // false saves with Add false.
                Add = (updateApp || IsUpdatingLineByLine);
                if (!hasReccourance)
                    Add = true;
                app.Save();
                return true;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage("Failed to AddAppointment (CalendarSync.Framework.BL.outlook) " + strMessage);
                return false;
            }
            finally
            {
                if (app != null && Marshal.IsComObject(app))
                {
                    Marshal.ReleaseComObject(app);
                    app = null;
                }
            }
        }
        /// <summary>
        /// Adds the GUID user property when missing, writes the id and saves; it returns true
        /// unless a COM call throws, which reaches the caller.
        /// </summary>
        public static bool AddGuid(AppointmentItem a, string guid)
        {
            if (a.ItemProperties["GUID"] == null)
            {
                a.ItemProperties.Add("GUID", OlUserPropertyType.olText, true, Type.Missing);
            }
            a.ItemProperties["GUID"].Value = guid;
            Add = true;
            a.Save();
            return true;
        }

        public static void Sync(object item, string Verb, bool isexception = false, string reccurenceid = "", string reccurenceparentid = "", bool unloadComObject = true)
        {
            // Items that are not appointments give null and end the call after a log line.
            AppointmentItem apoItem = item.WithComCleanup().Resource as AppointmentItem;
            Globals.ThisAddIn.Log.LogMessage($"API calling for Action  {Verb} ,Api name {Rest.Urls.appointmentSync}");
            try
            {
                if (apoItem == null)
                {
                    Globals.ThisAddIn.Log.LogMessage($"API calling for Action  {Verb} ,Api name {Rest.Urls.appointmentSync} Appointment not found");
                    return;
                }
                // Items Exchange re-created with its standard notice in the body are skipped and
                // never sent.
                if (apoItem != null && !string.IsNullOrWhiteSpace(apoItem.Body) && (apoItem.Body.Contains("Exchange Server re-created a meeting that was missing from your calendar")))
                {
                    Globals.ThisAddIn.Log.LogMessage("Sync " + $"*** WARNING *** re-created Items from Exchange skipped {(apoItem.GlobalAppointmentID != null ? apoItem.GlobalAppointmentID : "")} " +
                    $"API calling for Body {apoItem.Body} CalendarSync for Organizer:{apoItem.Organizer} Start:{apoItem.Start} Description:{apoItem.Subject} RequiredAttendees:{apoItem.RequiredAttendees}");
                    return;
                }

                // Advanced logging lists actions, recipients and item properties; for an
                // occurrence they are read from its parent, the series master.
                if (ThisAddIn.reg_advancedlogging)
                {
                    try
                    {

                        if (apoItem != null && apoItem.Parent != null)
                        {
                            // Enumerate the Actions array property.
                            foreach (Microsoft.Office.Interop.Outlook.Action objAction in (isexception ? apoItem.Parent.Actions : apoItem.Actions))
                            {
                                Globals.ThisAddIn.Log.LogMessage($"Action:{objAction.Name}");
                            }

                            // Show if meeting responses to be sent
                            Globals.ThisAddIn.Log.LogMessage($"Appointment MeetingStatus:{apoItem.MeetingStatus}");

                            // Show the appointment categories
                            Globals.ThisAddIn.Log.LogMessage($"Appointment Kategorie:{apoItem.Categories}");

                            // Enumerate the Recipients collection.
                            foreach (Microsoft.Office.Interop.Outlook.Recipient objRecip in (isexception ? apoItem.Parent.Recipients : apoItem.Recipients))
                            {
                                Globals.ThisAddIn.Log.LogMessage($"Recipients:{objRecip.Name} responsestate:{objRecip.MeetingResponseStatus}");
                            }

                            //Enumerate the ItemProperties collection
                            foreach (ItemProperty prop in (isexception ? apoItem.Parent.ItemProperties : apoItem.ItemProperties))
                            {
                                try
                                {
                                    if (prop != null && prop.Name != null && prop.Value != null)
                                        Globals.ThisAddIn.Log.LogMessage($"ItemProperty:{prop.Name} Value:{prop.Value}");
                                }
                                catch (System.Exception ex)
                                {
                                    var strMessage2 = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                                    Globals.ThisAddIn.Log.LogMessage(string.Format("Sync Error LoopItemProperties {0} ", apoItem == null ? "" : apoItem.GlobalAppointmentID != null ? apoItem.GlobalAppointmentID : "") + strMessage2);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                        Globals.ThisAddIn.Log.LogMessage("Sync Error ADVANCED LOGGING:" + strMessage);
                    }
                }
                // A regular item's parent is its folder. An occurrence's parent is the master,
                // whose parent is the folder, so the folder is reached one step further up.
                if (apoItem != null && apoItem.Parent != null)
                {
                    Microsoft.Office.Interop.Outlook.MAPIFolder folderApoItem = null;
                    lanveRia lanveriafolder = null;
                    AppointmentlanveRia appointmentlanveRia = null;
                    if (!isexception)
                    {
                        folderApoItem = (MAPIFolder)apoItem.Parent;
                        lanveriafolder = GetlanveRiaFolderByMapiFolderId(folderApoItem.WithComCleanup().Resource.EntryID);
                        appointmentlanveRia = GetAppointment(apoItem.WithComCleanup().Resource, lanveriafolder.FolderId.ToString(), Verb == "DELETE");                        
                    }

                    if (isexception)
                    {
                        var folderApoItem_ = (AppointmentItem)apoItem.Parent;
                        if (folderApoItem_.Parent != null)
                        {
                            folderApoItem = (MAPIFolder)folderApoItem_.Parent;
                            lanveriafolder = GetlanveRiaFolderByMapiFolderId(folderApoItem.WithComCleanup().Resource.EntryID);
                            appointmentlanveRia = GetAppointment(apoItem.WithComCleanup().Resource, lanveriafolder.FolderId.ToString(), Verb == "DELETE");
                            // Both recurrence fields get the server id of the master record passed
                            // in by ExceptionFromOutlookTolanveRia.
                            appointmentlanveRia.recurrenceid = reccurenceparentid;
                            appointmentlanveRia.recurrenceparentid = reccurenceparentid;
                            // When the occurrence's GUID does not already contain the master GUID
                            // plus "_" plus the stamp, its own GUID plus "_" plus the stamp
                            // becomes the id, e.g. abc and 20200111T113000Z give
                            // abc_20200111T113000Z.
                            if (apoItem.ItemProperties["GUID"] != null && folderApoItem_.ItemProperties["GUID"] != null && !(apoItem.ItemProperties["GUID"].Value.ToString().Contains(folderApoItem_.ItemProperties["GUID"].Value.ToString()
                                   + "_" + reccurenceid)))
                            {
                                appointmentlanveRia.lanveRiaGuid = apoItem.ItemProperties["GUID"].Value.ToString() + "_" + reccurenceid;
                                appointmentlanveRia.appointmentid = appointmentlanveRia.lanveRiaGuid;
                            }
                        }
                        else
                        {
                            // Without a folder above the master, the call ends here without
                            // contacting the server.
                            folderApoItem.ReleaseComObject();
                            lanveriafolder.ReleaseComObject();
                            appointmentlanveRia.ReleaseComObject();
                            return;                           
                        }
                    }

                    Globals.ThisAddIn.Log.LogMessage(string.Format("API calling for Action {3} CalendarSync for Calendarid:{0} Start:{1} Description:{2}", lanveriafolder.FolderId, apoItem.Start, apoItem.Subject, Verb));
                    string jsonStr = string.Empty;
                    // The id sent is the occurrence id for exceptions, and otherwise the GUID
                    // property, falling back to the id GetAppointment chose.
                    bool retryActionWithPOST = (OutlookPlugin.Framework.UL.Action.SyncOutlookToServer(Rest.Urls.appointmentSync, Verb, appointmentlanveRia, folderApoItem, isexception ? Convert.ToString(appointmentlanveRia.lanveRiaGuid) : Convert.ToString(apoItem.ItemProperties["GUID"] == null ? Convert.ToString(appointmentlanveRia.lanveRiaGuid) : apoItem.ItemProperties["GUID"].Value), false, false, out jsonStr));
                    // strHelp is the reply the server gives when the id is unknown, such as "ID
                    // abc does not exist!".
                    string strHelp = string.Format("<response><id></id><status>200</status><statusmsg>ID {0} does not exist!</statusmsg></response>", isexception ? Convert.ToString(appointmentlanveRia.lanveRiaGuid) : Convert.ToString(apoItem.ItemProperties["GUID"] == null ? Convert.ToString(appointmentlanveRia.lanveRiaGuid) : apoItem.ItemProperties["GUID"].Value));
                    //Check if transaction was not successful then applicate the second trial
                    if (jsonStr.Contains("</statusmsg>") && strHelp.Contains("</statusmsg>") && jsonStr.Substring(0, jsonStr.IndexOf("</statusmsg>")).Equals(strHelp.Substring(0, strHelp.IndexOf("</statusmsg>"))))
                    {
                        Verb = "POST";
                        jsonStr = string.Empty;
                        string appointmentGuid = appointmentlanveRia.lanveRiaGuid;
                        Globals.ThisAddIn.Log.LogMessage($"Second Try with POST because exixsting OL app not in lanveRia >> API calling for Action  {Verb} ,Api name {Rest.Urls.appointmentSync}");
                        // The repeated call passes true as its first flag, where the first call
                        // passed false; a true result for a regular item is only logged.
                        if (retryActionWithPOST = (OutlookPlugin.Framework.UL.Action.SyncOutlookToServer(Rest.Urls.appointmentSync, Verb, appointmentlanveRia, folderApoItem, isexception ? appointmentlanveRia.lanveRiaGuid.ToString() : Convert.ToString(apoItem.ItemProperties["GUID"] == null ? Convert.ToString(appointmentlanveRia.lanveRiaGuid) : apoItem.ItemProperties["GUID"].Value), true, false, out jsonStr)) && !isexception)
                        {
                            Globals.ThisAddIn.Log.LogMessage($"Appointment not needed!*** ID:{appointmentGuid} Start:{apoItem.Start} End:{apoItem.End} Description:{apoItem.Subject}");
                        }
                    }
								
                    folderApoItem.ReleaseComObject();
                    lanveriafolder.ReleaseComObject();
                    appointmentlanveRia.ReleaseComObject();
                }
                return;
            }
            catch (System.Exception ex)
            {
                var strMessage = ThisAddIn.reg_advancedlogging ? "Message:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "Exception:" + ex.ToString() : ex.Message;
                Globals.ThisAddIn.Log.LogMessage(string.Format("Sync Error {0} ",(apoItem == null ? "" : apoItem.GlobalAppointmentID != null ? apoItem.GlobalAppointmentID : "")) + strMessage);
                return;
            }
            finally
            {
                // The item is released only when unloadComObject is set, which lets
                // ExceptionFromOutlookTolanveRia reuse one occurrence object across several calls.
                if (unloadComObject && apoItem != null && System.Runtime.InteropServices.Marshal.IsComObject(apoItem))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(apoItem);
            }
        }
        #endregion
        #endregion
    }
}

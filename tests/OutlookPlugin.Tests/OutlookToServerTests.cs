/*
 * Drives the add-in from the Outlook side and checks what the booking service receives. It covers
 * appointments added, changed and deleted through the host, series and their moved or deleted
 * occurrences, the rule built from an Outlook pattern, the privacy options, and the add-in's own
 * writes not being echoed back. Each test starts with Configure, acts through Host.Execute or the
 * add-in's statics, and reads the service's state back through Booking and Request, keyed by the
 * item's GlobalAppointmentID.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookPlugin.Framework.BL;
using Xunit;
using static OutlookPlugin.Tests.TestEnvironment;

namespace OutlookPlugin.Tests
{
    public class OutlookToServerTests
    {
        private static string Day(DateTime day)
        {
            return day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The ExternalID under which the add-in sends an appointment is the item's
        /// GlobalAppointmentID.
        /// </summary>
        private static string Id(AppointmentItem item)
        {
            return item.GlobalAppointmentID;
        }

        [Fact]
        public void WhatAPersonDoesInAMappedCalendarReachesTheService()
        {
            Configure();
            string day = Day(DateTime.Today.AddDays(20));

            Host.Execute("add Praxis; " + day + " 10:00; 30; Kontrolle");
            AppointmentItem item = Find(Praxis, "Kontrolle");
            JObject booking = Booking(Id(item));
            Assert.Equal(new object[] { 11, "Kontrolle", day + " 10:00", "I" }, new object[] { (int)booking["CalendarID"], (string)booking["SummaryCalDav"], (string)booking["StartDateTime"], (string)booking["SyncStatus"] });
            // The GUID user property holds the item's own GlobalAppointmentID, which links the
            // item to its booking.
            Assert.Equal(Id(item), item.ItemProperties["GUID"].Value);

            Host.Execute("change Praxis; Kontrolle; Nachkontrolle");
            Assert.Equal(new[] { "Nachkontrolle", "U" }, new[] { (string)Booking(Id(item))["SummaryCalDav"], (string)Booking(Id(item))["SyncStatus"] });

            Host.Execute("delete Praxis; Nachkontrolle");
            Assert.Null(Booking(Id(item)));

            // Picks a Monday 7 to 13 days ahead. On a Wednesday (3), (8 - 3) % 7 is 5, and adding
            // 7 gives 12 days. On a Monday the modulo is 0, so the following Monday is used.
            DateTime monday = DateTime.Today.AddDays(7 + (8 - (int)DateTime.Today.DayOfWeek) % 7);
            Host.Execute("add Praxis; " + Day(monday) + " 08:00; 60; Rücken; weekly 4");
            AppointmentItem series = Find(Praxis, "Rücken");
            JObject master = Booking(Id(series));
            Assert.Contains("RRULE:FREQ=WEEKLY;COUNT=4;", (string)master["RecurrenceRule"]);

            Host.Execute("change Praxis; Rücken; Rücken spät; on " + Day(monday.AddDays(7)) + "; at 17:00");
            // The exception's ExternalID is the series id, an underscore, and the occurrence's
            // original 08:00 start in UTC plus Z, so it is keyed by where the occurrence was
            // rather than where it moved.
            string moved = Id(series) + "_" + monday.AddDays(7).AddHours(8).ToUniversalTime().ToString("yyyyMMddTHHmmss") + "Z";
            Assert.Equal(new[] { Day(monday.AddDays(7)) + " 17:00", (string)master["ID"] }, new[] { (string)Booking(moved)["StartDateTime"], (string)Booking(moved)["RecurrenceParentID"] });
            Assert.Contains(moved, Request("GET", "api/synckeystransactions?id=" + Id(series)));

            Host.Execute("delete Praxis; Rücken; on " + Day(monday.AddDays(14)));
            string deleted = Id(series) + "_" + monday.AddDays(14).AddHours(8).ToUniversalTime().ToString("yyyyMMddTHHmmss") + "Z";
            // A deleted occurrence is not removed; it stays among the master's bookings and is
            // found by its original-start id.
            JToken occurrence = JArray.Parse(Request("GET", "api/appointmentsync?synctoken=-999&appid=" + master["ID"])).Single(b => (string)b["ExternalID"] == deleted);
            Assert.Equal("D", (string)occurrence["SyncStatus"]);
        }

        [Fact]
        public void TheAddInsOwnWritesAreNotSentBack()
        {
            Configure();

            // The pull creates the seeded booking lanveria-1001 in Praxis; nothing may be sent
            // back under the item's GlobalAppointmentID, and the booking keeps SyncStatus I.
            RunWorker(() => Find(Praxis, "Anna Schmidt, 0341 123456") != null);
            AppointmentItem pulled = Find(Praxis, "Anna Schmidt, 0341 123456");
            Assert.False(Outlook_.Add);
            Assert.Equal("I", (string)Booking("lanveria-1001")["SyncStatus"]);
            Assert.Null(Booking(Id(pulled)));

            // Clearing and re-adding the GUID is the add-in's own write, so Outlook_.Add stays
            // false and the booking stays untouched.
            pulled.ItemProperties["GUID"].Value = "";
            Outlook_.AddGuid(pulled, "lanveria-1001");
            Assert.Equal("lanveria-1001", pulled.ItemProperties["GUID"].Value);
            Assert.False(Outlook_.Add);
            Assert.Equal("I", (string)Booking("lanveria-1001")["SyncStatus"]);

            Host.Execute("change Praxis; Anna Schmidt, 0341 123456; Anna Schmidt (neu)");
            Assert.Equal("Anna Schmidt (neu)", (string)Booking("lanveria-1001")["SummaryCalDav"]);

            Request("DELETE", "api/appointmentsync", new NameValueCollection { { "appointmentid", "lanveria-1001" } });
            int start = LogText().Length;
            RunWorker(() => Find(Praxis, "Anna Schmidt (neu)") == null);
            // Only log written after start is searched; removing the item after the service's
            // delete must not call the service's DELETE.
            Assert.DoesNotContain("API calling for Action  DELETE", LogText().Substring(start));
        }

        private static AppointmentItem Series(string subject, Action<RecurrencePattern> pattern)
        {
            AppointmentItem item = (AppointmentItem)Praxis.Items.Add(OlItemType.olAppointmentItem);
            item.Start = new DateTime(2027, 3, 1, 9, 0, 0);
            item.End = new DateTime(2027, 3, 1, 10, 0, 0);
            item.Subject = subject;
            pattern(item.GetRecurrencePattern());
            item.Save();
            return item;
        }

        private static string Rule(AppointmentItem item)
        {
            // GetAppointment puts DTSTART before the rule; cutting at RRULE: compares only the
            // rule itself.
            string rule = Outlook_.GetAppointment(item, "11").recurrencerule;
            return rule.Substring(rule.IndexOf("RRULE:"));
        }

        [Fact]
        public void TheRuleIsBuiltFromTheOutlookPattern()
        {
            Configure();

            AppointmentItem workdays = Series("Werktags", p => { p.DayOfWeekMask = OlDaysOfWeek.olMonday | OlDaysOfWeek.olTuesday | OlDaysOfWeek.olWednesday | OlDaysOfWeek.olThursday | OlDaysOfWeek.olFriday; p.Occurrences = 10; });
            // A Monday-to-Friday mask is sent as FREQ=DAILY with BYDAY. Ten workdays from Monday 1
            // March are 1–5 and 8–12 March, so UNTIL falls on Friday the 12th.
            Assert.Equal("RRULE:FREQ=DAILY;COUNT=10;UNTIL=20270312T215959Z;INTERVAL=1;BYDAY=MO,TU,WE,TH,FR", Rule(workdays));
            Assert.StartsWith("DTSTART:" + new DateTime(2027, 3, 1, 9, 0, 0).ToUniversalTime().ToString("yyyyMMddTHHmmss") + "Z", Outlook_.GetAppointment(workdays, "11").recurrencerule);
            AppointmentItem lastFriday = Series("Letzter Freitag", p => { p.RecurrenceType = OlRecurrenceType.olRecursMonthNth; p.Instance = 5; p.DayOfWeekMask = OlDaysOfWeek.olFriday; p.Occurrences = 3; });
            // Instance 5 means the last Friday, sent as BYSETPOS=-1. Three of them are 26 March,
            // 30 April and 28 May 2027, which gives the UNTIL date.
            Assert.Equal("RRULE:FREQ=MONTHLY;COUNT=3;UNTIL=20270528T215959Z;INTERVAL=1;BYSETPOS=-1;BYDAY=FR", Rule(lastFriday));
            AppointmentItem yearly = Series("Jährlich", p => { p.RecurrenceType = OlRecurrenceType.olRecursYearly; p.Interval = 24; });
            // Outlook counts a yearly interval in months, so 24 becomes INTERVAL=2. Month and day
            // come from the 1 March start, and with no end set there is no COUNT or UNTIL.
            Assert.Equal("RRULE:FREQ=YEARLY;INTERVAL=2;BYMONTHDAY=1;BYMONTH=3", Rule(yearly));
        }

        [Fact]
        public void FreePrivateAndNoDetailsAppointmentsAreSentAsTheOptionsSay()
        {
            Configure();
            string day = Day(DateTime.Today.AddDays(20));
            Func<string, JObject> sent = subject => Booking(Id(Find(Praxis, subject)));

            Host.Execute("add Praxis; " + day + " 08:00; 30; Frei; free");
            Assert.Equal("2", (string)sent("Frei")["Status"]);

            AddIn.Write("chkalsosynfreeapp", "True");
            AddIn.Write("nodetailsprivateappointment", "True");
            // Options written to the registry take effect only after InitRegistry reads them
            // again.
            AddIn.InitRegistry();
            Host.Execute("add Praxis; " + day + " 10:00; 30; Frei auch; free");
            Host.Execute("add Praxis; " + day + " 11:00; 30; Arzt; private");
            Assert.Equal("0", (string)sent("Frei auch")["Status"]);
            // A private appointment keeps its time, but its subject and notes are replaced by
            // fixed texts naming the calendar.
            Assert.Equal(new[] { "Pivater Termin Kalender:Praxis", "Synceinstellungen = Keine Details bei privaten Nachrichten übermitteln!" }, new[] { (string)sent("Arzt")["SummaryCalDav"], (string)sent("Arzt")["Notes"] });

            AddIn.Write("chknodetails", "True");
            AddIn.InitRegistry();
            Host.Execute("add Praxis; " + day + " 12:00; 30; Besprechung");
            Assert.Equal(new[] { "Keine Details Kalender:Praxis", "Synceinstellungen = Keine Details übermitteln!" }, new[] { (string)sent("Besprechung")["SummaryCalDav"], (string)sent("Besprechung")["Notes"] });
        }

        [Fact]
        public void GetWatchedFolderInfosDescribesTheMappedFolderAndItsDeletedItems()
        {
            Configure();

            // Describes the folder mapped to entry id 11 and its deleted-items folders as three
            // pipe-separated pairs, each a path and an ExchangeStoreType.
            string info = Outlook_.GetWatchedFolderInfos("11");

            Assert.Equal("Folder:\\\\Outlook\\Kalender\\Praxis|ExchangeStoreType:3 olNotExchange"
                + "|DeletedItemsFolder:\\\\Outlook\\Gelöschte Elemente|ExchangeStoreType:3 olNotExchange"
                + "|DeletedItemsFolderFromOLCalendar:\\\\Outlook\\Gelöschte Elemente|ExchangeStoreType:3 olNotExchange", info);
        }
    }
}

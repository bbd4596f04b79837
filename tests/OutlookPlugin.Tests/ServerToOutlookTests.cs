/*
 * Checks the path from the booking service into Outlook: the sync worker pulling seeded single and
 * recurring bookings, changes and deletes made on the server, the stored sync token, placeholder
 * filling, and how a service RRULE becomes an Outlook RecurrencePattern through AddAppointment.
 * Tests start from Configure and let the worker run until a condition on the Praxis folder holds.
 * Between runs they change the service's data with signed Request calls.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookPlugin.Framework.BL;
using OutlookPlugin.Framework.UL.Responses;
using Xunit;
using static OutlookPlugin.Tests.TestEnvironment;

namespace OutlookPlugin.Tests
{
    public class ServerToOutlookTests
    {
        /// <summary>
        /// Builds a 2027 UTC time and converts it to local time, the form in which Outlook reports
        /// the series times compared below.
        /// </summary>
        private static DateTime Utc(int month, int day, int hour)
        {
            return new DateTime(2027, month, day, hour, 0, 0, DateTimeKind.Utc).ToLocalTime();
        }

        [Fact]
        public void TheWorkerPullsTheBookingsAndTheChangesMadeOnTheServicesSide()
        {
            Configure();

            // Waits until both seeded bookings exist and the series carries its one moved
            // occurrence.
            RunWorker(() => Find(Praxis, "Anna Schmidt, 0341 123456") != null && Find(Praxis, "Jonas Weber, 0341 654321")?.GetRecurrencePattern().Exceptions.Count == 1);

            AppointmentItem single = Find(Praxis, "Anna Schmidt, 0341 123456");
            Assert.Equal("lanveria-1001", single.ItemProperties["GUID"].Value);
            Assert.Equal(new DateTime(2027, 1, 11, 9, 0, 0), single.Start);
            Assert.Equal(new DateTime(2027, 1, 11, 9, 30, 0), single.End);
            Assert.Equal(string.Join(Environment.NewLine, "Frau Anna Schmidt", "Telefon: 0341 123456", "E-Mail: anna.schmidt@example.org", "Hauptstraße 5, 04109 Leipzig", "Erstuntersuchung"), single.Body);
            AppointmentItem series = Find(Praxis, "Jonas Weber, 0341 654321");
            RecurrencePattern pattern = series.GetRecurrencePattern();
            // The weekly series runs six Wednesdays, starting at the local time of 14:00 UTC on 13
            // January.
            Assert.Equal(new object[] { OlRecurrenceType.olRecursWeekly, OlDaysOfWeek.olWednesday, 6, Utc(1, 13, 14) }, new object[] { pattern.RecurrenceType, pattern.DayOfWeekMask, pattern.Occurrences, series.Start });
            Microsoft.Office.Interop.Outlook.Exception moved = pattern.Exceptions.Cast<Microsoft.Office.Interop.Outlook.Exception>().Single();
            // OriginalDate is the occurrence's slot in the series; the exception itself now starts
            // at 16:00 local.
            Assert.Equal(Utc(1, 20, 14), moved.OriginalDate);
            Assert.Equal(new DateTime(2027, 1, 20, 16, 0, 0), moved.AppointmentItem.Start);
            Assert.EndsWith("Physiotherapie (verschoben)", moved.AppointmentItem.Body);
            Assert.Equal(0, Labor.Items.Count);
            // The stored sync token is 5 after the first pull; the later update and delete raise
            // it to 7.
            Assert.Equal("5", AddIn.Read("synctoken"));

            Request("PUT", "api/appointmentsync", new NameValueCollection { { "appointmentid", "lanveria-1001" }, { "start", "2027-01-11 10:00" }, { "end", "2027-01-11 10:30" }, { "LastName", "Schmitt" } });
            RunWorker(() => Find(Praxis, "Anna Schmitt, 0341 123456") != null);
            Assert.Equal(new DateTime(2027, 1, 11, 10, 0, 0), Find(Praxis, "Anna Schmitt, 0341 123456").Start);
            // There are still two items: the changed booking updated the existing appointment
            // instead of adding another one.
            Assert.Equal(2, Praxis.Items.Count);

            Request("DELETE", "api/appointmentsync", new NameValueCollection { { "appointmentid", "lanveria-1001" } });
            RunWorker(() => Find(Praxis, "Anna Schmitt, 0341 123456") == null);
            Assert.Equal("7", AddIn.Read("synctoken"));
        }

        [Fact]
        public void TheWorkerGoesOnWithoutPlaceholdersAndAfterAFailedCycle()
        {
            Configure();
            // The service loads a copy without placeholders. The file is restored right after
            // Load, so the service keeps the stripped data until its next Load while later Resets
            // get the full seed.
            string seed = File.ReadAllText(SeedFile);
            JObject noPlaceholders = JObject.Parse(seed);
            noPlaceholders["placeholders"] = new JArray();
            File.WriteAllText(SeedFile, noPlaceholders.ToString());
            Service.Load();
            File.WriteAllText(SeedFile, seed);
            int start = LogText().Length;
            StartWorker();
            Wait(() => LogText().Substring(start).Contains("Placeholdrs returning null data"));

            // The service refuses the next cycle's requests, then accepts them again and has its placeholders back.
            ThisAddIn.reg_privatekey = "falsch";
            // The worker survives the failed cycle: once the key and the full seed are back, a
            // later cycle pulls the booking.
            Wait(() => LogText().Substring(start).Contains("Error in lanveRiaScheduler_DoWork"));
            ThisAddIn.reg_privatekey = (string)Seed["privatekey"];
            Service.Load();
            Wait(() => Find(Praxis, "Anna Schmidt, 0341 123456") != null);
            StopWorker();
        }

        [Theory]
        [InlineData("%NOTES%", "Bitte pünktlich")]
        [InlineData("<br><br>\n %ZIP% %CITY% ", "")]
        public void PlaceholdersAreFilledFromTheBooking(string template, string expected)
        {
            _ = AddIn; // started through the host: the add-in logs what it filled
            // With notes "Frage: Ja<br><br>Bitte pünktlich" and the selected answers "Frage: Ja",
            // %NOTES% yields "Bitte pünktlich". A template of only breaks, spaces and the unfilled
            // %ZIP% %CITY% yields an empty string.
            lanveRiaAppointments booking = new lanveRiaAppointments { SelectedAnswers = "Frage: Ja", Notes = "Frage: Ja<br><br>Bitte pünktlich" };

            Assert.Equal(expected, ThisAddIn.ReplaceAppointmentPlaceholders(template, booking));
        }

        /// <summary>Hands a series from the service to AddAppointment, as the worker does; the pattern it got, or null.</summary>
        private static RecurrencePattern Pattern(string id, string rule)
        {
            lanveRiaAppointments booking = new lanveRiaAppointments
            {
                ExternalID = id, CalendarID = 11, StartDateTime = "2027-03-01 09:00", EndDateTime = "2027-03-01 10:00", SyncStatus = "I",
                RecurrenceRule = "DTSTART:20270301T090000Z" + Environment.NewLine + "DTEND:20270301T100000Z" + Environment.NewLine + "RRULE:" + rule,
            };
            Outlook_.AddAppointment("Body", "Serie " + id, booking, false);
            // Items.Find filters on the GUID user property, which holds the booking's ExternalID.
            AppointmentItem item = (AppointmentItem)Praxis.Items.Find("[GUID]='" + id + "'");
            return item == null ? null : item.GetRecurrencePattern();
        }

        [Fact]
        public void TheServicesRecurrenceRuleBecomesTheSeriesPattern()
        {
            Configure();

            RecurrencePattern daily = Pattern("d", "FREQ=DAILY;COUNT=5;INTERVAL=2");
            Assert.Equal(new object[] { OlRecurrenceType.olRecursDaily, 2, 5 }, new object[] { daily.RecurrenceType, daily.Interval, daily.Occurrences });
            RecurrencePattern workdays = Pattern("w", "FREQ=DAILY;INTERVAL=1;BYDAY=MO,TU,WE,TH,FR;UNTIL=20270331T215959Z");
            Assert.Equal(OlRecurrenceType.olRecursWeekly, workdays.RecurrenceType);
            Assert.Equal(OlDaysOfWeek.olMonday | OlDaysOfWeek.olTuesday | OlDaysOfWeek.olWednesday | OlDaysOfWeek.olThursday | OlDaysOfWeek.olFriday, workdays.DayOfWeekMask);
            Assert.Equal(new DateTime(2027, 3, 31, 21, 59, 59, DateTimeKind.Utc).ToLocalTime().Date, workdays.PatternEndDate);
            // When both COUNT and UNTIL are given, the count decides the occurrences.
            Assert.Equal(4, Pattern("c", "FREQ=WEEKLY;COUNT=4;UNTIL=20271231T215959Z;BYDAY=MO").Occurrences);
            RecurrencePattern lastFriday = Pattern("m", "FREQ=MONTHLY;COUNT=3;BYSETPOS=-1;BYDAY=FR");
            // BYSETPOS=-1 becomes Instance 5, the last Friday of the month.
            Assert.Equal(new object[] { OlRecurrenceType.olRecursMonthNth, 5, OlDaysOfWeek.olFriday }, new object[] { lastFriday.RecurrenceType, lastFriday.Instance, lastFriday.DayOfWeekMask });
            RecurrencePattern yearly = Pattern("y", "FREQ=YEARLY;INTERVAL=2;BYMONTH=3;BYMONTHDAY=1");
            // INTERVAL=2 years becomes 24 months, BYMONTH gives MonthOfYear 3, and without COUNT
            // or UNTIL the series has no end.
            Assert.Equal(new object[] { OlRecurrenceType.olRecursYearly, 24, 3, true }, new object[] { yearly.RecurrenceType, yearly.Interval, yearly.MonthOfYear, yearly.NoEndDate });
            RecurrencePattern secondTuesday = Pattern("n", "FREQ=YEARLY;INTERVAL=1;BYMONTH=3;BYSETPOS=2;BYDAY=TU;COUNT=3");
            // Three second Tuesdays of March, counted from 2027, end on 13 March 2029.
            Assert.Equal(new object[] { OlRecurrenceType.olRecursYearNth, 12, 2, new DateTime(2029, 3, 13) }, new object[] { secondTuesday.RecurrenceType, secondTuesday.Interval, secondTuesday.Instance, secondTuesday.PatternEndDate });
            // An hourly rule has no Outlook pattern, so no item is created and the helper returns
            // null.
            Assert.Null(Pattern("h", "FREQ=HOURLY;COUNT=3"));
        }
    }
}

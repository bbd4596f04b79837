/*
 * Works the settings, proxy and changelog forms as a person would, by setting control values and
 * clicking buttons. It then checks the registry, the add-in's statics, the folder monitors and the
 * booking service. Controls are looked up by name across nested containers. The mapping grid is
 * edited through its bound DataTable, so the rows the form saves are the ones the test changed.
 * Each test starts with Reset.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookPlugin.Framework.BL;
using OutlookPlugin.Framework.UL;
using Xunit;
using static OutlookPlugin.Tests.TestEnvironment;

namespace OutlookPlugin.Tests
{
    public class SettingsFormTests
    {
        private static T Control<T>(Form form, string name) where T : Control
        {
            // Searches nested containers too; Single fails the test unless exactly one control has
            // the name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static frmSetting Open()
        {
            frmSetting form = new frmSetting();
            form.Show();
            // Processes pending messages so the form's load handlers have run before controls are
            // read.
            System.Windows.Forms.Application.DoEvents();
            return form;
        }

        /// <summary>Enters the seed's keys, loads the calendars and maps Praxis to "Praxis Dr. Muster".</summary>
        private static void EnterKeysAndMapping(frmSetting form)
        {
            Control<TextBox>(form, "txtPublicKey").Text = (string)Seed["publickey"];
            Control<TextBox>(form, "txtPrivateKey").Text = (string)Seed["privatekey"];
            Control<Button>(form, "btnLoadCalendars").PerformClick();
            DataRow praxis = Mapping(form).Single(r => (string)r["olcalname"] == "Praxis");
            praxis["destcalendarcombo"] = "Praxis Dr. Muster";
            praxis["enabled"] = true;
        }

        private static DataRow[] Mapping(frmSetting form)
        {
            // Returns the rows of the table bound to the mapping grid; changing them changes what
            // the form saves.
            return ((DataTable)Control<DataGridView>(form, "dgvMapping").DataSource).Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void TheRibbonButtonOpensTheSettingsFormModally()
        {
            Reset();
            bool modal = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The timer ticks on this thread's message loop, which keeps running while a modal
            // dialog blocks Host.Execute. Its tick reads Modal and closes the form so the call can
            // return.
            timer.Tick += (sender, e) =>
            {
                frmSetting open = System.Windows.Forms.Application.OpenForms.OfType<frmSetting>().FirstOrDefault();
                if (open == null)
                    return;
                timer.Stop();
                modal = open.Modal;
                open.Close();
            };
            timer.Start();

            Host.Execute("click btnSettingAppointment");

            Assert.True(modal);
        }

        [Fact]
        public void SavedSettingsAndMappingAreInTheRegistryAndShownAgain()
        {
            Reset();
            using (frmSetting form = Open())
            {
                EnterKeysAndMapping(form);
                Control<NumericUpDown>(form, "numInterval").Value = 7;
                Control<CheckBox>(form, "chkNoDetails").Checked = true;
                // btnPush saves; the asserts after the form is disposed show the registry, the
                // static settings and the folder monitors updated.
                Control<Button>(form, "btnPush").PerformClick();
            }

            Assert.Equal("7", AddIn.Read("intervaltimer"));
            Assert.Equal("True", AddIn.Read("chknodetails"));
            Assert.Equal(7, ThisAddIn.reg_intervaltimer);
            DataRow saved = Common.GetMappedData().Rows.Cast<DataRow>().Single(r => (string)r["folderentryid"] == Praxis.EntryID);
            Assert.Equal(new[] { "Praxis", "11", "Praxis Dr. Muster", "True" }, new[] { saved["olcalname"], saved["entryid"], saved["destcalendarcombo"], saved["enabled"] }.Select(v => v.ToString()));
            // After saving, exactly one folder is watched, and it is Praxis.
            Assert.Equal(Praxis.EntryID, ThisAddIn._outlookMonitoredFolders.Single()._folder.EntryID);
            using (frmSetting form = Open())
            {
                Assert.Equal((string)Seed["publickey"], Control<TextBox>(form, "txtPublicKey").Text);
                Assert.Equal(7, Control<NumericUpDown>(form, "numInterval").Value);
                Assert.True(Control<CheckBox>(form, "chkNoDetails").Checked);
                // An option the test never touched reads back unchecked.
                Assert.False(Control<CheckBox>(form, "chkSendEmail").Checked);
                DataGridViewRow praxis = Control<DataGridView>(form, "dgvMapping").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Praxis");
                Assert.Equal("Praxis Dr. Muster", praxis.Cells[1].Value);
                Assert.True((bool)praxis.Cells[2].Value);
            }
        }

        [Fact]
        public void UploadSendsTheCalendarsAppointmentsButNotThosePast()
        {
            Reset();
            string day = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string past = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            Host.Execute("add Praxis; " + day + " 10:00; 45; Vorsorge");
            Host.Execute("add Praxis; " + day + " 12:00; 60; Gymnastik; weekly 3");
            Host.Execute("add Praxis; " + past + " 10:00; 30; Alt");
            // Kurs starts 30 days ago and its two weekly occurrences both lie in the past, so the
            // whole series is past.
            Host.Execute("add Praxis; " + past + " 12:00; 60; Kurs; weekly 2");
            Host.Execute("add Labor; " + day + " 08:00; 15; Labortermin");

            using (frmSetting form = Open())
            {
                EnterKeysAndMapping(form);
                DataRow labor = Mapping(form).Single(r => (string)r["olcalname"] == "Labor");
                labor["destcalendarcombo"] = "Labor";
                // Labor gets a destination but stays disabled, so its appointment must not be
                // uploaded.
                labor["enabled"] = false;
                Control<Button>(form, "btnUpload").PerformClick();
                Assert.Equal("Hochladen beendet, 0 Fehler.", Control<Label>(form, "lblStatus").Text);
            }

            AppointmentItem vorsorge = Find(Praxis, "Vorsorge");
            // Uploading stamps each sent item's GUID with its GlobalAppointmentID.
            Assert.Equal(vorsorge.GlobalAppointmentID, vorsorge.ItemProperties["GUID"].Value);
            var booking = Booking(vorsorge.GlobalAppointmentID);
            Assert.Equal("Vorsorge", (string)booking["SummaryCalDav"]);
            Assert.Equal(11, (int)booking["CalendarID"]);
            Assert.Equal(day + " 10:00", (string)booking["StartDateTime"]);
            Assert.Contains("RRULE:FREQ=WEEKLY;COUNT=3", (string)Booking(Find(Praxis, "Gymnastik").GlobalAppointmentID)["RecurrenceRule"]);
            Assert.Null(Booking(Find(Praxis, "Alt").GlobalAppointmentID));
            Assert.Null(Booking(Find(Praxis, "Kurs").GlobalAppointmentID));
            Assert.Null(Booking(Find(Labor, "Labortermin").GlobalAppointmentID));
        }

        [Fact]
        public void EmptyOrRefusedKeysAreToldToTheUser()
        {
            Reset();
            using (frmSetting form = Open())
            {
                Control<Button>(form, "btnLoadCalendars").PerformClick();
                Assert.Contains("Bitte Public Key und Private Key prüfen", Control<Label>(form, "lblStatus").Text);

                Control<TextBox>(form, "txtPublicKey").Text = (string)Seed["publickey"];
                Control<TextBox>(form, "txtPrivateKey").Text = "wrong";
                Control<Button>(form, "btnLoadCalendars").PerformClick();
                Assert.Contains("Bitte Public Key und Private Key prüfen", Control<Label>(form, "lblStatus").Text);
                // Refused keys leave AddIn.Result null, as Reset set it.
                Assert.Null(AddIn.Result);
            }
        }

        [Fact]
        public void TheProxyDialogSavesItsValuesAndRequestsGoThroughTheProxy()
        {
            Reset();
            // Port 0 lets the system choose a free port; the listener plays the proxy and serves
            // one connection.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            string request = null;
            Thread proxying = new Thread(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    // Only the first line is kept: a request going through a proxy carries the
                    // absolute URL there.
                    request = reader.ReadLine();
                    // A 502 with no body and Connection: close ends the exchange at once.
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            });
            proxying.Start();
            using (frmProxySettings form = new frmProxySettings())
            {
                form.Show();
                System.Windows.Forms.Application.DoEvents();
                Control<CheckBox>(form, "chkProxyActiv").Checked = true;
                Control<TextBox>(form, "txtAddress").Text = "127.0.0.1";
                Control<TextBox>(form, "txtPort").Text = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
                Control<Button>(form, "cmdSaveandExit").PerformClick();
            }
            AddIn.InitRegistry();

            // Requests to this machine never take a proxy, so the service is named by a host name here.
            OutlookPlugin.Framework.UL.Action.GetAllCalendersIDs("http://booking-service.test/api/calendar", (string)Seed["publickey"], (string)Seed["privatekey"]);

            // Fails if no connection reaches the proxy within ten seconds.
            Assert.True(proxying.Join(10000));
            Assert.Equal("GET http://booking-service.test/api/calendar HTTP/1.1", request);
            proxy.Stop();
            // Reset clears the saved proxy, so later tests reach the service directly.
            Reset();
        }

        [Fact]
        public void TheChangelogDialogShowsTheServersVersionHistory()
        {
            Reset();
            using (frmChangelog form = new frmChangelog())
            {
                form.Show();
                System.Windows.Forms.Application.DoEvents();
                string text = Control<RichTextBox>(form, "rtbChangelog").Text;
                // The text comes from the server's version history.
                Assert.Contains("*** Version: 1.1.0.0 Date : 2026-11-30  (latest)  ***", text);
                Assert.Contains(">> Description : Erste Version.", text);
            }
        }
    }
}

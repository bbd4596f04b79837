using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BookingService;
using HostExample;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookPlugin.Framework.BL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookPlugin.Tests
{
    /// <summary>
    /// One Outlook with the add-in, started through the host example, and one booking service for all
    /// tests: the add-in's Globals can be set only once in a process.
    /// </summary>
    internal static class TestEnvironment
    {
        public const string SubKey = @"Software\lanveRia\SyncOutlookPlugin";
        public static readonly string SeedFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
        public static readonly JObject Seed;
        // Test code names the service by this, not by Rest.Urls: the runtime may set up Rest.Urls
        // as soon as a method naming it is compiled, before the address setting below is made.
        public static readonly string ServiceUrl;
        public static readonly BookingServer Service;
        public static readonly OutlookHost Host;

        static TestEnvironment()
        {
            Seed = JObject.Parse(File.ReadAllText(SeedFile));
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ServiceUrl = "http://127.0.0.1:" + port + "/";
            Environment.SetEnvironmentVariable("LANVERIA_SERVICE_URL", ServiceUrl);
            Service = new BookingServer(SeedFile);
            Service.Start(port);
            Registry.CurrentUser.DeleteSubKeyTree(SubKey, false);
            Host = new OutlookHost(new[] { "Praxis", "Labor" });
            // Outlook starts with the settings saved, the worker at 0 minutes and held by the upload
            // lock, so that only start-up itself labels the ribbon buttons.
            Action<string, string> save = (name, value) => Registry.CurrentUser.CreateSubKey(SubKey).SetValue(name.ToUpper(), value);
            SaveSettings(save);
            save("intervaltimer", "0");
            ThisAddIn.AppSyncIsLocked = true;
            Host.Start(typeof(ThisAddIn).Assembly.Location);
            StartupLabels = new[] { Globals.Ribbons.Ribbon.btnlanveriaSetting, Globals.Ribbons.Ribbon.btnSettingAppointment }.Select(b => b.Label + "|" + b.SuperTip).ToArray();
            StartupMonitors = ThisAddIn._outlookMonitoredFolders?.Select(m => m._folder.Name).ToArray();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (AddIn.Result == null && DateTime.Now < end)
                Thread.Sleep(50);
            StartupWorkerRuns = AddIn.Result != null && ThisAddIn.lanveRiaScheduler.IsBusy;
            StopWorker();
        }

        /// <summary>The ribbon buttons' label and SuperTip, the monitored calendars and whether the worker ran with the saved keys, right after start-up.</summary>
        public static readonly string[] StartupLabels;
        public static readonly string[] StartupMonitors;
        public static readonly bool StartupWorkerRuns;

        public static ThisAddIn AddIn { get { return (ThisAddIn)Host.AddIn; } }
        public static MAPIFolder Praxis { get { return Host.Calendar.Folders.First(f => f.Name == "Praxis"); } }
        public static MAPIFolder Labor { get { return Host.Calendar.Folders.First(f => f.Name == "Labor"); } }

        /// <summary>No worker, no folder monitors, empty calendars, no settings, the service's seed data.</summary>
        public static void Reset()
        {
            StopWorker();
            ThisAddIn.DisposeFolderMonitoring();
            foreach (MAPIFolder folder in new[] { Host.Calendar }.Concat(Host.Calendar.Folders))
            {
                foreach (AppointmentItem item in folder.Items)
                    item.Delete();
            }
            Service.Load();
            Registry.CurrentUser.DeleteSubKeyTree(SubKey, false);
            AddIn.InitRegistry();
            AddIn.Result = null;
            Common.Token = false;
            Outlook_.tbl = null;
            Outlook_.Add = false;
            ThisAddIn._appointmentschangelog.Clear();
            ThisAddIn.AppSyncIsLocked = false;
        }

        /// <summary>
        /// The settings a person saves in the settings form: the seed's keys, Praxis mapped to
        /// "Praxis Dr. Muster" (enabled) and Labor to "Labor" (disabled), read in as saving does.
        /// </summary>
        public static void Configure()
        {
            Reset();
            SaveSettings(AddIn.Write);
            AddIn.InitRegistry();
            Outlook_.getCalFolderName(true);
            AddIn.FolderMonitor(true);
            AddIn.Result = OutlookPlugin.Framework.UL.Action.GetAllCalendersIDs(ServiceUrl + "api/calendar", ThisAddIn.reg_publickey, ThisAddIn.reg_privatekey);
        }

        private static void SaveSettings(Action<string, string> write)
        {
            write("publickey", (string)Seed["publickey"]);
            write("privatekey", (string)Seed["privatekey"]);
            DataTable mapping = new DataTable();
            foreach (string column in new[] { "olcalname", "folderentryid", "entryid", "destcalendarcombo", "enabled", "exchangestoretype" })
                mapping.Columns.Add(column, column == "enabled" ? typeof(bool) : typeof(string));
            mapping.Rows.Add("Praxis", Praxis.EntryID, "11", "Praxis Dr. Muster", true, "3 olNotExchange");
            mapping.Rows.Add("Labor", Labor.EntryID, "12", "Labor", false, "3 olNotExchange");
            write("data", JsonConvert.SerializeObject(mapping));
        }

        /// <summary>Runs the add-in's sync worker, at an interval of 0 minutes, until done holds.</summary>
        public static void RunWorker(Func<bool> done)
        {
            StartWorker();
            Wait(done);
            StopWorker();
        }

        /// <summary>Starts the add-in's sync worker at an interval of 0 minutes.</summary>
        public static void StartWorker()
        {
            AddIn.Write("intervaltimer", "0");
            AddIn.InitRegistry();
            AddIn.SyncServerToOutlook_Thread();
        }

        public static void StopWorker()
        {
            if (ThisAddIn.lanveRiaScheduler == null)
                return;
            ThisAddIn.lanveRiaScheduler.CancelAsync();
            Wait(() => !ThisAddIn.lanveRiaScheduler.IsBusy);
        }

        public static void Wait(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public static AppointmentItem Find(MAPIFolder folder, string subject)
        {
            return folder.Items.Cast<AppointmentItem>().FirstOrDefault(i => i.Subject == subject);
        }

        /// <summary>A request to the booking service signed with the seed's keys, as the service's own web pages make it.</summary>
        public static string Request(string method, string path, NameValueCollection fields = null)
        {
            using (WebClient web = new WebClient())
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)Seed["privatekey"])))
            {
                string salt = Guid.NewGuid().ToString();
                web.Headers.Add("publickey", (string)Seed["publickey"]);
                web.Headers.Add("salt", salt);
                web.Headers.Add("signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(salt))));
                string url = ServiceUrl + path;
                return fields == null ? web.DownloadString(url) : Encoding.UTF8.GetString(web.UploadValues(url, method, fields));
            }
        }

        /// <summary>The service's booking with the ExternalID, null when it has none (or it was deleted).</summary>
        public static JObject Booking(string externalId)
        {
            return (JObject)JArray.Parse(Request("GET", "api/appointmentsync?synctoken=-998&externalid=" + Uri.EscapeDataString(externalId))).FirstOrDefault();
        }

        /// <summary>Today's log file of the add-in.</summary>
        public static string LogText()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TerminLogs\\") + "TerminLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }
    }
}

/*
 * Checks start-up, using the values TestEnvironment's static constructor captured, then quitting
 * Outlook and a logger whose stored date is from the previous day.
 */
using System;
using System.Reflection;
using Xunit;

namespace OutlookPlugin.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartupWithSavedSettingsLabelsTheButtonsWatchesTheMappedCalendarAndStartsTheWorker()
        {
            string label = "lanveRia" + Environment.NewLine + "V 1.0.0.0 (current update 1.1.0.0)|Bitte downloaden und installieren Sie die neueste Version" + Environment.NewLine + "Please download and install the latest version!";

            Assert.Equal(new[] { label, label }, TestEnvironment.StartupLabels);
            Assert.Equal(new[] { "Praxis" }, TestEnvironment.StartupMonitors);
            Assert.True(TestEnvironment.StartupWorkerRuns);
        }

        [Fact]
        public void QuitStopsTheWorkerAndTheFolderMonitors()
        {
            TestEnvironment.Configure();
            int start = TestEnvironment.LogText().Length;
            TestEnvironment.StartWorker();
            // Waiting for the wake-up line puts the worker inside its loop before quit.
            TestEnvironment.Wait(() => TestEnvironment.LogText().Substring(start).Contains("Wokeup after..."));

            TestEnvironment.Host.Execute("quit");

            string log = TestEnvironment.LogText().Substring(start);
            Assert.Contains("Outlook closing", log);
            int canceled = log.IndexOf("lanveRiaScheduler Thread canceled");
            // IndexOf returns -1 when the text is absent, so the range also requires the cancel
            // line to exist and to come before "Outlook closed now".
            Assert.InRange(canceled, 0, log.IndexOf("Outlook closed now"));
            Assert.Empty(ThisAddIn._outlookMonitoredFolders);
        }

        [Fact]
        public void ALogKeptPastMidnightWritesIntoTheNewDaysFile()
        {
            TestEnvironment.Reset();
            CreateLogFiles.CreateLogFiles log = new CreateLogFiles.CreateLogFiles();
            // The private sLogDate is set to yesterday, so the next message crosses a date change;
            // LogText reads only today's file.
            typeof(CreateLogFiles.CreateLogFiles).GetField("sLogDate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(log, DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            string line = "line " + Guid.NewGuid();

            log.LogMessage(line);

            Assert.Contains(line, TestEnvironment.LogText());
        }
    }
}

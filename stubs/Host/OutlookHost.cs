// The host example, the start: it does Outlook's part and no more. It creates the stand-in Outlook
// with its default calendar and the calendars named on the command line, creates the add-in through
// the VSTO factory stand-in and runs its life cycle, then reads one command a line on standard input
// for what a person does in Outlook:
//   click BUTTON                                    click a ribbon button (btnlanveriaSetting, ...)
//   add CALENDAR; yyyy-MM-dd HH:mm; MINUTES; SUBJECT[; daily N | weekly N][; free][; private]
//   change CALENDAR; SUBJECT; NEW SUBJECT[; on yyyy-MM-dd][; at HH:mm]   (on: one occurrence)
//   delete CALENDAR; SUBJECT[; on yyyy-MM-dd]
//   list CALENDAR
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace HostExample
{
    public class OutlookHost : IServiceProvider
    {
        public OutlookHost(IEnumerable<string> calendars)
        {
            Outlook = new Microsoft.Office.Interop.Outlook.Application();
            Calendar = Outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            foreach (string name in calendars)
                Calendar.Folders.Add(name);
        }

        public Microsoft.Office.Interop.Outlook.Application Outlook { get; }
        public MAPIFolder Calendar { get; }
        public Factory Factory { get; } = new Factory();
        public OutlookAddInBase AddIn { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            // Outlook's main thread is a Windows Forms thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            OutlookHost host = new OutlookHost(args);
            host.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookPlugin.dll"));
            Console.WriteLine("Outlook runs with the calendars: " + string.Join(", ", new[] { host.Calendar }.Concat(host.Calendar.Folders).Select(f => f.Name)));
            foreach (RibbonButton button in host.Buttons())
                Console.WriteLine("ribbon button {0}: \"{1}\" {2}", button.Name, button.Label.Replace(Environment.NewLine, " / "), button.SuperTip);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "")
                    continue;
                try
                {
                    string output = host.Execute(line);
                    if (output == null)
                        return;
                    Console.WriteLine(output);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            host.Execute("quit");
        }

        /// <summary>The host's services: Outlook's Application for the add-in.</summary>
        public object GetService(Type serviceType)
        {
            return serviceType == typeof(Microsoft.Office.Interop.Outlook.Application) ? Outlook : null;
        }

        /// <summary>Outlook loads the add-in from its assembly file and starts it.</summary>
        public void Start(string addInFile)
        {
            // The host loads the add-in by file path into its own AppDomain; Outlook's VSTO
            // runtime finds add-ins through the registry and their deployment manifest and loads
            // each into a separate AppDomain.
            AddIn = Factory.CreateAddIn(Assembly.LoadFrom(addInFile), this);
            AddIn.Start();
        }

        /// <summary>Runs one command and returns what it prints; null once Outlook has quit.</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string[] args = words.Length > 1 ? words[1].Split(';').Select(a => a.Trim()).ToArray() : new string[0];
            switch (words[0].ToLower())
            {
                case "click":
                    Buttons().First(b => b.Name == args[0]).PerformClick();
                    return "clicked " + args[0];
                case "add":
                    AppointmentItem added = (AppointmentItem)Folder(args[0]).Items.Add(OlItemType.olAppointmentItem);
                    added.Start = DateTime.ParseExact(args[1], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    added.End = added.Start.AddMinutes(int.Parse(args[2]));
                    added.Subject = args[3];
                    foreach (string[] option in args.Skip(4).Select(o => o.Split(' ')))
                    {
                        if (option[0] == "free")
                            added.BusyStatus = OlBusyStatus.olFree;
                        else if (option[0] == "private")
                            added.Sensitivity = OlSensitivity.olPrivate;
                        else
                        {
                            RecurrencePattern pattern = added.GetRecurrencePattern();
                            pattern.RecurrenceType = option[0] == "daily" ? OlRecurrenceType.olRecursDaily : OlRecurrenceType.olRecursWeekly;
                            pattern.Occurrences = int.Parse(option[1]);
                        }
                    }
                    added.Save();
                    return "added " + Describe(added);
                case "change":
                    AppointmentItem changed = Item(args[0], args[1], Option(args, "on"));
                    changed.Subject = args[2];
                    if (Option(args, "at") != null)
                    {
                        TimeSpan duration = changed.End - changed.Start;
                        changed.Start = changed.Start.Date + TimeSpan.Parse(Option(args, "at"), CultureInfo.InvariantCulture);
                        changed.End = changed.Start + duration;
                    }
                    changed.Save();
                    return "changed " + Describe(changed);
                case "delete":
                    AppointmentItem deleted = Item(args[0], args[1], Option(args, "on"));
                    deleted.Delete();
                    return "deleted " + args[1];
                case "list":
                    List<string> lines = Folder(args[0]).Items.Cast<AppointmentItem>().OrderBy(i => i.Start).Select(Describe).ToList();
                    return lines.Count == 0 ? "(no appointments)" : string.Join(Environment.NewLine, lines);
                case "quit":
                    Outlook.Quit();
                    AddIn.Stop();
                    return null;
                default:
                    return "unknown command: " + words[0];
            }
        }

        private IEnumerable<RibbonButton> Buttons()
        {
            IEnumerable<RibbonControl> controls = Factory.GetRibbonFactory().Ribbons.SelectMany(r => r.Tabs.SelectMany(t => t.Groups).Concat(new[] { r.OfficeMenu })).SelectMany(g => g.Items);
            return controls.OfType<RibbonButton>();
        }

        private MAPIFolder Folder(string name)
        {
            return new[] { Calendar }.Concat(Calendar.Folders).First(f => f.Name == name);
        }

        /// <summary>The appointment with the subject, or its occurrence on the given day.</summary>
        private AppointmentItem Item(string calendar, string subject, string day)
        {
            AppointmentItem item = Folder(calendar).Items.Cast<AppointmentItem>().First(i => i.Subject == subject);
            return day == null ? item : item.GetRecurrencePattern().GetOccurrence(DateTime.ParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        private static string Option(string[] args, string name)
        {
            return args.Skip(2).Where(a => a.StartsWith(name + " ")).Select(a => a.Substring(name.Length + 1)).FirstOrDefault();
        }

        private static string Describe(AppointmentItem item)
        {
            string text = string.Format("{0} | {1:yyyy-MM-dd HH:mm} | {2:yyyy-MM-dd HH:mm} | GUID={3}", item.Subject, item.Start, item.End, item.ItemProperties["GUID"] == null ? "" : item.ItemProperties["GUID"].Value);
            if (item.BusyStatus == OlBusyStatus.olFree)
                text += " | free";
            if (item.Sensitivity == OlSensitivity.olPrivate)
                text += " | private";
            if (item.RecurrenceState == OlRecurrenceState.olApptMaster)
            {
                RecurrencePattern pattern = item.GetRecurrencePattern();
                text += string.Format(" | {0} interval {1} days {2} count {3} until {4:yyyy-MM-dd}", pattern.RecurrenceType, pattern.Interval, pattern.DayOfWeekMask, pattern.Occurrences, pattern.PatternEndDate);
                foreach (Microsoft.Office.Interop.Outlook.Exception exception in pattern.Exceptions)
                    text += Environment.NewLine + "    " + (exception.Deleted ? string.Format("{0:yyyy-MM-dd} deleted", exception.OriginalDate) : string.Format("{0:yyyy-MM-dd HH:mm} -> {1}", exception.OriginalDate, Describe(exception.AppointmentItem)));
            }
            return text;
        }
    }
}

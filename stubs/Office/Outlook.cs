// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), which can't be had here:
// a plain in-memory Outlook with only the members that the add-in and the host example call. There
// is no COM: every object is a plain managed object. Saving and deleting raise the Items events
// (ItemAdd, ItemChange, ItemRemove) as a real Outlook does, and the occurrences of a series are
// expanded from its recurrence pattern.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olAppointmentItem }
    public enum OlDefaultFolders { olFolderCalendar, olFolderDeletedItems }
    public enum OlExchangeStoreType { olNotExchange = 3 }
    public enum OlBusyStatus { olFree = 0, olBusy = 2 }
    public enum OlSensitivity { olNormal = 0, olPrivate = 2 }
    public enum OlRecurrenceState { olApptNotRecurring, olApptMaster, olApptOccurrence, olApptException }
    public enum OlRecurrenceType { olRecursDaily, olRecursWeekly, olRecursMonthly, olRecursMonthNth, olRecursYearly, olRecursYearNth }
    [Flags]
    public enum OlDaysOfWeek { olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64 }
    public enum OlUserPropertyType { olText }
    public enum OlMeetingStatus { olNonMeeting }
    public enum OlResponseStatus { }

    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public class Application : ApplicationEvents_11_Event
    {
        private ApplicationEvents_11_QuitEventHandler quit;

        public Application()
        {
            Session = new NameSpace();
        }

        public NameSpace Session { get; }

        /// <summary>
        /// A fixed version string in this stub; Outlook's Version gives the version of the Outlook
        /// that is installed.
        /// </summary>
        public string Version { get { return "16.0.0.0"; } }

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        /// <summary>A new item of the default calendar, stored there when it is saved.</summary>
        public object CreateItem(OlItemType ItemType)
        {
            // The ItemType argument is ignored here, so the item is always an appointment of the
            // default calendar, while Outlook's CreateItem makes an item of the requested type.
            return new AppointmentItem(Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar));
        }

        /// <summary>Outlook closes: the Quit event is raised.</summary>
        public void Quit()
        {
            // In this stub, Quit only raises the Quit event: nothing closes and all items stay in
            // memory, whereas Outlook's Quit closes the application.
            quit?.Invoke();
        }
    }

    public class NameSpace
    {
        private readonly Store store;

        internal NameSpace()
        {
            store = new Store(this);
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return store.GetDefaultFolder(FolderType);
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            // EntryIDStore is ignored in this stub, and the folders of its single store are
            // searched; Outlook uses that argument to pick the store.
            MAPIFolder folder = store.AllFolders().FirstOrDefault(f => f.EntryID == EntryIDFolder);
            if (folder == null)
                throw new COMException("The folder with the EntryID '" + EntryIDFolder + "' does not exist.");
            return folder;
        }
    }

    public class Store
    {
        private readonly MAPIFolder calendar;
        private readonly MAPIFolder deletedItems;

        internal Store(NameSpace session)
        {
            // Both default folders get fixed German names in this stub, whatever the profile's
            // language; in Outlook these names come from the store.
            calendar = new Folder(session, this, null, "Kalender");
            deletedItems = new Folder(session, this, null, "Gelöschte Elemente");
        }

        /// <summary>
        /// Always olNotExchange in this stub; Outlook reports the store's real type, such as an
        /// Exchange mailbox.
        /// </summary>
        public OlExchangeStoreType ExchangeStoreType { get { return OlExchangeStoreType.olNotExchange; } }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // Any folder type other than the calendar yields Deleted Items in this stub, unlike
            // Outlook, which returns the default folder of the requested type.
            return FolderType == OlDefaultFolders.olFolderCalendar ? calendar : deletedItems;
        }

        internal IEnumerable<MAPIFolder> AllFolders()
        {
            return calendar.Tree().Concat(deletedItems.Tree());
        }
    }

    public class MAPIFolder
    {
        internal readonly List<AppointmentItem> items = new List<AppointmentItem>();
        internal ItemsEvents_ItemAddEventHandler itemAdd;
        internal ItemsEvents_ItemChangeEventHandler itemChange;
        internal ItemsEvents_ItemRemoveEventHandler itemRemove;

        internal MAPIFolder(NameSpace session, Store store, MAPIFolder parent, string name)
        {
            Session = session;
            Store = store;
            Name = name;
            FullFolderPath = (parent == null ? "\\\\Outlook" : parent.FullFolderPath) + "\\" + name;
            // The EntryID is the hex of the folder path's UTF-8 bytes, so the same path always
            // gives the same ID; Outlook's folder EntryIDs are opaque values assigned by the
            // store.
            EntryID = BitConverter.ToString(Encoding.UTF8.GetBytes(FullFolderPath)).Replace("-", "");
            Folders = new Folders(this);
        }

        public string EntryID { get; }
        public string Name { get; }
        public string FullFolderPath { get; }
        public Store Store { get; }
        public NameSpace Session { get; }
        public Folders Folders { get; }

        /// <summary>A new view of the folder's items, as Outlook hands out on every call.</summary>
        public Items Items { get { return new Items(this, null); } }

        internal IEnumerable<MAPIFolder> Tree()
        {
            return new[] { this }.Concat(Folders.SelectMany(f => f.Tree()));
        }

        internal void Save(AppointmentItem item)
        {
            bool added;
            lock (items)
            {
                added = !items.Contains(item);
                if (added)
                    items.Add(item);
            }
            if (added)
                itemAdd?.Invoke(item);
            else
                itemChange?.Invoke(item);
        }

        internal void Changed(AppointmentItem item)
        {
            itemChange?.Invoke(item);
        }

        internal void Remove(AppointmentItem item)
        {
            bool removed;
            lock (items)
                removed = items.Remove(item);
            if (removed)
                itemRemove?.Invoke();
        }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(NameSpace session, Store store, MAPIFolder parent, string name) : base(session, store, parent, name)
        {
        }
    }

    public class Folders : IEnumerable<MAPIFolder>
    {
        private readonly MAPIFolder owner;
        private readonly List<MAPIFolder> list = new List<MAPIFolder>();

        internal Folders(MAPIFolder owner)
        {
            this.owner = owner;
        }

        public MAPIFolder Add(string Name)
        {
            // Names are not checked here, so two subfolders may share one; Outlook's Folders.Add
            // raises an error when the folder already has a subfolder of that name.
            MAPIFolder folder = new Folder(owner.Session, owner.Store, owner, Name);
            list.Add(folder);
            return folder;
        }

        public IEnumerator<MAPIFolder> GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Items : IEnumerable
    {
        private readonly MAPIFolder folder;
        private readonly List<AppointmentItem> view;
        private string sortProperty;
        private int position;

        internal Items(MAPIFolder folder, List<AppointmentItem> view)
        {
            this.folder = folder;
            this.view = view;
        }

        public bool IncludeRecurrences { get; set; }

        public int Count { get { return List().Count; } }

        public event ItemsEvents_ItemAddEventHandler ItemAdd
        {
            // The handler is kept on the folder, not on this Items object, so it keeps firing
            // after the Items object is gone; in Outlook, handlers on an Items object stop once
            // that object is garbage-collected, so callers there must hold a reference to it.
            add { folder.itemAdd += value; }
            remove { folder.itemAdd -= value; }
        }

        public event ItemsEvents_ItemChangeEventHandler ItemChange
        {
            add { folder.itemChange += value; }
            remove { folder.itemChange -= value; }
        }

        public event ItemsEvents_ItemRemoveEventHandler ItemRemove
        {
            add { folder.itemRemove += value; }
            remove { folder.itemRemove -= value; }
        }

        /// <summary>A new item of this folder, stored there when it is saved.</summary>
        public object Add(object Type = null)
        {
            // The Type argument is ignored: this stub only makes appointments, whatever type
            // Outlook would have created.
            return new AppointmentItem(folder);
        }

        public void Sort(string Property)
        {
            // Only ascending order exists in this stub; Outlook's Sort also takes a Descending
            // flag.
            sortProperty = Property;
        }

        public object Find(string Filter)
        {
            Filter filter = new Filter(Filter);
            return List().FirstOrDefault(filter.Matches);
        }

        /// <summary>
        /// The items that meet the filter. With IncludeRecurrences each series stands in it as its
        /// occurrences (up to the latest date the filter names) instead of as its master.
        /// </summary>
        public Items Restrict(string Filter)
        {
            Filter filter = new Filter(Filter);
            IEnumerable<AppointmentItem> source = List();
            // Series are expanded here whether or not the items were sorted by Start; in Outlook,
            // IncludeRecurrences only gives the occurrences after Sort("[Start]").
            if (view == null && IncludeRecurrences)
                source = source.SelectMany(i => i.RecurrenceState == OlRecurrenceState.olApptMaster ? i.GetRecurrencePattern().Items(filter.Bound) : new[] { i });
            Items restricted = new Items(folder, Sorted(source.Where(filter.Matches)).ToList());
            restricted.sortProperty = sortProperty;
            return restricted;
        }

        public object GetFirst()
        {
            position = 0;
            return GetNext();
        }

        public object GetNext()
        {
            List<AppointmentItem> list = List();
            return position < list.Count ? list[position++] : null;
        }

        public IEnumerator GetEnumerator()
        {
            return List().GetEnumerator();
        }

        private List<AppointmentItem> List()
        {
            if (view != null)
                return Sorted(view).ToList();
            lock (folder.items)
                return Sorted(folder.items).ToList();
        }

        private IEnumerable<AppointmentItem> Sorted(IEnumerable<AppointmentItem> source)
        {
            return sortProperty == null ? source : source.OrderBy(i => Filter.Value(i, sortProperty.Trim('[', ']')));
        }
    }

    /// <summary>A filter of Find and Restrict: "[Name] op value" conditions joined by AND.</summary>
    internal class Filter
    {
        private static readonly Regex Condition = new Regex(@"^\s*\[(\w+)\]\s*(>=|<=|<>|=|>|<)\s*[""'](.*)[""']\s*$");
        private readonly List<Match> conditions = new List<Match>();

        public Filter(string text)
        {
            foreach (string part in Regex.Split(text, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                Match match = Condition.Match(part);
                if (!match.Success)
                    throw new COMException("Cannot parse condition. Error at \"" + part + "\".");
                conditions.Add(match);
            }
        }

        /// <summary>The latest date the filter compares with.</summary>
        public DateTime Bound
        {
            get
            {
                return conditions.Select(c => Value(c) as DateTime?).Max() ?? DateTime.MaxValue;
            }
        }

        public bool Matches(AppointmentItem item)
        {
            return conditions.All(c =>
            {
                int order = Comparer.Default.Compare(Value(item, c.Groups[1].Value), Value(c));
                switch (c.Groups[2].Value)
                {
                    case ">=": return order >= 0;
                    case "<=": return order <= 0;
                    case ">": return order > 0;
                    case "<": return order < 0;
                    case "<>": return order != 0;
                    default: return order == 0;
                }
            });
        }

        internal static object Value(AppointmentItem item, string name)
        {
            switch (name.ToLower())
            {
                case "start": return item.Start;
                case "end": return item.End;
                case "subject": return item.Subject;
                default: return item.ItemProperties[name] == null ? null : Convert.ToString(item.ItemProperties[name].Value);
            }
        }

        private static object Value(Match condition)
        {
            string name = condition.Groups[1].Value.ToLower();
            string text = condition.Groups[3].Value;
            return name == "start" || name == "end" ? (object)DateTime.Parse(text, CultureInfo.CurrentCulture) : text;
        }
    }

    public class AppointmentItem
    {
        private readonly MAPIFolder folder;
        private readonly AppointmentItem master;
        private readonly DateTime originalStart;
        private RecurrencePattern pattern;
        private DateTime start;
        private DateTime end;

        internal AppointmentItem(MAPIFolder folder)
        {
            this.folder = folder;
            Parent = folder;
            // The EntryID exists from construction in this stub; in Outlook a new item's EntryID
            // stays empty until its first Save.
            EntryID = Guid.NewGuid().ToString("N").ToUpper();
            GlobalAppointmentID = Guid.NewGuid().ToString("N").ToUpper();
            ItemProperties = new ItemProperties();
            BusyStatus = OlBusyStatus.olBusy;
        }

        /// <summary>An occurrence of the series of master, starting at originalStart.</summary>
        internal AppointmentItem(AppointmentItem master, DateTime originalStart) : this((MAPIFolder)null)
        {
            this.master = master;
            this.originalStart = originalStart;
            Parent = master;
            GlobalAppointmentID = master.GlobalAppointmentID;
            ItemProperties = master.ItemProperties.Copy();
            Subject = master.Subject;
            Body = master.Body;
            Location = master.Location;
            Sensitivity = master.Sensitivity;
            BusyStatus = master.BusyStatus;
            start = originalStart;
            end = originalStart.AddMinutes(master.pattern.Duration);
            RecurrenceState = OlRecurrenceState.olApptOccurrence;
        }

        /// <summary>The folder; for an occurrence or exception, the series master.</summary>
        public dynamic Parent { get; }
        public string EntryID { get; }
        public string GlobalAppointmentID { get; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public string BillingInformation { get; set; }
        public string Categories { get; }
        public string Organizer { get; }
        public string RequiredAttendees { get; }
        public OlSensitivity Sensitivity { get; set; }
        public OlBusyStatus BusyStatus { get; set; }
        /// <summary>
        /// Always olNonMeeting and read-only in this stub; in Outlook MeetingStatus can be set and
        /// marks a meeting apart from a plain appointment.
        /// </summary>
        public OlMeetingStatus MeetingStatus { get; }
        public DateTime LastModificationTime { get; private set; }
        public ItemProperties ItemProperties { get; }
        /// <summary>
        /// The same collection as ItemProperties in this stub; in Outlook, UserProperties holds
        /// only the custom properties, while ItemProperties also lists built-in ones such as
        /// Subject.
        /// </summary>
        public ItemProperties UserProperties { get { return ItemProperties; } }
        public List<Action> Actions { get; } = new List<Action>();
        public List<Recipient> Recipients { get; } = new List<Recipient>();
        public OlRecurrenceState RecurrenceState { get; private set; }
        public bool IsRecurring { get { return RecurrenceState != OlRecurrenceState.olApptNotRecurring; } }

        /// <summary>For a series master, the start of its first occurrence.</summary>
        public DateTime Start
        {
            get { return pattern == null ? start : pattern.FirstStart(); }
            set { start = value; }
        }

        public DateTime End
        {
            get { return pattern == null ? end : Start.AddMinutes(pattern.Duration); }
            set { end = value; }
        }

        public DateTime StartUTC { get { return Start.ToUniversalTime(); } }
        public DateTime EndUTC { get { return End.ToUniversalTime(); } }

        /// <summary>The series pattern; an item that has none becomes a weekly series.</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (master != null)
                return master.GetRecurrencePattern();
            if (pattern == null)
            {
                pattern = new RecurrencePattern(this, start, end);
                RecurrenceState = OlRecurrenceState.olApptMaster;
            }
            return pattern;
        }

        public void ClearRecurrencePattern()
        {
            if (pattern == null)
                return;
            start = Start;
            end = End;
            pattern = null;
            RecurrenceState = OlRecurrenceState.olApptNotRecurring;
        }

        /// <summary>
        /// Stores the item: a new one raises ItemAdd, a stored one ItemChange. A saved occurrence
        /// becomes an exception of its series, which raises ItemChange for the master.
        /// </summary>
        public void Save()
        {
            LastModificationTime = DateTime.Now;
            if (master == null)
            {
                folder.Save(this);
                return;
            }
            master.pattern.SaveException(originalStart, this);
            RecurrenceState = OlRecurrenceState.olApptException;
            master.LastModificationTime = LastModificationTime;
            master.folder.Changed(master);
        }

        /// <summary>Removes the item (ItemRemove); a deleted occurrence changes its master.</summary>
        public void Delete()
        {
            if (master == null)
            {
                // Deleting only takes the item out of its folder here; Outlook moves a deleted
                // item into Deleted Items, which always stays empty in this stub.
                folder.Remove(this);
                return;
            }
            master.pattern.DeleteOccurrence(originalStart);
            master.LastModificationTime = DateTime.Now;
            master.folder.Changed(master);
        }
    }

    public class RecurrencePattern
    {
        private enum End { None, Count, Date }

        private readonly AppointmentItem master;
        private readonly List<Exception> exceptions = new List<Exception>();
        private OlRecurrenceType recurrenceType;
        private End end = End.None;
        private int occurrences;
        private DateTime patternEndDate;

        internal RecurrencePattern(AppointmentItem master, DateTime start, DateTime end)
        {
            this.master = master;
            PatternStartDate = start.Date;
            StartTime = start;
            Duration = (int)(end - start).TotalMinutes;
            RecurrenceType = OlRecurrenceType.olRecursWeekly;
        }

        /// <summary>Setting the type starts the pattern anew from its start date, as Outlook does.</summary>
        public OlRecurrenceType RecurrenceType
        {
            get { return recurrenceType; }
            set
            {
                recurrenceType = value;
                Interval = value >= OlRecurrenceType.olRecursYearly ? 12 : 1;
                DayOfWeekMask = Day(PatternStartDate);
                DayOfMonth = PatternStartDate.Day;
                MonthOfYear = PatternStartDate.Month;
                Instance = (PatternStartDate.Day + 6) / 7;
            }
        }

        /// <summary>Days, weeks or months; a yearly pattern counts in months.</summary>
        public int Interval { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        /// <summary>The week of the month, 1 to 4, or 5 for the last.</summary>
        public int Instance { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>Minutes.</summary>
        public int Duration { get; set; }

        /// <summary>
        /// Write-only in this stub: EndTime sets Duration but cannot be read back, whereas in
        /// Outlook EndTime is read/write.
        /// </summary>
        public DateTime EndTime
        {
            set { Duration = ((int)(value.TimeOfDay - StartTime.TimeOfDay).TotalMinutes + 1440) % 1440; }
        }

        public bool NoEndDate
        {
            get { return end == End.None; }
            set { end = value ? End.None : end == End.None ? End.Date : end; }
        }

        public int Occurrences
        {
            get { return end == End.Count ? occurrences : end == End.Date ? Dates().Count() : 0; }
            set { occurrences = value; end = End.Count; }
        }

        public DateTime PatternEndDate
        {
            get { return end == End.Count ? Dates().Select(d => d.Date).LastOrDefault() : patternEndDate.Date; }
            set { patternEndDate = value; end = End.Date; }
        }

        public Exceptions Exceptions { get { return new Exceptions(exceptions.ToList()); } }

        /// <summary>The occurrence (or exception) whose original start lies on the given day.</summary>
        public AppointmentItem GetOccurrence(DateTime StartDate)
        {
            DateTime start = Dates().TakeWhile(s => s.Date <= StartDate.Date).LastOrDefault();
            AppointmentItem occurrence = start.Date == StartDate.Date ? Occurrence(start) : null;
            if (occurrence == null)
                throw new COMException("The series has no occurrence on " + StartDate.ToShortDateString() + ".");
            return occurrence;
        }

        internal DateTime FirstStart()
        {
            return Dates().DefaultIfEmpty(PatternStartDate.Date + StartTime.TimeOfDay).First();
        }

        /// <summary>The occurrences up to bound, each changed one as its exception.</summary>
        internal IEnumerable<AppointmentItem> Items(DateTime bound)
        {
            return Dates().TakeWhile(s => s <= bound).Select(Occurrence).Where(i => i != null);
        }

        /// <summary>The occurrence that starts originally at start; null when it was deleted.</summary>
        private AppointmentItem Occurrence(DateTime start)
        {
            Exception exception = exceptions.FirstOrDefault(e => e.OriginalDate == (e.Deleted ? start.Date : start));
            return exception == null ? new AppointmentItem(master, start) : exception.AppointmentItem;
        }

        internal void SaveException(DateTime originalStart, AppointmentItem occurrence)
        {
            exceptions.RemoveAll(e => e.OriginalDate == originalStart);
            exceptions.Add(new Exception(originalStart, false, occurrence));
        }

        /// <summary>A deleted occurrence keeps only the day of its original start.</summary>
        internal void DeleteOccurrence(DateTime originalStart)
        {
            exceptions.RemoveAll(e => e.OriginalDate == originalStart);
            exceptions.Add(new Exception(originalStart.Date, true, null));
        }

        /// <summary>The starts of the occurrences, up to the end of the pattern.</summary>
        private IEnumerable<DateTime> Dates()
        {
            int count = 0;
            DateTime first = PatternStartDate.Date;
            int step = Math.Max(Interval, 1);
            for (int period = 0; period < 10000; period++)
            {
                foreach (DateTime day in Days(first, period * step).Where(d => d >= first))
                {
                    if ((end == End.Count && count >= occurrences) || (end == End.Date && day > patternEndDate.Date))
                        yield break;
                    count++;
                    yield return day + StartTime.TimeOfDay;
                }
            }
        }

        /// <summary>The days of the period that lies offset days, weeks or months after the first.</summary>
        private IEnumerable<DateTime> Days(DateTime first, int offset)
        {
            switch (RecurrenceType)
            {
                case OlRecurrenceType.olRecursDaily:
                    return new[] { first.AddDays(offset) };
                case OlRecurrenceType.olRecursWeekly:
                    DateTime sunday = first.AddDays(7 * offset - (int)first.DayOfWeek);
                    return Enumerable.Range(0, 7).Select(d => sunday.AddDays(d)).Where(d => DayOfWeekMask.HasFlag(Day(d)));
                case OlRecurrenceType.olRecursMonthly:
                case OlRecurrenceType.olRecursMonthNth:
                    return InMonth(new DateTime(first.Year, first.Month, 1).AddMonths(offset));
                default:
                    return InMonth(new DateTime(first.Year, MonthOfYear, 1).AddMonths(offset));
            }
        }

        private IEnumerable<DateTime> InMonth(DateTime month)
        {
            int length = DateTime.DaysInMonth(month.Year, month.Month);
            if (RecurrenceType == OlRecurrenceType.olRecursMonthly || RecurrenceType == OlRecurrenceType.olRecursYearly)
                return new[] { month.AddDays(Math.Min(DayOfMonth, length) - 1) };
            List<DateTime> days = Enumerable.Range(0, length).Select(d => month.AddDays(d)).Where(d => DayOfWeekMask.HasFlag(Day(d))).ToList();
            return days.Count == 0 ? days : new[] { Instance >= 5 || Instance > days.Count ? days.Last() : days[Math.Max(Instance, 1) - 1] }.ToList();
        }

        private static OlDaysOfWeek Day(DateTime date)
        {
            return (OlDaysOfWeek)(1 << (int)date.DayOfWeek);
        }
    }

    /// <summary>A changed or deleted occurrence of a series.</summary>
    public class Exception
    {
        internal Exception(DateTime originalDate, bool deleted, AppointmentItem appointmentItem)
        {
            OriginalDate = originalDate;
            Deleted = deleted;
            AppointmentItem = appointmentItem;
        }

        public DateTime OriginalDate { get; }
        public bool Deleted { get; }
        public AppointmentItem AppointmentItem { get; }
    }

    public class Exceptions : IEnumerable
    {
        private readonly List<Exception> list;

        internal Exceptions(List<Exception> list)
        {
            this.list = list;
        }

        public int Count { get { return list.Count; } }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class ItemProperty
    {
        internal ItemProperty(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    /// <summary>The item's user properties; null for a name the item doesn't have.</summary>
    public class ItemProperties : IEnumerable
    {
        private readonly List<ItemProperty> list = new List<ItemProperty>();

        public ItemProperty this[string Name]
        {
            get
            {
                lock (list)
                    return list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>Adds the property, or hands on the one the item already has.</summary>
        public ItemProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            lock (list)
            {
                ItemProperty property = this[Name];
                if (property == null)
                    list.Add(property = new ItemProperty(Name));
                return property;
            }
        }

        internal ItemProperties Copy()
        {
            ItemProperties copy = new ItemProperties();
            lock (list)
                copy.list.AddRange(list.Select(p => new ItemProperty(p.Name) { Value = p.Value }));
            return copy;
        }

        public IEnumerator GetEnumerator()
        {
            lock (list)
                return list.ToList().GetEnumerator();
        }
    }

    public class Action
    {
        public string Name { get; }
    }

    public class Recipient
    {
        public string Name { get; }
        public OlResponseStatus MeetingResponseStatus { get; }
    }

    /// <summary>An Outlook window of an item; ribbons are looked up by it.</summary>
    public class Inspector
    {
    }

    /// <summary>An Outlook main window; ribbons are looked up by it.</summary>
    public class Explorer
    {
    }
}

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Only the large size exists in this stub; Office's enum also has RibbonControlSizeRegular.
    /// </summary>
    public enum RibbonControlSize { RibbonControlSizeLarge }
}

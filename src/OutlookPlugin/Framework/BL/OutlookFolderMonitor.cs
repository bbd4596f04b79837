using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookPlugin.Framework.BL
{
    /// <summary>
    /// Watches the items of type T in one Outlook folder and hands their events to Outlook_.Sync:
    /// an added item is POSTed and then gets its GUID, a changed one is PUT, a deleted one DELETEd.
    /// An event that the add-in's own write caused (Outlook_.Add) is not sent back, nor is one while
    /// the mapped calendars are uploaded, and the same change is not sent twice.
    /// </summary>
    public class OutlookFolderMonitor<T> : IDisposable where T : class
    {
        public Folder _folder;
        // Kept for the life of the monitor, so that its events stay joined.
        private readonly Items _items;
        private readonly bool _unloadComObject;
        // The folder's items by EntryID: ItemRemove doesn't say which item left.
        private Dictionary<string, T> _known;

        public OutlookFolderMonitor(Folder folder, bool unloadComObject)
        {
            _folder = folder;
            _unloadComObject = unloadComObject;
            _items = folder.Items;
            _known = Snapshot();
            _items.ItemAdd += new ItemsEvents_ItemAddEventHandler(Items_ItemAdd);
            _items.ItemChange += new ItemsEvents_ItemChangeEventHandler(Items_ItemChange);
            _items.ItemRemove += new ItemsEvents_ItemRemoveEventHandler(Items_ItemRemove);
            Globals.ThisAddIn.Log.LogMessage("FolderMonitor started for " + folder.FullFolderPath);
        }

        private void Items_ItemAdd(object Item)
        {
            if (!(Item is T))
                return;
            lock (this)
                _known[((dynamic)Item).EntryID] = (T)Item;
            if (IsOwnWrite("ItemAdd") || WasSent(Item))
                return;
            Outlook_.Sync(Item, "POST", false, "", "", _unloadComObject);
            AppointmentItem appointment = Item as AppointmentItem;
            if (appointment != null && appointment.ItemProperties["GUID"] == null)
                Outlook_.AddGuid(appointment, appointment.GlobalAppointmentID);
        }

        private void Items_ItemChange(object Item)
        {
            if (!(Item is T) || IsOwnWrite("ItemChange") || WasSent(Item))
                return;
            Outlook_.Sync(Item, "PUT", false, "", "", _unloadComObject);
        }

        private void Items_ItemRemove()
        {
            List<T> removed;
            lock (this)
            {
                Dictionary<string, T> current = Snapshot();
                removed = _known.Where(x => !current.ContainsKey(x.Key)).Select(x => x.Value).ToList();
                _known = current;
            }
            if (IsOwnWrite("ItemRemove"))
                return;
            foreach (T item in removed)
                Outlook_.Sync(item, "DELETE", false, "", "", _unloadComObject);
        }

        private Dictionary<string, T> Snapshot()
        {
            Dictionary<string, T> items = new Dictionary<string, T>();
            foreach (object item in _folder.Items)
            {
                if (item is T)
                    items[((dynamic)item).EntryID] = (T)item;
            }
            return items;
        }

        /// <summary>True, and the flag reset, when the add-in's own write raised the event.</summary>
        private static bool IsOwnWrite(string eventName)
        {
            if (ThisAddIn.AppSyncIsLocked)
            {
                Globals.ThisAddIn.Log.LogMessage("FolderMonitor " + eventName + " skipped: upload of the mapped calendars is running");
                return true;
            }
            if (!Outlook_.Add)
                return false;
            Outlook_.Add = false;
            Globals.ThisAddIn.Log.LogMessage("FolderMonitor " + eventName + " skipped: written by the sync from the server");
            return true;
        }

        /// <summary>Records the change in the changelog; true when the same change was sent before.</summary>
        private static bool WasSent(object Item)
        {
            dynamic appointment = Item;
            string id = appointment.GlobalAppointmentID;
            DateTime modified = appointment.LastModificationTime;
            lock (ThisAddIn._appointmentschangelog)
            {
                if (ThisAddIn._appointmentschangelog.Any(x => x.GlobalAppointmentID == id && x.LastModificationTime == modified))
                {
                    Globals.ThisAddIn.Log.LogMessage("FolderMonitor skipped: the change of " + id + " was sent before");
                    return true;
                }
                ThisAddIn._appointmentschangelog.Add(new AppointmentChangelog { GlobalAppointmentID = id, LastModificationTime = modified, Created = DateTime.Now });
            }
            return false;
        }

        public void Dispose()
        {
            _items.ItemAdd -= new ItemsEvents_ItemAddEventHandler(Items_ItemAdd);
            _items.ItemChange -= new ItemsEvents_ItemChangeEventHandler(Items_ItemChange);
            _items.ItemRemove -= new ItemsEvents_ItemRemoveEventHandler(Items_ItemRemove);
            Globals.ThisAddIn.Log.LogMessage("FolderMonitor stopped for " + _folder.FullFolderPath);
        }
    }
}

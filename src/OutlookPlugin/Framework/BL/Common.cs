using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using OutlookPlugin.Framework.UL.Responses;

namespace OutlookPlugin.Framework.BL
{
    public class Common
    {
        /// <summary>
        /// Set when the service accepted the key pair (Action.GetAllCalendersIDs); the
        /// server-to-Outlook sync runs only then.
        /// </summary>
        public static bool Token = false;

        /// <summary>
        /// The calendar mapping, kept as JSON in the registry value "data"; null when there is none.
        /// </summary>
        public static DataTable GetMappedData()
        {
            if (string.IsNullOrWhiteSpace(ThisAddIn.reg_data))
                return null;
            return JsonConvert.DeserializeObject<DataTable>(ThisAddIn.reg_data);
        }

        /// <summary>
        /// The id of the lanveRia calendar with this name; 0 when the calendars are unknown or none has it.
        /// </summary>
        public static int GetcalenderIdByName(lanveRiaCalender calendars, string name)
        {
            lanveRia calendar = calendars == null || calendars.lanveRia == null ? null : calendars.lanveRia.FirstOrDefault(c => c.FolderName == name);
            return calendar == null ? 0 : Convert.ToInt32(calendar.FolderId);
        }
    }
}

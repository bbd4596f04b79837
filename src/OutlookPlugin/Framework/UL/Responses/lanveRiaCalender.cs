using System.Collections.Generic;

namespace OutlookPlugin.Framework.UL.Responses
{
    /// <summary>
    /// The calendars of the account: the service's array, wrapped as {"lanveRia": [...]}.
    /// </summary>
    public class lanveRiaCalender
    {
        public List<lanveRia> lanveRia { get; set; }
    }

    /// <summary>One lanveRia calendar.</summary>
    public class lanveRia
    {
        public string FolderId { get; set; }
        public string FolderName { get; set; }
    }
}

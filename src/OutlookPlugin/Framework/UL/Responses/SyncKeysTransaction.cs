using System;
using System.Collections.Generic;

namespace OutlookPlugin.Framework.UL.Responses
{
    /// <summary>The service's array of sync transactions, wrapped as {"SyncKeysTransaction": [...]}.</summary>
    public class SyncKeysTransactionsCollection
    {
        public List<SyncKeysTransaction> SyncKeysTransaction { get; set; }
    }

    /// <summary>Where an occurrence of a series was moved to, kept by the service under its ExternalID.</summary>
    public class SyncKeysTransaction
    {
        public int ID { get; set; }
        public int AppID { get; set; }
        public string ExternalID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int CustomerID { get; set; }
        public int AppCalendarID { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime StartDateTimeUTC { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime EndDateTimeUTC { get; set; }
        public int SyncKey { get; set; }
        public bool SyncDirectionIsFromET { get; set; }
        public string RecurrenceRule { get; set; }
        public long RecurrenceParentID { get; set; }
        public string RecurrenceID { get; set; }
    }
}

using System.Collections.Generic;

namespace OutlookPlugin.Framework.UL.Responses
{
    /// <summary>
    /// Appointments from the sync feed or a look-up: the service's array, wrapped as {"lanveRia": [...]}.
    /// </summary>
    public class AppointmentCollections
    {
        public List<lanveRiaAppointments> lanveRia { get; set; }

        /// <summary>Set when the service answered with another sync token than the stored one.</summary>
        public bool NewSyncToken { get; set; }
    }

    /// <summary>
    /// One appointment of the service. SyncStatus is I (inserted), U (updated) or D (deleted); an
    /// exception of a series carries its series' ID in RecurrenceParentID and its original start
    /// (yyyyMMddTHHmmssZ) in RecurrenceID.
    /// </summary>
    public class lanveRiaAppointments
    {
        public string ID { get; set; }
        public string ExternalID { get; set; }
        public int CalendarID { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string RecurrenceRule { get; set; }
        public long RecurrenceParentID { get; set; }
        public string RecurrenceID { get; set; }
        public string SyncStatus { get; set; }
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Street { get; set; }
        public string ZIP { get; set; }
        public string Town { get; set; }
        public string Birthday { get; set; }
        public int AppCapacity { get; set; }
        public string Notes { get; set; }
        public string SelectedAnswers { get; set; }
        public string Additional1 { get; set; }
        public string Additional2 { get; set; }
        public string Additional3 { get; set; }
        public string Additional4 { get; set; }
        public string Additional5 { get; set; }
        public string Additional6 { get; set; }
        public string CustomerNumber { get; set; }
        public string Location { get; set; }
        public string SummaryCalDav { get; set; }
        public string BookingTypeOriginal { get; set; }
    }
}

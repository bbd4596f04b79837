using System;

namespace OutlookPlugin.Framework.BL
{
    /// <summary>
    /// A change that a folder monitor sent to the service: the appointment and the state it was
    /// sent in. The same change isn't sent again while its entry lives (see DeleteChangeLogEntries).
    /// </summary>
    public class AppointmentChangelog
    {
        public string GlobalAppointmentID { get; set; }
        public DateTime LastModificationTime { get; set; }
        public DateTime Created { get; set; }
    }
}

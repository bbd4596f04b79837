/*
 * Holds the add-in's shared state and its startup sequence. Startup calls InitRegistry, reads
 * company and product from the assembly attributes and the Outlook version, and logs them. It then
 * calls CheckSetVersion(false) and calls FolderMonitor only when getCalFolderName(true) returns
 * non-null. Last, it attaches Outlook_quit to Outlook's Quit event and calls
 * SyncServerToOutlook_Thread.
 */
namespace OutlookPlugin
{
    using System.Security;
    using Microsoft.Office.Tools;
    using Microsoft.Office.Tools.Outlook;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Office = Microsoft.Office.Core;

    public sealed partial class ThisAddIn
    {
        /// <summary>The registry key under HKEY_CURRENT_USER that Read and Write use.</summary>
        private const string subKey = @"Software\lanveRia\SyncOutlookPlugin";

        internal Outlook.Application Application;
        private object missing;
        internal CustomTaskPaneCollection CustomTaskPanes;

        /// <summary>
        /// Built together with the add-in object, and the CreateLogFiles constructor creates the
        /// log folder, so logging works from the first startup step.
        /// </summary>
        public CreateLogFiles.CreateLogFiles Log = new CreateLogFiles.CreateLogFiles();

        /// <summary>The lanveRia calendars of the account, as the service last sent them.</summary>
        public Framework.UL.Responses.lanveRiaCalender Result;

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // Runs before the first LogMessage call, which writes nothing unless reg_loginfo or
            // reg_advancedlogging is set.
            InitRegistry();
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Company = ((System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyCompanyAttribute))).Company;
            Product = ((System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyProductAttribute))).Product;
            sOlVersion = Application.Version;
            Log.LogMessage(string.Format("Outlook starting >> {0} {1} {2} Outlook-V.:{3}", Company, Product, Version, sOlVersion));
            CheckSetVersion(false);
            if (Framework.BL.Outlook_.getCalFolderName(true) != null)
                FolderMonitor();
            ((Outlook.ApplicationEvents_11_Event)Application).Quit += new Outlook.ApplicationEvents_11_QuitEventHandler(Outlook_quit);
            SyncServerToOutlook_Thread();
        }
    }

    internal sealed partial class Globals
    {
        /// <summary>
        /// Backing field of Globals.ThisAddIn, whose setter accepts one value and throws
        /// NotSupportedException on any later set.
        /// </summary>
        private static ThisAddIn _ThisAddIn;
    }

    /// <summary>The add-in's Outlook form regions.</summary>
    internal sealed class ThisFormRegionCollection : System.Collections.ObjectModel.ReadOnlyCollection<object>
    {
        internal ThisFormRegionCollection(System.Collections.Generic.IList<object> list) : base(list)
        {
        }
    }
}

namespace CalendarSync.Framework.UL
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.1.0.0")]
    internal sealed class Store : global::System.Configuration.ApplicationSettingsBase, global::OutlookPlugin.MPropertyAsStringSettable
    {

        private static Store defaultInstance = ((Store)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Store())));

        public static Store Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PublicKey
        {
            get
            {
                return ((string)(this["PublicKey"]));
            }
            set
            {
                this["PublicKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PrivateKey
        {
            get
            {
                return ((string)(this["PrivateKey"]));
            }
            set
            {
                this["PrivateKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int Intervaltimer
        {
            get
            {
                return ((int)(this["Intervaltimer"]));
            }
            set
            {
                this["Intervaltimer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PlaceHolderBody
        {
            get
            {
                return ((string)(this["PlaceHolderBody"]));
            }
            set
            {
                this["PlaceHolderBody"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PlaceHolderTitle
        {
            get
            {
                return ((string)(this["PlaceHolderTitle"]));
            }
            set
            {
                this["PlaceHolderTitle"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public string SyncToken
        {
            get
            {
                return ((string)(this["SyncToken"]));
            }
            set
            {
                this["SyncToken"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LogInfo
        {
            get
            {
                return ((bool)(this["LogInfo"]));
            }
            set
            {
                this["LogInfo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NoDetailsPrivateAppointment
        {
            get
            {
                return ((bool)(this["NoDetailsPrivateAppointment"]));
            }
            set
            {
                this["NoDetailsPrivateAppointment"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SendEmail
        {
            get
            {
                return ((bool)(this["SendEmail"]));
            }
            set
            {
                this["SendEmail"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool chkNoDetails
        {
            get
            {
                return ((bool)(this["chkNoDetails"]));
            }
            set
            {
                this["chkNoDetails"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool chkAlsoSynFreeApp
        {
            get
            {
                return ((bool)(this["chkAlsoSynFreeApp"]));
            }
            set
            {
                this["chkAlsoSynFreeApp"] = value;
            }
        }
    }
}

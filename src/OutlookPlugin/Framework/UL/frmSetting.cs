/*
 * Shows the settings stored in the registry and a grid that pairs each Outlook calendar with a
 * lanveRia calendar, then writes both back. Globals.ThisAddIn.Result holds the lanveRia calendars
 * from the last successful load; the grid's choices, the saving of calendar ids and the upload all
 * read it. Saving writes each option and the mapping as JSON under "data", rereads the registry,
 * then refreshes the calendar folders and the folder monitors. The upload saves first and then
 * hands the mapping to Action.UploadMappedCalenders.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using OutlookPlugin.Framework.BL;
using OutlookPlugin.Framework.UL.Responses;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookPlugin.Framework.UL
{
    /// <summary>
    /// The add-in's settings: the key pair of the lanveRia account, the sync interval, the options
    /// kept in the registry and the mapping of Outlook calendars to lanveRia calendars. It uploads
    /// the appointments of the mapped calendars and opens the proxy and changelog dialogs.
    /// </summary>
    public class frmSetting : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lblPublicKey;
        private TextBox txtPublicKey;
        private Label lblPrivateKey;
        private TextBox txtPrivateKey;
        private Button btnLoadCalendars;
        private Label lblInterval;
        private NumericUpDown numInterval;
        private CheckBox chkLogInfo;
        private CheckBox chkAdvancedLogging;
        private CheckBox chkSendEmail;
        private CheckBox chkAlsoSynFreeApp;
        private CheckBox chkNoDetails;
        private CheckBox chkNoDetailsPrivateAppointment;
        private CheckBox chkUseOriTxtManAppResync;
        private Label lblMapping;
        private DataGridView dgvMapping;
        private DataGridViewTextBoxColumn colOlCalName;
        private DataGridViewComboBoxColumn colDestCalendar;
        private DataGridViewCheckBoxColumn colEnabled;
        private ProgressBar progressBar;
        private Label lblStatus;
        private Button btnUpload;
        private Button btnProxy;
        private Button btnChangelog;
        private Button btnPush;
        // The mapping as the grid shows it: a row for each mapping of a calendar of Outlook.
        private DataTable tblMapping;

        public frmSetting()
        {
            InitializeComponent();
        }

        private void FrmSetting_Load(object sender, EventArgs e)
        {
            // The reg_ fields are refreshed first, so the controls show what the registry holds
            // now.
            Globals.ThisAddIn.InitRegistry();
            txtPublicKey.Text = ThisAddIn.reg_publickey;
            txtPrivateKey.Text = ThisAddIn.reg_privatekey;
            // NumericUpDown.Value throws outside Minimum..Maximum (1..1440), so the stored value
            // is clamped: 0 shows as 1, 2000 as 1440.
            numInterval.Value = Math.Max(numInterval.Minimum, Math.Min(numInterval.Maximum, ThisAddIn.reg_intervaltimer));
            chkLogInfo.Checked = ThisAddIn.reg_loginfo;
            chkAdvancedLogging.Checked = ThisAddIn.reg_advancedlogging;
            chkSendEmail.Checked = ThisAddIn.reg_sendemail;
            chkAlsoSynFreeApp.Checked = ThisAddIn.reg_chkalsosynfreeapp;
            chkNoDetails.Checked = ThisAddIn.reg_chknodetails;
            chkNoDetailsPrivateAppointment.Checked = ThisAddIn.reg_nodetailsprivateappointment;
            chkUseOriTxtManAppResync.Checked = ThisAddIn.reg_chkuseoritxtmanappresync;
            tblMapping = MappingOfOutlookCalendars();
            // Without both keys the service isn't asked; the grid offers only the calendars of an
            // earlier load and those the mapping names.
            if (ThisAddIn.reg_publickey == "" || ThisAddIn.reg_privatekey == "")
                ShowMapping();
            else
                LoadCalendars();
        }

        /// <summary>
        /// The saved mapping of each calendar of Outlook (the default calendar and its subfolders),
        /// or one disabled row for a calendar that has none.
        /// </summary>
        private DataTable MappingOfOutlookCalendars()
        {
            DataTable saved = Common.GetMappedData();
            DataTable table = new DataTable("mapping");
            // enabled is a bool: the grid's check box shows only a bool as checked; it reads "True"/"False".
            foreach (string column in new[] { "olcalname", "folderentryid", "entryid", "destcalendarcombo", "enabled", "exchangestoretype" })
                table.Columns.Add(column, column == "enabled" ? typeof(bool) : typeof(string));
            // Only the default calendar and its direct subfolders are listed; deeper subfolders
            // are not.
            Outlook.MAPIFolder calendar = Globals.ThisAddIn.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            foreach (Outlook.MAPIFolder folder in new[] { calendar }.Concat(calendar.Folders.Cast<Outlook.MAPIFolder>()))
            {
                // The store type's number, a space, then its enum name.
                string storeType = ((int)folder.Store.ExchangeStoreType).ToString() + " " + folder.Store.ExchangeStoreType.ToString();
                // Saved rows are matched by the folder's EntryID, not its name, so a renamed
                // folder keeps its mapping; saved rows of folders no longer listed are dropped
                // here and vanish at the next save.
                DataRow[] rows = saved == null ? new DataRow[0] : saved.Rows.Cast<DataRow>().Where(r => r["folderentryid"].ToString() == folder.EntryID).ToArray();
                // A folder with several saved mappings gets one grid row for each.
                foreach (DataRow row in rows)
                    table.Rows.Add(folder.Name, folder.EntryID, row["entryid"], row["destcalendarcombo"], row["enabled"], storeType);
                if (rows.Length == 0)
                    table.Rows.Add(folder.Name, folder.EntryID, "", "", false, storeType);
            }
            return table;
        }

        /// <summary>Fetches the account's calendars with the keys entered; keys it refuses are told, not thrown.</summary>
        private void LoadCalendars()
        {
            lanveRiaCalender calendars = null;
            try
            {
                // The keys are trimmed as SaveSettings trims them, so what is tested is what gets
                // stored.
                calendars = Action.GetAllCalendersIDs(Rest.Urls.calendar, txtPublicKey.Text.Trim(), txtPrivateKey.Text.Trim());
            }
            catch (System.Exception ex)
            {
                Globals.ThisAddIn.Log.LogMessage("frmSetting: lanveRia calendars not loaded: " + ex.Message);
            }
            // On failure Result keeps its earlier value, and the grid is still shown.
            if (calendars == null || calendars.lanveRia == null)
            {
                lblStatus.Text = "Die lanveRia Kalender konnten nicht geladen werden. Bitte Public Key und Private Key prüfen!";
            }
            else
            {
                // Kept for ShowMapping, SaveSettings and the upload.
                Globals.ThisAddIn.Result = calendars;
                lblStatus.Text = string.Format("{0} lanveRia Kalender geladen.", calendars.lanveRia.Count);
            }
            ShowMapping();
        }

        /// <summary>Binds the mapping; the lanveRia calendars known, and the ones it names, are the choices.</summary>
        private void ShowMapping()
        {
            // Unbound while the choices are rebuilt, and bound again only after every row's value
            // is among them.
            dgvMapping.DataSource = null;
            colDestCalendar.Items.Clear();
            // The empty choice matches the "" of a calendar without a mapping.
            colDestCalendar.Items.Add("");
            if (Globals.ThisAddIn.Result != null && Globals.ThisAddIn.Result.lanveRia != null)
                colDestCalendar.Items.AddRange(Globals.ThisAddIn.Result.lanveRia.Select(c => (object)c.FolderName).ToArray());
            foreach (DataRow row in tblMapping.Rows)
            {
                // A combo cell whose value isn't in Items makes the grid raise DataError, so a
                // saved name the service didn't return is added as a choice.
                if (!colDestCalendar.Items.Contains(row["destcalendarcombo"].ToString()))
                    colDestCalendar.Items.Add(row["destcalendarcombo"].ToString());
            }
            dgvMapping.DataSource = tblMapping;
        }

        /// <summary>Writes the settings and the mapping to the registry and reads them in again.</summary>
        private void SaveSettings()
        {
            // Commits a cell still being edited, such as a check box just clicked, into tblMapping
            // before it is serialized.
            dgvMapping.EndEdit();
            Globals.ThisAddIn.Write("publickey", txtPublicKey.Text.Trim());
            Globals.ThisAddIn.Write("privatekey", txtPrivateKey.Text.Trim());
            Globals.ThisAddIn.Write("intervaltimer", numInterval.Value.ToString());
            Globals.ThisAddIn.Write("loginfo", chkLogInfo.Checked.ToString());
            Globals.ThisAddIn.Write("advancedlogging", chkAdvancedLogging.Checked.ToString());
            Globals.ThisAddIn.Write("sendemail", chkSendEmail.Checked.ToString());
            Globals.ThisAddIn.Write("chkalsosynfreeapp", chkAlsoSynFreeApp.Checked.ToString());
            Globals.ThisAddIn.Write("chknodetails", chkNoDetails.Checked.ToString());
            Globals.ThisAddIn.Write("nodetailsprivateappointment", chkNoDetailsPrivateAppointment.Checked.ToString());
            Globals.ThisAddIn.Write("chkuseoritxtmanappresync", chkUseOriTxtManAppResync.Checked.ToString());
            if (Globals.ThisAddIn.Result != null)
            {
                // Names become ids: a name no loaded calendar has gets "0"; with no calendars
                // loaded, entryid keeps the saved value.
                foreach (DataRow row in tblMapping.Rows)
                    row["entryid"] = Common.GetcalenderIdByName(Globals.ThisAddIn.Result, row["destcalendarcombo"].ToString()).ToString();
            }
            // Common.GetMappedData reads this JSON back as a DataTable.
            Globals.ThisAddIn.Write("data", JsonConvert.SerializeObject(tblMapping));
            // The registry is reread before the folders and monitors are refreshed, so both see
            // the new mapping.
            Globals.ThisAddIn.InitRegistry();
            Outlook_.getCalFolderName(true);
            Globals.ThisAddIn.FolderMonitor(true);
            Globals.ThisAddIn.Log.LogMessage("frmSetting: settings saved >> " + ThisAddIn.reg_data);
        }

        private void BtnLoadCalendars_Click(object sender, EventArgs e)
        {
            LoadCalendars();
        }

        private void BtnUpload_Click(object sender, EventArgs e)
        {
            // The upload needs the loaded calendars, as Result is passed to it.
            if (Globals.ThisAddIn.Result == null)
            {
                lblStatus.Text = "Bitte zuerst mit Public Key und Private Key die lanveRia Kalender laden!";
                return;
            }
            // Saves first, so the registry holds the grid's mapping when the upload starts.
            SaveSettings();
            lblStatus.Text = "Die Termine werden hochgeladen ...";
            string result = Action.UploadMappedCalenders(Globals.ThisAddIn.Result, progressBar, Outlook_.tbl);
            // "False" means the upload ended; the count of errors is then shown, any other result
            // text as it came.
            lblStatus.Text = result == "False" ? string.Format("Hochladen beendet, {0} Fehler.", Action._errorcount) : result;
        }

        private void BtnProxy_Click(object sender, EventArgs e)
        {
            using (frmProxySettings frm = new frmProxySettings())
                frm.ShowDialog(this);
        }

        private void BtnChangelog_Click(object sender, EventArgs e)
        {
            using (frmChangelog frm = new frmChangelog())
                frm.ShowDialog(this);
        }

        private void BtnPush_Click(object sender, EventArgs e)
        {
            SaveSettings();
            // Closes only after the settings are written.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// numInterval allows 1 to 1440 with 5 as its start value; the grid has AutoGenerateColumns
        /// off, so of the six columns of tblMapping only the name, the lanveRia calendar and the
        /// enabled flag are shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPublicKey = new Label();
            this.txtPublicKey = new TextBox();
            this.lblPrivateKey = new Label();
            this.txtPrivateKey = new TextBox();
            this.btnLoadCalendars = new Button();
            this.lblInterval = new Label();
            this.numInterval = new NumericUpDown();
            this.chkLogInfo = new CheckBox();
            this.chkAdvancedLogging = new CheckBox();
            this.chkSendEmail = new CheckBox();
            this.chkAlsoSynFreeApp = new CheckBox();
            this.chkNoDetails = new CheckBox();
            this.chkNoDetailsPrivateAppointment = new CheckBox();
            this.chkUseOriTxtManAppResync = new CheckBox();
            this.lblMapping = new Label();
            this.dgvMapping = new DataGridView();
            this.colOlCalName = new DataGridViewTextBoxColumn();
            this.colDestCalendar = new DataGridViewComboBoxColumn();
            this.colEnabled = new DataGridViewCheckBoxColumn();
            this.progressBar = new ProgressBar();
            this.lblStatus = new Label();
            this.btnUpload = new Button();
            this.btnProxy = new Button();
            this.btnChangelog = new Button();
            this.btnPush = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPublicKey
            // 
            this.lblPublicKey.AutoSize = true;
            this.lblPublicKey.Location = new Point(12, 15);
            this.lblPublicKey.Name = "lblPublicKey";
            this.lblPublicKey.Size = new Size(57, 13);
            this.lblPublicKey.TabIndex = 0;
            this.lblPublicKey.Text = "Public Key";
            // 
            // txtPublicKey
            // 
            this.txtPublicKey.Location = new Point(120, 12);
            this.txtPublicKey.Name = "txtPublicKey";
            this.txtPublicKey.Size = new Size(440, 20);
            this.txtPublicKey.TabIndex = 1;
            // 
            // lblPrivateKey
            // 
            this.lblPrivateKey.AutoSize = true;
            this.lblPrivateKey.Location = new Point(12, 41);
            this.lblPrivateKey.Name = "lblPrivateKey";
            this.lblPrivateKey.Size = new Size(61, 13);
            this.lblPrivateKey.TabIndex = 2;
            this.lblPrivateKey.Text = "Private Key";
            // 
            // txtPrivateKey
            // 
            this.txtPrivateKey.Location = new Point(120, 38);
            this.txtPrivateKey.Name = "txtPrivateKey";
            this.txtPrivateKey.Size = new Size(440, 20);
            this.txtPrivateKey.TabIndex = 3;
            this.txtPrivateKey.UseSystemPasswordChar = true;
            // 
            // btnLoadCalendars
            // 
            this.btnLoadCalendars.Location = new Point(576, 12);
            this.btnLoadCalendars.Name = "btnLoadCalendars";
            this.btnLoadCalendars.Size = new Size(199, 46);
            this.btnLoadCalendars.TabIndex = 4;
            this.btnLoadCalendars.Text = "lanveRia Kalender laden";
            this.btnLoadCalendars.UseVisualStyleBackColor = true;
            this.btnLoadCalendars.Click += new EventHandler(this.BtnLoadCalendars_Click);
            // 
            // lblInterval
            // 
            this.lblInterval.AutoSize = true;
            this.lblInterval.Location = new Point(12, 67);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new Size(131, 13);
            this.lblInterval.TabIndex = 5;
            this.lblInterval.Text = "Sync-Intervall (Minuten)";
            // 
            // numInterval
            // 
            this.numInterval.Location = new Point(160, 65);
            this.numInterval.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.numInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numInterval.Name = "numInterval";
            this.numInterval.Size = new Size(60, 20);
            this.numInterval.TabIndex = 6;
            this.numInterval.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // chkLogInfo
            // 
            this.chkLogInfo.AutoSize = true;
            this.chkLogInfo.Location = new Point(12, 95);
            this.chkLogInfo.Name = "chkLogInfo";
            this.chkLogInfo.Size = new Size(166, 17);
            this.chkLogInfo.TabIndex = 7;
            this.chkLogInfo.Text = "Informationen protokollieren";
            this.chkLogInfo.UseVisualStyleBackColor = true;
            // 
            // chkAdvancedLogging
            // 
            this.chkAdvancedLogging.AutoSize = true;
            this.chkAdvancedLogging.Location = new Point(12, 118);
            this.chkAdvancedLogging.Name = "chkAdvancedLogging";
            this.chkAdvancedLogging.Size = new Size(158, 17);
            this.chkAdvancedLogging.TabIndex = 8;
            this.chkAdvancedLogging.Text = "Erweiterte Protokollierung";
            this.chkAdvancedLogging.UseVisualStyleBackColor = true;
            // 
            // chkSendEmail
            // 
            this.chkSendEmail.AutoSize = true;
            this.chkSendEmail.Location = new Point(12, 141);
            this.chkSendEmail.Name = "chkSendEmail";
            this.chkSendEmail.Size = new Size(209, 17);
            this.chkSendEmail.TabIndex = 9;
            this.chkSendEmail.Text = "E-Mail an den Terminbucher senden";
            this.chkSendEmail.UseVisualStyleBackColor = true;
            // 
            // chkAlsoSynFreeApp
            // 
            this.chkAlsoSynFreeApp.AutoSize = true;
            this.chkAlsoSynFreeApp.Location = new Point(12, 164);
            this.chkAlsoSynFreeApp.Name = "chkAlsoSynFreeApp";
            this.chkAlsoSynFreeApp.Size = new Size(230, 17);
            this.chkAlsoSynFreeApp.TabIndex = 10;
            this.chkAlsoSynFreeApp.Text = "Freie Termine ebenfalls synchronisieren";
            this.chkAlsoSynFreeApp.UseVisualStyleBackColor = true;
            // 
            // chkNoDetails
            // 
            this.chkNoDetails.AutoSize = true;
            this.chkNoDetails.Location = new Point(400, 95);
            this.chkNoDetails.Name = "chkNoDetails";
            this.chkNoDetails.Size = new Size(156, 17);
            this.chkNoDetails.TabIndex = 11;
            this.chkNoDetails.Text = "Keine Details übermitteln";
            this.chkNoDetails.UseVisualStyleBackColor = true;
            // 
            // chkNoDetailsPrivateAppointment
            // 
            this.chkNoDetailsPrivateAppointment.AutoSize = true;
            this.chkNoDetailsPrivateAppointment.Location = new Point(400, 118);
            this.chkNoDetailsPrivateAppointment.Name = "chkNoDetailsPrivateAppointment";
            this.chkNoDetailsPrivateAppointment.Size = new Size(282, 17);
            this.chkNoDetailsPrivateAppointment.TabIndex = 12;
            this.chkNoDetailsPrivateAppointment.Text = "Keine Details bei privaten Terminen übermitteln";
            this.chkNoDetailsPrivateAppointment.UseVisualStyleBackColor = true;
            // 
            // chkUseOriTxtManAppResync
            // 
            this.chkUseOriTxtManAppResync.Location = new Point(400, 141);
            this.chkUseOriTxtManAppResync.Name = "chkUseOriTxtManAppResync";
            this.chkUseOriTxtManAppResync.Size = new Size(375, 40);
            this.chkUseOriTxtManAppResync.TabIndex = 13;
            this.chkUseOriTxtManAppResync.Text = "Bei erneuter Synchronisation die Originaltexte (Betreff und Beschreibung) der in Outlook manuell erstellten Termine verwenden";
            this.chkUseOriTxtManAppResync.UseVisualStyleBackColor = true;
            // 
            // lblMapping
            // 
            this.lblMapping.AutoSize = true;
            this.lblMapping.Location = new Point(12, 192);
            this.lblMapping.Name = "lblMapping";
            this.lblMapping.Size = new Size(250, 13);
            this.lblMapping.TabIndex = 14;
            this.lblMapping.Text = "Zuordnung der Outlook Kalender zu lanveRia Kalendern";
            // 
            // colOlCalName
            // 
            this.colOlCalName.DataPropertyName = "olcalname";
            this.colOlCalName.HeaderText = "Outlook Kalender";
            this.colOlCalName.Name = "colOlCalName";
            this.colOlCalName.ReadOnly = true;
            this.colOlCalName.Width = 320;
            // 
            // colDestCalendar
            // 
            this.colDestCalendar.DataPropertyName = "destcalendarcombo";
            this.colDestCalendar.HeaderText = "lanveRia Kalender";
            this.colDestCalendar.Name = "colDestCalendar";
            this.colDestCalendar.Width = 320;
            // 
            // colEnabled
            // 
            this.colEnabled.DataPropertyName = "enabled";
            this.colEnabled.HeaderText = "Synchronisieren";
            this.colEnabled.Name = "colEnabled";
            this.colEnabled.Width = 100;
            // 
            // dgvMapping
            // 
            this.dgvMapping.AllowUserToAddRows = false;
            this.dgvMapping.AllowUserToDeleteRows = false;
            this.dgvMapping.AutoGenerateColumns = false;
            this.dgvMapping.Columns.AddRange(new DataGridViewColumn[] { this.colOlCalName, this.colDestCalendar, this.colEnabled });
            this.dgvMapping.Location = new Point(12, 210);
            this.dgvMapping.Name = "dgvMapping";
            this.dgvMapping.RowHeadersVisible = false;
            this.dgvMapping.Size = new Size(763, 300);
            this.dgvMapping.TabIndex = 15;
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 518);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(763, 23);
            this.progressBar.TabIndex = 16;
            this.progressBar.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = Color.Maroon;
            this.lblStatus.Location = new Point(12, 548);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(763, 23);
            this.lblStatus.TabIndex = 17;
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new Point(12, 579);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new Size(200, 23);
            this.btnUpload.TabIndex = 18;
            this.btnUpload.Text = "Vorhandene Termine hochladen";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new EventHandler(this.BtnUpload_Click);
            // 
            // btnProxy
            // 
            this.btnProxy.Location = new Point(218, 579);
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new Size(150, 23);
            this.btnProxy.TabIndex = 19;
            this.btnProxy.Text = "Proxyserver Einstellungen";
            this.btnProxy.UseVisualStyleBackColor = true;
            this.btnProxy.Click += new EventHandler(this.BtnProxy_Click);
            // 
            // btnChangelog
            // 
            this.btnChangelog.Location = new Point(374, 579);
            this.btnChangelog.Name = "btnChangelog";
            this.btnChangelog.Size = new Size(150, 23);
            this.btnChangelog.TabIndex = 20;
            this.btnChangelog.Text = "Versionshistorie";
            this.btnChangelog.UseVisualStyleBackColor = true;
            this.btnChangelog.Click += new EventHandler(this.BtnChangelog_Click);
            // 
            // btnPush
            // 
            this.btnPush.Location = new Point(603, 579);
            this.btnPush.Name = "btnPush";
            this.btnPush.Size = new Size(172, 23);
            this.btnPush.TabIndex = 21;
            this.btnPush.Text = "Speichern && Schliessen";
            this.btnPush.UseVisualStyleBackColor = true;
            this.btnPush.Click += new EventHandler(this.BtnPush_Click);
            // 
            // frmSetting
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(787, 612);
            this.Controls.Add(this.lblPublicKey);
            this.Controls.Add(this.txtPublicKey);
            this.Controls.Add(this.lblPrivateKey);
            this.Controls.Add(this.txtPrivateKey);
            this.Controls.Add(this.btnLoadCalendars);
            this.Controls.Add(this.lblInterval);
            this.Controls.Add(this.numInterval);
            this.Controls.Add(this.chkLogInfo);
            this.Controls.Add(this.chkAdvancedLogging);
            this.Controls.Add(this.chkSendEmail);
            this.Controls.Add(this.chkAlsoSynFreeApp);
            this.Controls.Add(this.chkNoDetails);
            this.Controls.Add(this.chkNoDetailsPrivateAppointment);
            this.Controls.Add(this.chkUseOriTxtManAppResync);
            this.Controls.Add(this.lblMapping);
            this.Controls.Add(this.dgvMapping);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnProxy);
            this.Controls.Add(this.btnChangelog);
            this.Controls.Add(this.btnPush);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetting";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "lanveRia Einstellungen";
            this.Load += new EventHandler(this.FrmSetting_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMapping)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

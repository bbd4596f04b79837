/*
 * Edits the add-in's proxy settings in a small dialog. On load it calls InitRegistry and then
 * copies the static ThisAddIn.reg_proxyisactive, reg_proxyaddress and reg_proxyport values into
 * the check box and the two text boxes. The save button writes the three values back through Write
 * under the keys proxyisactive, proxyaddress and proxyport, then closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OutlookPlugin.Framework.UL
{
    public class frmProxySettings : Form
    {
        private System.ComponentModel.IContainer components;
        private CheckBox chkProxyActiv;
        private TextBox txtAddress;
        private TextBox txtPort;
        private Label lblPort;
        private Label lblAddress;
        private Button btnPush;
        private Button cmdSaveandExit;

        public frmProxySettings()
        {
            InitializeComponent();
        }

        private void FrmProxySettings_Load(object sender, EventArgs e)
        {
            Globals.ThisAddIn.InitRegistry();
            chkProxyActiv.Checked = ThisAddIn.reg_proxyisactive;
            txtAddress.Text = ThisAddIn.reg_proxyaddress;
            txtPort.Text =  ThisAddIn.reg_proxyport;
        }

        private void CmdSaveandExit_Click(object sender, EventArgs e)
        {
            // The flag is stored as bool.ToString(), so as "True" or "False", while the address
            // and port are written exactly as typed.
            Globals.ThisAddIn.Write("proxyisactive", chkProxyActiv.Checked.ToString());
            Globals.ThisAddIn.Write("proxyaddress", txtAddress.Text);
            Globals.ThisAddIn.Write("proxyport", txtPort.Text);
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

        private void InitializeComponent()
        {
            this.chkProxyActiv = new CheckBox();
            this.txtAddress = new TextBox();
            this.txtPort = new TextBox();
            this.lblPort = new Label();
            this.lblAddress = new Label();
            this.btnPush = new Button();
            this.cmdSaveandExit = new Button();
            this.SuspendLayout();
            // 
            // chkProxyActiv
            // 
            this.chkProxyActiv.AutoSize = true;
            this.chkProxyActiv.Location = new Point(8, 16);
            this.chkProxyActiv.Margin = new Padding(1, 1, 1, 1);
            this.chkProxyActiv.Name = "chkProxyActiv";
            this.chkProxyActiv.Size = new Size(137, 17);
            this.chkProxyActiv.TabIndex = 23;
            this.chkProxyActiv.Text = "Proxyserver verwenden";
            this.chkProxyActiv.UseVisualStyleBackColor = true;
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new Point(64, 43);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new Size(182, 20);
            this.txtAddress.TabIndex = 22;
            // 
            // txtPort
            // 
            this.txtPort.Location = new Point(280, 43);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new Size(104, 20);
            this.txtPort.TabIndex = 21;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(245, 45);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new Size(26, 13);
            this.lblPort.TabIndex = 18;
            this.lblPort.Text = "Port";
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new Point(5, 45);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new Size(45, 13);
            this.lblAddress.TabIndex = 19;
            this.lblAddress.Text = "Adresse";
            // 
            // btnPush
            // 
            this.btnPush.Location = new Point(603, 579);
            this.btnPush.Name = "btnPush";
            this.btnPush.Size = new Size(172, 23);
            this.btnPush.TabIndex = 20;
            this.btnPush.Text = "Speichern && Schliessen";
            this.btnPush.UseVisualStyleBackColor = true;
            // 
            // cmdSaveandExit
            // 
            this.cmdSaveandExit.Location = new Point(248, 68);
            this.cmdSaveandExit.Name = "cmdSaveandExit";
            this.cmdSaveandExit.Size = new Size(136, 23);
            this.cmdSaveandExit.TabIndex = 24;
            this.cmdSaveandExit.Text = "Speichern && Schliessen";
            this.cmdSaveandExit.UseVisualStyleBackColor = true;
            this.cmdSaveandExit.Click += new EventHandler(this.CmdSaveandExit_Click);
            // 
            // frmProxySettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(392, 98);
            this.Controls.Add(this.cmdSaveandExit);
            this.Controls.Add(this.chkProxyActiv);
            this.Controls.Add(this.txtAddress);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.btnPush);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProxySettings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Proxyserver Einstellungen";
            this.Load += new EventHandler(this.FrmProxySettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

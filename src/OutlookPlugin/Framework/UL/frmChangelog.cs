/*
 * Shows a fixed-size dialog whose rich text box fills the client area and, when the form loads,
 * receives the text returned by Globals.ThisAddIn.GetVersionFromServer(false, false).
 */
using OutlookPlugin.Framework;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OutlookPlugin.Framework.UL
{
    public class frmChangelog : Form
    {
        private System.ComponentModel.IContainer components;
        private Button btnPush;
        private RichTextBox rtbChangelog;

        public frmChangelog()
        {
            InitializeComponent();
        }

        private void frmChangelog_Load(object sender, EventArgs e)
        {
            // The server text is fetched in the Load handler, so it is requested when the form is
            // first shown rather than when it is constructed.
            rtbChangelog.Text = Globals.ThisAddIn.GetVersionFromServer(false, false);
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
            this.btnPush = new Button();
            this.rtbChangelog = new RichTextBox();
            this.SuspendLayout();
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
            // rtbChangelog
            // 
            this.rtbChangelog.Dock = DockStyle.Fill;
            this.rtbChangelog.Font = new Font("Consolas", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.rtbChangelog.ForeColor = Color.Maroon;
            this.rtbChangelog.Location = new Point(0, 0);
            this.rtbChangelog.Margin = new Padding(2);
            this.rtbChangelog.Name = "rtbChangelog";
            this.rtbChangelog.Size = new Size(680, 495);
            this.rtbChangelog.TabIndex = 21;
            this.rtbChangelog.Text = "";
            // 
            // frmChangelog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(680, 495);
            this.Controls.Add(this.rtbChangelog);
            this.Controls.Add(this.btnPush);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangelog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Changelog / Versionshistorie";
            this.Load += new EventHandler(this.frmChangelog_Load);
            this.ResumeLayout(false);
        }
    }
}

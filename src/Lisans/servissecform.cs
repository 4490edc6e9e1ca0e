/*
 * Lets the user pick a service name from the TIP 10 rows of GlobalClass.LisansData and saves the
 * choice to SolretorServis.ini in the executable's folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace BelvaVik.Lisans
{
    public class servissecform : Form
    {
        private Button button1;
        private ComboBox serviscombo;
        private Label label12;
        private IContainer components = null;

        public servissecform()
        {
            InitializeComponent();
        }
        private void servissecform_Load(object sender, EventArgs e)
        {
            JObject jsonObjectData = JObject.Parse(GlobalClass.LisansData);
            foreach (var tdata in jsonObjectData["Table"])
            {
                if (tdata["TIP"].ToString().Equals("10"))
                {
                    serviscombo.Items.Add(tdata["ACK"].ToString());
                }
            }
            // Index 0 presumes at least one TIP 10 row; with none, this setter throws
            // ArgumentOutOfRangeException.
            serviscombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Saves the combo text, which may be typed rather than picked because the combo is not a
        /// drop-down list, under LisansServis and value, then closes the form.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            inifile Ini;
            Ini = new inifile(Path.GetDirectoryName(Application.ExecutablePath) + @"\" + "SolretorServis.ini");
            Ini.Write("LisansServis", "value", serviscombo.Text);
            Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(servissecform));
            this.button1 = new Button();
            this.serviscombo = new ComboBox();
            this.label12 = new Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new Point(162, 72);
            this.button1.Name = "button1";
            this.button1.Size = new Size(169, 53);
            this.button1.TabIndex = 25;
            this.button1.Text = "Tamam";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // serviscombo
            // 
            this.serviscombo.FormattingEnabled = true;
            this.serviscombo.Location = new Point(78, 26);
            this.serviscombo.Name = "serviscombo";
            this.serviscombo.Size = new Size(428, 24);
            this.serviscombo.TabIndex = 29;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(21, 26);
            this.label12.Name = "label12";
            this.label12.Size = new Size(51, 17);
            this.label12.TabIndex = 28;
            this.label12.Text = "Servis:";
            // 
            // servissecform
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(518, 137);
            this.Controls.Add(this.serviscombo);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "servissecform";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Servis Seçimi";
            this.Load += new EventHandler(this.servissecform_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

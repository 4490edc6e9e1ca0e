/*
 * Asks for an IP and a port. The dialog has a fixed size, is centred on screen and is kept out of
 * the taskbar. Its button hands both texts to WriteipPort on a new LisansClientClass, then closes
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelvaVik.Lisans
{
    public class ipform : Form
    {
        private Button button1;
        private TextBox iptex;
        private TextBox porttex;
        private Label label1;
        private Label label2;
        private IContainer components = null;

        public ipform()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            new LisansClientClass().WriteipPort(iptex.Text, porttex.Text);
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ipform));
            this.button1 = new Button();
            this.iptex = new TextBox();
            this.porttex = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(21, 26);
            this.label1.Name = "label1";
            this.label1.Size = new Size(24, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "İp:";
            // 
            // iptex
            // 
            this.iptex.Location = new Point(78, 26);
            this.iptex.Name = "iptex";
            this.iptex.Size = new Size(428, 22);
            this.iptex.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(21, 56);
            this.label2.Name = "label2";
            this.label2.Size = new Size(38, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "Port:";
            // 
            // porttex
            // 
            this.porttex.Location = new Point(78, 56);
            this.porttex.Name = "porttex";
            this.porttex.Size = new Size(428, 22);
            this.porttex.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new Point(162, 92);
            this.button1.Name = "button1";
            this.button1.Size = new Size(169, 53);
            this.button1.TabIndex = 4;
            this.button1.Text = "Tamam";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // ipform
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(518, 157);
            this.Controls.Add(this.porttex);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.iptex);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ipform";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Lisans Servis Bağlantısı";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

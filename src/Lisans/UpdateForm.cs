/*
 * Fixed-size, centred dialog that shows a red wait message above a progress bar; its components
 * container owns the timer, which has a one-second interval.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelvaVik.Lisans
{
    public class UpdateForm : Form
    {
        internal ProgressBar ProgressBar1;

        internal Label Label1;

        private Timer timer1;

        private IContainer components = null;


        public UpdateForm()
        {
            InitializeComponent();
        }

        private void UpdateForm_Load(object sender, EventArgs e)
        {
        }
        private void guncellemeal()
        {

        }

        /// <summary>
        /// Disposes the container holding timer1 only on explicit disposal, then lets the base Form
        /// release its controls.
        /// </summary>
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
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateForm));
            this.ProgressBar1 = new ProgressBar();
            this.Label1 = new Label();
            this.timer1 = new Timer(this.components);
            this.SuspendLayout();
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new Point(24, 217);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new Size(333, 23);
            this.ProgressBar1.TabIndex = 3;
            // 
            // Label1
            // 
            this.Label1.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
            this.Label1.ForeColor = Color.FromArgb(192, 0, 0);
            this.Label1.Location = new Point(12, 9);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(418, 93);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "Güncelleme Dosyaları İndiriliyor...\r\nLütfen Bekleyiniz";
            this.Label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(442, 110);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.Label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Güncelleme";
            this.Load += new EventHandler(this.UpdateForm_Load);
            this.ResumeLayout(false);
        }
    }
}

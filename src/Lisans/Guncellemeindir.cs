/*
 * Downloads an update executable and launches it, showing progress in a small dialog that the user
 * cannot close until the download ends. The caller fills downloadlink, UYGULAMA and EX2 before the
 * form loads; Load builds the file name UYGULAMA_EX2.exe from them and starts an asynchronous
 * WebClient download into the application folder. The progress handler drives the bar and
 * percentage label, and the completion handler decides the DialogResult, starts the file if it
 * arrived non-empty, and closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace BelvaVik.Lisans
{
    public partial class Guncellemeindir : Form
    {
        public string downloadlink = "";
        public string EX2 = "";
        public string UYGULAMA = "";
        /// <summary>
        /// Close gate: the closing handler cancels every close while this is 0, and only the
        /// completion handler sets it to 1.
        /// </summary>
        int kapat = 0;
        WebClient client1 = new WebClient();
        public Guncellemeindir()
        {
            InitializeComponent();
        }

        private void closing(object sender, FormClosingEventArgs e)
        {
            if (kapat == 1)
            {

            }
            else
                e.Cancel = true;
        }

        private void Guncellemeindir_Load(object sender, EventArgs e)
        {
            label1.Text = "v" + EX2 + " Güncelleme Dosyası İndiriliyor...";

            // Any leftover copy is deleted first, so the following existence check passes and a
            // fresh download always replaces it.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe"))
            {
                File.Delete(System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe");
            }


            if (!File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe"))
            {
                client1.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");
                client1.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_ProgressChanged);
                client1.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadCompleted);
                // Example: UYGULAMA "App", EX2 "2.1" fetches downloadlink + "/App_2.1.exe" into
                // StartupPath\App_2.1.exe.
                client1.DownloadFileAsync(new Uri(downloadlink + "/" + UYGULAMA + "_" + EX2 + ".exe"), System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe");
            }
        }

        private void client_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs 0–100, which fits the bar's default Maximum of 100 left
            // unchanged by the designer.
            progressBar1.Value = e.ProgressPercentage;
            yuzdelabel.Text = e.ProgressPercentage.ToString() + "%";
        }

        private void client_DownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            client1.Dispose();

            // Must come before DialogResult is set: on a form shown with ShowDialog, setting
            // DialogResult starts a close, and the closing handler would cancel it while kapat is
            // still 0.
            kapat = 1;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            FileInfo f = new FileInfo(System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe");
            long boyut = f.Exists ? f.Length : 0;
            // OK is kept only when the download had no error, was not cancelled and left a
            // non-empty file; a failed Process.Start also turns the result into Cancel.
            if (e.Error == null && !e.Cancelled && boyut > 0)
            {
                try
                {
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\" + UYGULAMA + "_" + EX2 + ".exe");
                }
                catch (Exception)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }

            this.Close();
        }

    }
}

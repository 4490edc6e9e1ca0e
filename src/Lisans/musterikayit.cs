/*
 * Dialog for registering a new customer or editing an existing one found by tax number, saving
 * through GlobalClass.apiReadWrite. On load it fills the code label from
 * GlobalClass.generateUser(10) and the sector list from Table3 of GlobalClass.GenelData. Each
 * change to the tax-number box clears the form and searches Table5 of the same JSON for that
 * number, copying a matching row in. unvantex.Tag carries state from lookup to save: an empty
 * string yields an INSERT, a row ID yields an UPDATE of that row. A successful save stores the tax
 * number in GlobalClass.musteriverginumarasi and closes with DialogResult.OK.
 */
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelvaVik.Lisans
{
    public class musterikayit : Form
    {
        private Label label1;
        private TextBox verginotex;
        private TextBox unvantex;
        private Label label2;
        private TextBox yetkilitex;
        private Label label3;
        private TextBox vergidairetex;
        private Label label4;
        private TextBox teltex;
        private Label label5;
        private TextBox gsmtex;
        private Label label6;
        private TextBox emailtex;
        private Label label7;
        private TextBox iltex;
        private Label label8;
        private TextBox ilcetex;
        private Label label9;
        private Label label10;
        private TextBox adrestex;
        private TextBox webtex;
        private Label label11;
        private Label label12;
        private Button button1;
        private Label label13;
        private Label kodutex;
        private ComboBox sektorcombo;
        private IContainer components = null;

        public musterikayit()
        {
            InitializeComponent();
        }
        private void musterikayit_Load(object sender, EventArgs e)
        {
            kodutex.Text = GlobalClass.generateUser(10);
            sektoryukle();
        }

        /// <summary>
        /// Adds one item per Table3 row as ID-SEKTOR, e.g. ID 4 and SEKTOR Retail give "4-Retail";
        /// the text before the first dash is what gets matched and saved. If the JSON cannot be
        /// parsed or lacks Table3, the list stays empty and no save can pass the sector check.
        /// </summary>
        private void sektoryukle()
        {
            try
            {
                JObject jsonObjectData = JObject.Parse(GlobalClass.GenelData);
                foreach (var tdata in jsonObjectData["Table3"])
                {
                    sektorcombo.Items.Add(tdata["ID"].ToString() + "-" + tdata["SEKTOR"].ToString());
                }
            }
            catch { }
        }

        private void verginotex_TextChanged(object sender, EventArgs e)
        {
            musteribul();
        }

        /// <summary>
        /// Runs on every keystroke, so partial numbers leave the form cleared until the text equals
        /// a VERGINO exactly. A non-empty Tag means the previous text matched a stored customer
        /// whose code is still shown, so a fresh code is generated before the Tag is reset to mark
        /// a new record.
        /// </summary>
        private void musteribul()
        {
            try
            {
                if (unvantex.Tag != null && !unvantex.Tag.Equals(""))
                {
                    kodutex.Text = GlobalClass.generateUser(10);
                }
                unvantex.Tag = "";
                unvantex.Text = "";
                yetkilitex.Text = "";
                vergidairetex.Text = "";
                teltex.Text = "";
                gsmtex.Text = "";
                emailtex.Text = "";
                iltex.Text = "";
                ilcetex.Text = "";
                adrestex.Text = "";
                webtex.Text = "";
                sektorcombo.SelectedIndex = -1;
                JObject jsonObjectData = JObject.Parse(GlobalClass.GenelData);
                // The loop does not stop at a match, so if several rows share the tax number the
                // last one fills the form; a parse error or missing field leaves the form cleared
                // and is ignored.
                foreach (var tdata in jsonObjectData["Table5"])
                {
                    if (tdata["VERGINO"].ToString().Equals(verginotex.Text))
                    {
                        kodutex.Text = tdata["KOD"].ToString();
                        unvantex.Tag = tdata["ID"].ToString();
                        unvantex.Text = tdata["UNVAN"].ToString();
                        yetkilitex.Text = tdata["YETKILI"].ToString();
                        verginotex.Text = tdata["VERGINO"].ToString();
                        vergidairetex.Text = tdata["VERGIDAIRESI"].ToString();
                        teltex.Text = tdata["TEL"].ToString();
                        gsmtex.Text = tdata["GSM"].ToString();
                        emailtex.Text = tdata["EMAIL"].ToString();
                        iltex.Text = tdata["IL"].ToString();
                        ilcetex.Text = tdata["ILCE"].ToString();
                        adrestex.Text = tdata["ADRES"].ToString();
                        webtex.Text = tdata["WEB"].ToString();
                        foreach(string secili in sektorcombo.Items)
                        {
                            // Selects the item whose part before the first dash equals the row's
                            // SEKTOR, e.g. SEKTOR 4 picks "4-Retail"; with no such item the combo
                            // stays unselected and saving will demand a choice.
                            if (secili.Split('-')[0].Equals(tdata["SEKTOR"].ToString()))
                            {
                                sektorcombo.SelectedItem = secili;
                            }
                        }
                        
                    }
                }
            }catch(Exception) { }
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside the single-quoted SQL literal it is
        /// placed in, e.g. O'Neil becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string sqltemizle(string deger)
        {
            return deger == null ? "" : deger.Replace("'", "''");
        }

        /// <summary>
        /// Checks the required fields in a fixed order and reports only the first missing one.
        /// Because the tax number must be non-empty, its TextChanged handler has run at least once,
        /// so unvantex.Tag is set by the time it is read below.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            //Musteri kaydet
            if (unvantex.Text.Equals(""))
            {
                MessageBox.Show("Unvanı Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (verginotex.Text.Equals(""))
            {
                MessageBox.Show("Vergi Numarası Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (vergidairetex.Text.Equals(""))
            {
                MessageBox.Show("Verg Dairesi Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (gsmtex.Text.Equals(""))
            {
                MessageBox.Show("Gsm Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (iltex.Text.Equals(""))
            {
                MessageBox.Show("İl Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (ilcetex.Text.Equals(""))
            {
                MessageBox.Show("İlçe Gerekli", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (sektorcombo.SelectedIndex == -1)
            {
                MessageBox.Show("Sektör Seçiniz", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string sqlquery = "";
            try
            {
                
                // INSERT values are positional (UNVAN, YETKILI, VERGINO, VERGIDAIRESI, TEL, GSM,
                // EMAIL, IL, ILCE, ADRES, WEB, sector ID, code, then an empty string), so they
                // must follow the MUSTERI column order. The UPDATE sets the same fields except the
                // code and matches on the ID held in the Tag.
                if (unvantex.Tag.Equals(""))
                {
                    sqlquery += "INSERT INTO Lisans_database..MUSTERI VALUES(" +
                    "'" + sqltemizle(unvantex.Text) + "','" + sqltemizle(yetkilitex.Text) + "','" + sqltemizle(verginotex.Text) + "','" + sqltemizle(vergidairetex.Text) + "'" +
                    ",'" + sqltemizle(teltex.Text) + "','" + sqltemizle(gsmtex.Text) + "','" + sqltemizle(emailtex.Text) + "','" + sqltemizle(iltex.Text) + "','" + sqltemizle(ilcetex.Text) + "'" +
                    ",'" + sqltemizle(adrestex.Text) + "','" + sqltemizle(webtex.Text) + "','" + sqltemizle(sektorcombo.Text.Split('-')[0]) + "','" + sqltemizle(kodutex.Text) + "',''); ";
                } else
                {
                    sqlquery += "UPDATE Lisans_database..MUSTERI SET " +
                    "UNVAN = '" + sqltemizle(unvantex.Text) + "', YETKILI = '" + sqltemizle(yetkilitex.Text) + "', VERGINO = '" + sqltemizle(verginotex.Text) + "', " +
                    "VERGIDAIRESI = '" + sqltemizle(vergidairetex.Text) + "', TEL = '" + sqltemizle(teltex.Text) + "', GSM = '" + sqltemizle(gsmtex.Text) + "', " +
                    "EMAIL = '" + sqltemizle(emailtex.Text) + "', IL = '" + sqltemizle(iltex.Text) + "', ILCE = '" + sqltemizle(ilcetex.Text) + "', " +
                    "ADRES = '" + sqltemizle(adrestex.Text) + "', WEB = '" + sqltemizle(webtex.Text) + "', " +
                    "SEKTOR = '" + sqltemizle(sektorcombo.Text.Split('-')[0]) + "' " +
                    "WHERE ID='" + sqltemizle(unvantex.Tag.ToString()) + "'";
                }
                // The reply is scanned as text: one containing ApiError or Queryerror is shown to
                // the user and the form stays open with its data, so the user can retry.
                string resultset = GlobalClass.apiReadWrite(sqlquery);
                if (resultset.Contains("ApiError"))
                {
                    MessageBox.Show("Müşteri Kayıt ApiError" + Environment.NewLine + resultset, "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    if (resultset.IndexOf("Queryerror") > -1)
                    {
                        MessageBox.Show("Müşteri Kayıt Queryerror" + Environment.NewLine + resultset, "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                GlobalClass.musteriverginumarasi = verginotex.Text;

            }
            catch (Exception e1) { MessageBox.Show("SaveData= " + e1.ToString(), "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            // Reached only after a reply with neither error marker, so callers can take
            // DialogResult.OK as a completed save.
            this.DialogResult = DialogResult.OK;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(musterikayit));
            this.label1 = new Label();
            this.verginotex = new TextBox();
            this.unvantex = new TextBox();
            this.label2 = new Label();
            this.yetkilitex = new TextBox();
            this.label3 = new Label();
            this.vergidairetex = new TextBox();
            this.label4 = new Label();
            this.teltex = new TextBox();
            this.label5 = new Label();
            this.gsmtex = new TextBox();
            this.label6 = new Label();
            this.emailtex = new TextBox();
            this.label7 = new Label();
            this.iltex = new TextBox();
            this.label8 = new Label();
            this.ilcetex = new TextBox();
            this.label9 = new Label();
            this.label10 = new Label();
            this.adrestex = new TextBox();
            this.webtex = new TextBox();
            this.label11 = new Label();
            this.label12 = new Label();
            this.button1 = new Button();
            this.label13 = new Label();
            this.kodutex = new Label();
            this.sektorcombo = new ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 43);
            this.label1.Name = "label1";
            this.label1.Size = new Size(67, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Vergi No:";
            // 
            // verginotex
            // 
            this.verginotex.Location = new Point(113, 43);
            this.verginotex.Name = "verginotex";
            this.verginotex.Size = new Size(452, 22);
            this.verginotex.TabIndex = 1;
            this.verginotex.TextChanged += new EventHandler(this.verginotex_TextChanged);
            // 
            // unvantex
            // 
            this.unvantex.Location = new Point(113, 72);
            this.unvantex.Multiline = true;
            this.unvantex.Name = "unvantex";
            this.unvantex.ScrollBars = ScrollBars.Vertical;
            this.unvantex.Size = new Size(452, 66);
            this.unvantex.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 84);
            this.label2.Name = "label2";
            this.label2.Size = new Size(56, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "Ünvanı:";
            // 
            // yetkilitex
            // 
            this.yetkilitex.Location = new Point(113, 144);
            this.yetkilitex.Name = "yetkilitex";
            this.yetkilitex.Size = new Size(452, 22);
            this.yetkilitex.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 144);
            this.label3.Name = "label3";
            this.label3.Size = new Size(49, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "Yetkili:";
            // 
            // vergidairetex
            // 
            this.vergidairetex.Location = new Point(113, 172);
            this.vergidairetex.Name = "vergidairetex";
            this.vergidairetex.Size = new Size(452, 22);
            this.vergidairetex.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(13, 172);
            this.label4.Name = "label4";
            this.label4.Size = new Size(93, 17);
            this.label4.TabIndex = 6;
            this.label4.Text = "Vergi Dairesi:";
            // 
            // teltex
            // 
            this.teltex.Location = new Point(113, 200);
            this.teltex.Name = "teltex";
            this.teltex.Size = new Size(452, 22);
            this.teltex.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(13, 200);
            this.label5.Name = "label5";
            this.label5.Size = new Size(32, 17);
            this.label5.TabIndex = 8;
            this.label5.Text = "Tel:";
            // 
            // gsmtex
            // 
            this.gsmtex.Location = new Point(113, 228);
            this.gsmtex.Name = "gsmtex";
            this.gsmtex.Size = new Size(452, 22);
            this.gsmtex.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(13, 228);
            this.label6.Name = "label6";
            this.label6.Size = new Size(41, 17);
            this.label6.TabIndex = 10;
            this.label6.Text = "Gsm:";
            // 
            // emailtex
            // 
            this.emailtex.Location = new Point(113, 256);
            this.emailtex.Name = "emailtex";
            this.emailtex.Size = new Size(452, 22);
            this.emailtex.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(13, 256);
            this.label7.Name = "label7";
            this.label7.Size = new Size(51, 17);
            this.label7.TabIndex = 12;
            this.label7.Text = "E-Mail:";
            // 
            // iltex
            // 
            this.iltex.Location = new Point(113, 284);
            this.iltex.Name = "iltex";
            this.iltex.Size = new Size(452, 22);
            this.iltex.TabIndex = 15;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(13, 284);
            this.label8.Name = "label8";
            this.label8.Size = new Size(45, 17);
            this.label8.TabIndex = 14;
            this.label8.Text = "Şehir:";
            // 
            // ilcetex
            // 
            this.ilcetex.Location = new Point(113, 312);
            this.ilcetex.Name = "ilcetex";
            this.ilcetex.Size = new Size(452, 22);
            this.ilcetex.TabIndex = 17;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(13, 312);
            this.label9.Name = "label9";
            this.label9.Size = new Size(33, 17);
            this.label9.TabIndex = 16;
            this.label9.Text = "İlçe:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(13, 352);
            this.label10.Name = "label10";
            this.label10.Size = new Size(49, 17);
            this.label10.TabIndex = 19;
            this.label10.Text = "Adres:";
            // 
            // adrestex
            // 
            this.adrestex.Location = new Point(113, 340);
            this.adrestex.Multiline = true;
            this.adrestex.Name = "adrestex";
            this.adrestex.ScrollBars = ScrollBars.Vertical;
            this.adrestex.Size = new Size(452, 66);
            this.adrestex.TabIndex = 18;
            // 
            // webtex
            // 
            this.webtex.Location = new Point(113, 412);
            this.webtex.Name = "webtex";
            this.webtex.Size = new Size(452, 22);
            this.webtex.TabIndex = 21;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(13, 412);
            this.label11.Name = "label11";
            this.label11.Size = new Size(85, 17);
            this.label11.TabIndex = 20;
            this.label11.Text = "Web Adresi:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(13, 440);
            this.label12.Name = "label12";
            this.label12.Size = new Size(53, 17);
            this.label12.TabIndex = 22;
            this.label12.Text = "Sektör:";
            // 
            // button1
            // 
            this.button1.Location = new Point(206, 479);
            this.button1.Name = "button1";
            this.button1.Size = new Size(169, 53);
            this.button1.TabIndex = 24;
            this.button1.Text = "Kaydet";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(13, 9);
            this.label13.Name = "label13";
            this.label13.Size = new Size(45, 17);
            this.label13.TabIndex = 25;
            this.label13.Text = "Kodu:";
            // 
            // kodutex
            // 
            this.kodutex.BackColor = Color.White;
            this.kodutex.BorderStyle = BorderStyle.FixedSingle;
            this.kodutex.Location = new Point(113, 9);
            this.kodutex.Name = "kodutex";
            this.kodutex.Size = new Size(206, 17);
            this.kodutex.TabIndex = 26;
            // 
            // sektorcombo
            // 
            this.sektorcombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.sektorcombo.FormattingEnabled = true;
            this.sektorcombo.Location = new Point(113, 441);
            this.sektorcombo.Name = "sektorcombo";
            this.sektorcombo.Size = new Size(452, 24);
            this.sektorcombo.TabIndex = 27;
            // 
            // musterikayit
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(577, 551);
            this.Controls.Add(this.sektorcombo);
            this.Controls.Add(this.kodutex);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.webtex);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.adrestex);
            this.Controls.Add(this.ilcetex);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.iltex);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.emailtex);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.gsmtex);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.teltex);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.vergidairetex);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.yetkilitex);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.unvantex);
            this.Controls.Add(this.verginotex);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "musterikayit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Müşteri Kayıt";
            this.Load += new EventHandler(this.musterikayit_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}

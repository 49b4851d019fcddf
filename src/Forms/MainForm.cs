/*
 * Builds a tabbed Windows Forms front end over a SQLite database of staff, duty types, duties,
 * leave and medical reports, with more pages for CSV and PDF output, statistics and settings. The
 * constructor calls DatabaseHelper.Initialize to create the database, lays out each page with the
 * small factory helpers, wires each button to a public method, and ends with ReloadAll. Each
 * public save or delete method writes through DatabaseHelper or a service and then calls
 * ReloadAll, so after a change every grid, list, the calendar and the settings grid are rebuilt
 * from the database. The form's fields hold the input controls and the little state the handlers
 * share: the calendar month and the last statistics result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NobetTakipSistemi.Controls;
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;

namespace NobetTakipSistemi.Forms
{
    /// <summary>
    /// The main window: one page per job. Each button's work is in a public method; one that can
    /// refuse returns the message to show (null when all went well). The click handlers alone show dialogs.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Holds every page; the Takvim page is added first, so it is the page shown at start.
        /// </summary>
        private TabControl tabs = new TabControl { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 10) };
        private CalendarControl calendar;
        /// <summary>
        /// Month the calendar loads on every ReloadAll; it starts at the current month and moves to
        /// the start date of each duty GorevAta saves.
        /// </summary>
        private DateTime takvimAyi = DateTime.Now;

        /// <summary>
        /// Each grid comes from Grid(), so it is read-only, selects one full row at a time and
        /// fills the space its page gives it.
        /// </summary>
        private DataGridView dgvPersonel = Grid(), dgvTur = Grid(), dgvGorev = Grid(), dgvIzin = Grid(), dgvRapor = Grid(), dgvIstatistik = Grid(), dgvDagilim = Grid();
        private TextBox txtAdSoyad = Box(), txtSicil = Box(), txtBirim = Box(), txtTelefon = Box(), txtNotlar = Box();
        private CheckBox chkAktif = Check("Aktif", true);
        /// <summary>
        /// Read-only, so the colour code is set only by RENK SEÇ or by clicking a row in the type
        /// grid.
        /// </summary>
        private TextBox txtGorevAdi = Box(), txtTurAciklama = Box(), txtRenk = new TextBox { Width = 100, ReadOnly = true };

        private ComboBox cmbPersonel = Combo(), cmbTur = Combo(), cmbVekil = Combo();
        private DateTimePicker dtpBaslangic = Date(), dtpBitis = Date();
        private TextBox txtAciklama = Box();
        private CheckBox chkResmiTatil = Check("Resmi Tatil");
        /// <summary>
        /// The top margin lowers the label to the level of the inputs under their captions; its
        /// text is set by the cmbPersonel handler.
        /// </summary>
        private Label lblYogunluk = new Label { AutoSize = true, Margin = new Padding(3, 27, 3, 3), Font = new Font("Segoe UI", 10, FontStyle.Bold) };

        private ComboBox cmbIzinPersonel = Combo(), cmbIzinTuru = Combo(), cmbRaporPersonel = Combo();
        private DateTimePicker dtpIzinBaslangic = Date(), dtpIzinBitis = Date(), dtpIzinDonus = Date();
        private DateTimePicker dtpRaporBaslangic = Date(), dtpRaporBitis = Date(), dtpRaporDonus = Date();
        private TextBox txtIzinAciklama = Box();
        private CheckBox chkDoktorRaporu = Check("Doktor Raporu Var");

        private DateTimePicker dtpCiktiBaslangic = Date(), dtpCiktiBitis = Date(), dtpIstBaslangic = Date(), dtpIstBitis = Date();
        private CheckedListBox clbPersonel = new CheckedListBox { Width = 250, Height = 200, CheckOnClick = true };
        private CheckedListBox clbTur = new CheckedListBox { Width = 250, Height = 200, CheckOnClick = true };
        /// <summary>
        /// Result of the last SORGULA, kept so the EXCEL button exports the same list the grid
        /// shows; it is empty until the first query.
        /// </summary>
        private List<PersonelIstatistik> istatistikler = new List<PersonelIstatistik>();

        private PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };
        /// <summary>
        /// ReloadAll replaces this with a new instance loaded from storage, so edits left unsaved
        /// in the property grid are lost after any other change.
        /// </summary>
        private AppSettings settings = new AppSettings();

        public MainForm()
        {
            this.Text = "Nöbet Takip Sistemi";
            this.Width = 1400;
            this.Height = 900;
            this.StartPosition = FormStartPosition.CenterScreen;

            // Must run before any page is built, because ReloadAll at the end of the constructor
            // reads every table.
            DatabaseHelper.Initialize();

            calendar = new CalendarControl();
            var takvim = new TabPage("Takvim");
            takvim.Controls.Add(calendar);
            tabs.TabPages.Add(takvim);

            AddPage("Personel", dgvPersonel,
                Field("Ad Soyad", txtAdSoyad), Field("Sicil", txtSicil), Field("Birim", txtBirim), Field("Telefon", txtTelefon), Field("Notlar", txtNotlar), chkAktif,
                Btn("EKLE", (s, e) => Bildir(PersonelKaydet(PersonelAlanlari(0)))),
                Btn("GÜNCELLE", (s, e) => { if (Secili(dgvPersonel, out int id)) Bildir(PersonelKaydet(PersonelAlanlari(id))); }),
                Btn("SİL", (s, e) => { if (Secili(dgvPersonel, out int id)) Bildir(Sil("Kullanicilar", id)); }));
            // Copies the clicked row into the inputs so GÜNCELLE can edit it; the row is a
            // DataRowView because ReloadAll binds the grid to a DataTable.
            dgvPersonel.CellClick += (s, e) =>
            {
                // A click with no bound row, such as on an empty grid, leaves the inputs as they
                // are.
                if (!(dgvPersonel.CurrentRow?.DataBoundItem is DataRowView r)) return;
                txtAdSoyad.Text = r["AdSoyad"].ToString();
                txtSicil.Text = r["Sicil"].ToString();
                txtBirim.Text = r["Birim"].ToString();
                txtTelefon.Text = r["Telefon"].ToString();
                txtNotlar.Text = r["Notlar"].ToString();
                // PersonelKaydet stores Aktif as 1 or 0, so only the text "1" checks the box.
                chkAktif.Checked = r["Aktif"].ToString() == "1";
            };

            AddPage("Görev Türleri", dgvTur,
                Field("Görev Adı", txtGorevAdi), Field("Açıklama", txtTurAciklama), Field("Renk Kodu", txtRenk),
                Btn("RENK SEÇ", (s, e) =>
                {
                    using var dlg = new ColorDialog();
                    // Each channel is written as two upper-case hex digits, so R=255, G=0, B=0
                    // becomes "#FF0000".
                    if (dlg.ShowDialog(this) == DialogResult.OK) txtRenk.Text = $"#{dlg.Color.R:X2}{dlg.Color.G:X2}{dlg.Color.B:X2}";
                }),
                Btn("EKLE", (s, e) => Bildir(GorevTuruKaydet(GorevTuruAlanlari(0)))),
                Btn("GÜNCELLE", (s, e) => { if (Secili(dgvTur, out int id)) Bildir(GorevTuruKaydet(GorevTuruAlanlari(id))); }),
                Btn("SİL", (s, e) => { if (Secili(dgvTur, out int id)) Bildir(Sil("GorevTurleri", id)); }));
            dgvTur.CellClick += (s, e) =>
            {
                if (!(dgvTur.CurrentRow?.DataBoundItem is DataRowView r)) return;
                txtGorevAdi.Text = r["GorevAdi"].ToString();
                txtTurAciklama.Text = r["Aciklama"].ToString();
                txtRenk.Text = r["RenkKodu"].ToString();
            };

            // Shows the chosen person's density for the last 30 days with no decimals, or clears
            // the label when nothing is chosen; the SelectedIndex reset in ReloadAll also fires
            // this handler.
            cmbPersonel.SelectedIndexChanged += (s, e) =>
                lblYogunluk.Text = cmbPersonel.SelectedItem is Personel p ? $"Son 30 gün yoğunluk: %{IstatistikService.CalculateDensity(p.Id):0}" : "";
            AddPage("Görev Ata", dgvGorev,
                Field("Personel", cmbPersonel), Field("Görev Türü", cmbTur), Field("Başlangıç", dtpBaslangic), Field("Bitiş", dtpBitis),
                Field("Açıklama", txtAciklama), Field("Vekil", cmbVekil), chkResmiTatil,
                Btn("KAYDET", (s, e) =>
                {
                    // ReloadAll fills both lists with typed objects; with an empty list
                    // SelectedItem is null and the save is refused before a duty is built.
                    if (!(cmbPersonel.SelectedItem is Personel p) || !(cmbTur.SelectedItem is GorevTuru t)) { Bildir("Personel ve görev türü seçiniz."); return; }
                    // The first entry of cmbVekil is an empty string, so "as Personel" gives a
                    // null proxy for it; ResmiTatil is stored as 1 or 0.
                    Bildir(GorevAta(new Gorev
                    {
                        KullaniciId = p.Id,
                        GorevTuruId = t.Id,
                        BaslangicTarihi = dtpBaslangic.Value,
                        BitisTarihi = dtpBitis.Value,
                        Aciklama = txtAciklama.Text,
                        YerineGorevlendirilenId = (cmbVekil.SelectedItem as Personel)?.Id,
                        ResmiTatil = chkResmiTatil.Checked ? 1 : 0
                    }));
                }),
                lblYogunluk,
                Btn("SİL", (s, e) => { if (Secili(dgvGorev, out int id)) Bildir(Sil("Gorevler", id)); }),
                Btn("İZİN KULLANILDI", (s, e) =>
                {
                    // When no row is chosen, Secili has already shown its prompt.
                    if (!Secili(dgvGorev, out int id)) return;
                    using var dlg = new DateSelectionForm("İzin Kullanıldı", "Görev karşılığı iznin kullanıldığı tarihi seçiniz:");
                    // Cancelling the date dialog leaves the duty unchanged.
                    if (dlg.ShowDialog(this) == DialogResult.OK) IzinKullanildi(id, dlg.SelectedDate);
                }));

            // The leave type is saved as the combo's text, so these four words are the values the
            // Izinler table receives from this page.
            cmbIzinTuru.Items.AddRange(new object[] { "Yıllık", "Hastalık", "Mazeret", "Ücretsiz" });
            // Preselected so every leave saved here has a type.
            cmbIzinTuru.SelectedIndex = 0;
            AddPage("İzinler", dgvIzin,
                Field("Personel", cmbIzinPersonel), Field("Başlangıç", dtpIzinBaslangic), Field("Bitiş", dtpIzinBitis), Field("Dönüş", dtpIzinDonus),
                Field("İzin Türü", cmbIzinTuru), Field("Açıklama", txtIzinAciklama),
                Btn("EKLE", (s, e) =>
                {
                    if (!(cmbIzinPersonel.SelectedItem is Personel p)) { Bildir("Personel seçiniz."); return; }
                    // IzinKaydet returns nothing, so a successful save shows no message and the
                    // new row simply appears after the reload.
                    IzinKaydet(new Izin { KullaniciId = p.Id, BaslangicTarihi = dtpIzinBaslangic.Value, BitisTarihi = dtpIzinBitis.Value, DonusTarihi = dtpIzinDonus.Value, IzinTuru = cmbIzinTuru.Text, Aciklama = txtIzinAciklama.Text });
                }),
                Btn("SİL", (s, e) => { if (Secili(dgvIzin, out int id)) Bildir(Sil("Izinler", id)); }));

            AddPage("Raporlar", dgvRapor,
                Field("Personel", cmbRaporPersonel), Field("Başlangıç", dtpRaporBaslangic), Field("Bitiş", dtpRaporBitis), Field("Dönüş", dtpRaporDonus), chkDoktorRaporu,
                Btn("EKLE", (s, e) =>
                {
                    if (!(cmbRaporPersonel.SelectedItem is Personel p)) { Bildir("Personel seçiniz."); return; }
                    // As with leave, a successful save shows no message; ReloadAll puts the new
                    // row in the grid.
                    RaporKaydet(new Rapor { KullaniciId = p.Id, Baslangic = dtpRaporBaslangic.Value, Bitis = dtpRaporBitis.Value, Donus = dtpRaporDonus.Value, DoktorRaporuVarMi = chkDoktorRaporu.Checked });
                }),
                Btn("SİL", (s, e) => { if (Secili(dgvRapor, out int id)) Bildir(Sil("Raporlar", id)); }));

            // No grid: this page holds only the date range and the two checked lists that both
            // exports read.
            AddPage("Çıktılar", null,
                Field("Başlangıç", dtpCiktiBaslangic), Field("Bitiş", dtpCiktiBitis), Field("Personel", clbPersonel), Field("Görev Türleri", clbTur),
                Btn("EXCEL'E AKTAR", (s, e) =>
                {
                    // Ids of the checked people; an empty list stops the export before the file
                    // dialog opens.
                    var personelIds = Secilenler(clbPersonel);
                    if (personelIds.Count == 0) { Bildir("En az bir personel seçiniz."); return; }
                    // DosyaSec returns null on cancel, so the pattern skips the export.
                    if (DosyaSec(new SaveFileDialog { Filter = "CSV Dosyası (*.csv)|*.csv", FileName = "GorevCizelgesi.csv" }) is string path)
                    {
                        // The duty type Ids are passed as checked, which can be an empty list.
                        ExcelService.ExportToExcel(path, dtpCiktiBaslangic.Value, dtpCiktiBitis.Value, personelIds, Secilenler(clbTur));
                        Bildir("Çizelge kaydedildi.");
                    }
                }),
                Btn("PDF ARZ NOTU", (s, e) =>
                {
                    if (DosyaSec(new SaveFileDialog { Filter = "PDF Dosyası (*.pdf)|*.pdf", FileName = "ArzNotu.pdf" }) is string path)
                    {
                        // Uses the same range and checked lists as the CSV export, read at the
                        // moment of the click.
                        PdfService.GenerateArzNotu(path, dtpCiktiBaslangic.Value, dtpCiktiBitis.Value, Secilenler(clbPersonel), Secilenler(clbTur));
                        Bildir("Arz notu kaydedildi.");
                    }
                }));

            // Docked to the right and added to the page after AddPage returns, so the distribution
            // grid sits beside the statistics grid.
            dgvDagilim.Dock = DockStyle.Right;
            dgvDagilim.Width = 350;
            AddPage("İstatistik", dgvIstatistik,
                Field("Başlangıç", dtpIstBaslangic), Field("Bitiş", dtpIstBitis),
                Btn("SORGULA", (s, e) =>
                {
                    // Kept in the field as well as bound, so EXCEL exports this same list.
                    istatistikler = IstatistikService.GetPersonelIstatistikleri(dtpIstBaslangic.Value, dtpIstBitis.Value);
                    dgvIstatistik.DataSource = istatistikler;
                    // The dictionary is projected to objects with two properties so the grid's
                    // columns are named Gorev and Sayi rather than Key and Value.
                    dgvDagilim.DataSource = IstatistikService.GetGorevDagilimi().Select(x => new { Gorev = x.Key, Sayi = x.Value }).ToList();
                }),
                Btn("EXCEL", (s, e) =>
                {
                    if (DosyaSec(new SaveFileDialog { Filter = "CSV Dosyası (*.csv)|*.csv", FileName = "Istatistik.csv" }) is string path)
                    {
                        // Exports the list from the last SORGULA; before any query it is empty.
                        ExcelService.ExportIstatistikToExcel(path, istatistikler);
                        Bildir("İstatistik kaydedildi.");
                    }
                })).Controls.Add(dgvDagilim);

            // The property grid edits the settings object ReloadAll loads; KAYDET saves that
            // object as it stands.
            AddPage("Ayarlar", propertyGrid,
                Btn("KAYDET", (s, e) => { settings.Save(); Bildir("Ayarlar kaydedildi."); }),
                Btn("YEDEK AL", (s, e) =>
                {
                    // The suggested file name carries today's date as yyyyMMdd.
                    if (DosyaSec(new SaveFileDialog { Filter = "Veritabanı (*.db)|*.db", FileName = $"NobetTakip_{DateTime.Now:yyyyMMdd}.db" }) is string path)
                    {
                        BackupService.CreateBackup(path);
                        Bildir("Yedek alındı.");
                    }
                }),
                Btn("YEDEK YÜKLE", (s, e) =>
                {
                    if (DosyaSec(new OpenFileDialog { Filter = "Veritabanı (*.db)|*.db" }) is string path)
                    {
                        // YedekYukle reloads every page after the restore, so the message comes
                        // after the new data is shown.
                        YedekYukle(path);
                        Bildir("Yedek yüklendi.");
                    }
                }));

            // Added once every page exists, before the first reload and the styling.
            this.Controls.Add(tabs);
            // Fills every grid, list and the calendar for the first time.
            ReloadAll();
            // Runs last, once every page and control is in place.
            UIHelper.ApplyModernStyles(this);
        }

        /// <summary>
        /// Reloads every grid and every list of people and duty types, the calendar and the settings.
        /// </summary>
        public void ReloadAll()
        {
            // Whole tables with all columns, so the CellClick handlers can read each field by its
            // column name.
            dgvPersonel.DataSource = DatabaseHelper.GetTable("SELECT * FROM Kullanicilar");
            dgvTur.DataSource = DatabaseHelper.GetTable("SELECT * FROM GorevTurleri");
            // LEFT JOINs keep a duty listed even when a joined name is missing; the newest start
            // comes first.
            dgvGorev.DataSource = DatabaseHelper.GetTable(@"
            SELECT g.Id, k.AdSoyad as Personel, v.AdSoyad as Vekil, gt.GorevAdi as Gorev, g.BaslangicTarihi, g.BitisTarihi, g.Aciklama,
                   g.ResmiTatil, g.IzinKullanildi, g.IzinKullanilanTarih
            FROM Gorevler g
            LEFT JOIN Kullanicilar k ON g.KullaniciId = k.Id
            LEFT JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
            LEFT JOIN Kullanicilar v ON g.YerineGorevlendirilenId = v.Id
            ORDER BY g.BaslangicTarihi DESC");
            dgvIzin.DataSource = DatabaseHelper.GetTable(@"
            SELECT i.Id, k.AdSoyad as Personel, i.BaslangicTarihi, i.BitisTarihi, i.DonusTarihi, i.IzinTuru, i.Aciklama
            FROM Izinler i LEFT JOIN Kullanicilar k ON i.KullaniciId = k.Id ORDER BY i.BaslangicTarihi DESC");
            dgvRapor.DataSource = DatabaseHelper.GetTable(@"
            SELECT r.Id, k.AdSoyad as Personel, r.Baslangic, r.Bitis, r.Donus, r.DoktorRaporuVarMi
            FROM Raporlar r LEFT JOIN Kullanicilar k ON r.KullaniciId = k.Id ORDER BY r.Baslangic DESC");
            // After a change no row stays chosen, so GÜNCELLE and SİL act only on a row the user clicks next.
            foreach (var grid in new[] { dgvPersonel, dgvTur, dgvGorev, dgvIzin, dgvRapor }) grid.CurrentCell = null;

            // Only active people are offered for new entries, ordered by name, while the Personel
            // grid above lists everyone.
            var personel = DatabaseHelper.GetTable("SELECT Id, AdSoyad FROM Kullanicilar WHERE Aktif = 1 ORDER BY AdSoyad").Rows.Cast<DataRow>()
                .Select(r => new Personel { Id = Convert.ToInt32(r["Id"]), AdSoyad = r["AdSoyad"].ToString()! }).ToList();
            var turler = DatabaseHelper.GetTable("SELECT Id, GorevAdi FROM GorevTurleri ORDER BY GorevAdi").Rows.Cast<DataRow>()
                .Select(r => new GorevTuru { Id = Convert.ToInt32(r["Id"]), GorevAdi = r["GorevAdi"].ToString()! }).ToList();
            // Every list gets the same Personel objects; Fill clears first, so choices and checks
            // made before a reload are lost.
            foreach (var cmb in new[] { cmbPersonel, cmbIzinPersonel, cmbRaporPersonel }) Fill(cmb.Items, personel);
            // The leading empty string lets a duty be saved with no proxy.
            Fill(cmbVekil.Items, new object[] { "" }.Concat(personel));
            Fill(cmbTur.Items, turler);
            Fill(clbPersonel.Items, personel);
            Fill(clbTur.Items, turler);
            // Clearing the items drops the selection, so the first entry is picked again; for
            // cmbVekil that is the empty, no-proxy entry.
            foreach (var cmb in new[] { cmbPersonel, cmbIzinPersonel, cmbRaporPersonel, cmbVekil, cmbTur })
                if (cmb.Items.Count > 0) cmb.SelectedIndex = 0;

            calendar.LoadMonth(takvimAyi);
            settings = new AppSettings();
            settings.Load();
            propertyGrid.SelectedObject = settings;
        }

        /// <summary>
        /// Id 0 inserts a new person and any other Id updates that row; returns the refusal for a
        /// blank name, otherwise null after the reload.
        /// </summary>
        public string? PersonelKaydet(Personel p)
        {
            if (string.IsNullOrWhiteSpace(p.AdSoyad)) return "Ad Soyad boş bırakılamaz.";
            // The name is trimmed, blank optional fields go in as NULL through Deger, and Aktif is
            // written as 1 or 0.
            DatabaseHelper.Execute(p.Id == 0
                ? "INSERT INTO Kullanicilar (AdSoyad, Sicil, Birim, Telefon, Notlar, Aktif) VALUES (@ad, @sicil, @birim, @tel, @not, @aktif)"
                : "UPDATE Kullanicilar SET AdSoyad = @ad, Sicil = @sicil, Birim = @birim, Telefon = @tel, Notlar = @not, Aktif = @aktif WHERE Id = @id",
                new SQLiteParameter("@ad", p.AdSoyad.Trim()), new SQLiteParameter("@sicil", Deger(p.Sicil)), new SQLiteParameter("@birim", Deger(p.Birim)),
                new SQLiteParameter("@tel", Deger(p.Telefon)), new SQLiteParameter("@not", Deger(p.Notlar)), new SQLiteParameter("@aktif", p.Aktif ? 1 : 0),
                new SQLiteParameter("@id", p.Id));
            ReloadAll();
            return null;
        }

        /// <summary>
        /// Same insert-or-update rule as PersonelKaydet, keyed on Id 0; a blank colour code is
        /// stored as NULL.
        /// </summary>
        public string? GorevTuruKaydet(GorevTuru t)
        {
            if (string.IsNullOrWhiteSpace(t.GorevAdi)) return "Görev adı boş bırakılamaz.";
            DatabaseHelper.Execute(t.Id == 0
                ? "INSERT INTO GorevTurleri (GorevAdi, Aciklama, RenkKodu) VALUES (@ad, @aciklama, @renk)"
                : "UPDATE GorevTurleri SET GorevAdi = @ad, Aciklama = @aciklama, RenkKodu = @renk WHERE Id = @id",
                new SQLiteParameter("@ad", t.GorevAdi.Trim()), new SQLiteParameter("@aciklama", Deger(t.Aciklama)),
                new SQLiteParameter("@renk", Deger(t.RenkKodu)), new SQLiteParameter("@id", t.Id));
            ReloadAll();
            return null;
        }

        /// <summary>
        /// Dates are written as yyyy-MM-dd text, so the time of day the pickers hold is dropped;
        /// the type is stored as given.
        /// </summary>
        public void IzinKaydet(Izin i)
        {
            DatabaseHelper.Execute("INSERT INTO Izinler (KullaniciId, BaslangicTarihi, BitisTarihi, DonusTarihi, IzinTuru, Aciklama) VALUES (@k, @b, @bt, @d, @tur, @a)",
                new SQLiteParameter("@k", i.KullaniciId), new SQLiteParameter("@b", i.BaslangicTarihi.ToString("yyyy-MM-dd")),
                new SQLiteParameter("@bt", i.BitisTarihi.ToString("yyyy-MM-dd")), new SQLiteParameter("@d", i.DonusTarihi.ToString("yyyy-MM-dd")),
                new SQLiteParameter("@tur", i.IzinTuru), new SQLiteParameter("@a", Deger(i.Aciklama)));
            ReloadAll();
        }

        /// <summary>
        /// Uses the same date format as IzinKaydet and stores the doctor's report flag as 1 or 0.
        /// </summary>
        public void RaporKaydet(Rapor r)
        {
            DatabaseHelper.Execute("INSERT INTO Raporlar (KullaniciId, Baslangic, Bitis, Donus, DoktorRaporuVarMi) VALUES (@k, @b, @bt, @d, @dr)",
                new SQLiteParameter("@k", r.KullaniciId), new SQLiteParameter("@b", r.Baslangic.ToString("yyyy-MM-dd")),
                new SQLiteParameter("@bt", r.Bitis.ToString("yyyy-MM-dd")), new SQLiteParameter("@d", r.Donus.ToString("yyyy-MM-dd")),
                new SQLiteParameter("@dr", r.DoktorRaporuVarMi ? 1 : 0));
            ReloadAll();
        }

        /// <summary>
        /// Checks the one who goes (the proxy when there is one) and saves the duty only when
        /// that person is free; returns the conflict otherwise.
        /// </summary>
        public string? GorevAta(Gorev g)
        {
            // Example: KullaniciId 3 with proxy 2 checks person 2 only. CheckConflict gives null
            // when the person is free, otherwise a message that is returned as it is.
            var cakisma = GorevService.CheckConflict(g.YerineGorevlendirilenId ?? g.KullaniciId, g.BaslangicTarihi, g.BitisTarihi);
            if (cakisma != null) return cakisma;
            GorevService.SaveGorev(g);
            // Moves the calendar to the month of the new duty, so the reload shows it.
            takvimAyi = g.BaslangicTarihi;
            ReloadAll();
            return null;
        }

        /// <summary>
        /// Marks a single duty's leave as used and stores the chosen date as yyyy-MM-dd; other
        /// duties keep their values.
        /// </summary>
        public void IzinKullanildi(int gorevId, DateTime tarih)
        {
            DatabaseHelper.Execute("UPDATE Gorevler SET IzinKullanildi = 1, IzinKullanilanTarih = @t WHERE Id = @id",
                new SQLiteParameter("@t", tarih.ToString("yyyy-MM-dd")), new SQLiteParameter("@id", gorevId));
            ReloadAll();
        }

        /// <param name="tablo">One of the program's own table names, never user input.</param>
        /// <returns>The refusal when the schema's foreign keys still point at the row (a person or type with duties), else null.</returns>
        public string? Sil(string tablo, int id)
        {
            // Only constraint failures become the message; any other SQLite error propagates, and
            // a failed delete skips ReloadAll.
            try { DatabaseHelper.Execute($"DELETE FROM {tablo} WHERE Id = @id", new SQLiteParameter("@id", id)); }
            catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.Constraint) { return "Bu kayda bağlı başka kayıtlar olduğu için silinemez."; }
            ReloadAll();
            return null;
        }

        public void YedekYukle(string path)
        {
            // The reload afterwards rebuilds every page from the restored data.
            BackupService.RestoreBackup(path);
            ReloadAll();
        }

        /// <summary>
        /// Reads the Personel page's inputs; Id 0 makes PersonelKaydet insert.
        /// </summary>
        private Personel PersonelAlanlari(int id) => new Personel
        {
            Id = id, AdSoyad = txtAdSoyad.Text, Sicil = txtSicil.Text, Birim = txtBirim.Text, Telefon = txtTelefon.Text, Notlar = txtNotlar.Text, Aktif = chkAktif.Checked
        };

        /// <summary>
        /// Reads the duty type page's inputs the same way, including the colour code from the
        /// read-only box.
        /// </summary>
        private GorevTuru GorevTuruAlanlari(int id) => new GorevTuru { Id = id, GorevAdi = txtGorevAdi.Text, Aciklama = txtTurAciklama.Text, RenkKodu = txtRenk.Text };

        /// <summary>
        /// Puts the inputs in a wrapping panel at the top and the optional fill control below it,
        /// then returns the page so a caller can add more controls.
        /// </summary>
        private TabPage AddPage(string title, Control? fill, params Control[] inputs)
        {
            var page = new TabPage(title);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.AddRange(inputs);
            // The fill control is added before the top panel, so docking gives the panel its
            // height at the top and the fill control the rest of the page.
            if (fill != null) page.Controls.Add(fill);
            page.Controls.Add(panel);
            tabs.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// Stacks a caption above its control in a panel that grows to fit both.
        /// </summary>
        private static Control Field(string text, Control c)
        {
            var p = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
            p.Controls.Add(new Label { Text = text, AutoSize = true });
            p.Controls.Add(c);
            return p;
        }

        private static Button Btn(string text, EventHandler click)
        {
            // The top margin lowers the button to the level of the inputs that sit under captions.
            var btn = new Button { Text = text, AutoSize = true, Height = 35, Margin = new Padding(3, 20, 3, 3), BackColor = UIHelper.PrimaryColor };
            btn.Click += click;
            return btn;
        }

        private static DataGridView Grid() => new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, MultiSelect = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };

        private static TextBox Box() => new TextBox { Width = 160 };
        /// <summary>
        /// DropDownList lets the user pick only listed objects, never type text, which the "is
        /// Personel" checks rely on.
        /// </summary>
        private static ComboBox Combo() => new ComboBox { Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private static DateTimePicker Date() => new DateTimePicker { Width = 130, Format = DateTimePickerFormat.Short };
        /// <summary>
        /// The same top margin as the buttons lines the box up with the captioned inputs.
        /// </summary>
        private static CheckBox Check(string text, bool isChecked = false) => new CheckBox { Text = text, Checked = isChecked, AutoSize = true, Margin = new Padding(3, 25, 3, 3) };

        /// <summary>
        /// Clears, then adds each value; it serves combo boxes and checked lists alike through
        /// their IList item collections.
        /// </summary>
        private static void Fill(IList items, IEnumerable<object> values)
        {
            items.Clear();
            foreach (var v in values) items.Add(v);
        }

        /// <summary>
        /// A blank optional field is stored as NULL, as the sample rows have it, so the outputs show "-" for it.
        /// </summary>
        private static string? Deger(string? s) => string.IsNullOrWhiteSpace(s) ? null : s!.Trim();

        /// <summary>
        /// Items are Personel or GorevTuru objects, as ReloadAll fills them; with nothing checked
        /// the list is empty.
        /// </summary>
        private static List<int> Secilenler(CheckedListBox clb) =>
            clb.CheckedItems.Cast<object>().Select(o => o is Personel p ? p.Id : ((GorevTuru)o).Id).ToList();

        private bool Secili(DataGridView grid, out int id)
        {
            // No bound row gives Id 0, which counts as no choice and shows the prompt.
            id = grid.CurrentRow?.DataBoundItem is DataRowView r ? Convert.ToInt32(r["Id"]) : 0;
            if (id == 0) Bildir("Lütfen listeden bir kayıt seçiniz.");
            return id != 0;
        }

        private string? DosyaSec(FileDialog dlg)
        {
            // The using disposes the dialog; cancel gives null.
            using (dlg) return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
        }

        private void Bildir(string? mesaj)
        {
            // Null means success or nothing to say, so no box appears.
            if (mesaj != null) MessageBox.Show(mesaj, "Nöbet Takip Sistemi", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

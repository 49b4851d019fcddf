/*
 * Covers the outputs: the CSV duty chart and statistics export, the PDF note read back through the
 * pdftotext tool, the settings round trip, and restoring a backup into a running form. The helper
 * below saves duties straight through GorevService, so no clash check runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;
using Xunit;

namespace NobetTakipSistemi.Tests
{
    public class OutputTests
    {
        /// <summary>
        /// A Monday, so AddDays(1) is a Tuesday and AddDays(5) a Saturday, which the weekday split
        /// relies on.
        /// </summary>
        private static readonly DateTime Pazartesi = new DateTime(2026, 6, 1);

        /// <summary>
        /// Saves a one-day duty for a person and type, with an optional proxy.
        /// </summary>
        private static void Gorev(int kisi, int tur, DateTime gun, int? vekil = null) =>
            GorevService.SaveGorev(new Gorev { KullaniciId = kisi, GorevTuruId = tur, BaslangicTarihi = gun, BitisTarihi = gun, YerineGorevlendirilenId = vekil });

        [Fact]
        public void Excel_chart_lists_the_chosen_duties_with_who_went_and_nothing_of_an_unchosen_type()
        {
            using var form = TestDb.NewForm();
            Gorev(1, 1, Pazartesi);
            Gorev(1, 1, Pazartesi.AddDays(1), vekil: 2);
            Gorev(2, 1, Pazartesi.AddDays(2), vekil: 3);
            var path = Path.GetTempFileName();

            ExcelService.ExportToExcel(path, Pazartesi, Pazartesi.AddDays(6), new List<int> { 1, 2 }, new List<int> { 1 });
            // Keeps lines with eight semicolon fields, drops the header, and joins main person,
            // proxy ("-" when none) and status.
            var rows = File.ReadAllLines(path).Select(l => l.Split(';')).Where(f => f.Length == 8).Skip(1).Select(f => $"{f[1]}/{f[4]}/{f[7]}");
            Assert.Equal(new[] { "Ahmet Yılmaz/-/Asıl Gitti", "Ahmet Yılmaz/Mehmet Demir/Vekaleten Gitti", "Mehmet Demir/Ayşe Kaya/Başkası Gitti (Vekalet)" }, rows);

            // Type 2 has no duties in this range.
            ExcelService.ExportToExcel(path, Pazartesi, Pazartesi.AddDays(6), new List<int> { 1, 2 }, new List<int> { 2 });
            var lines = File.ReadAllLines(path);
            // With no rows the column header is followed by an empty line, and the signature line
            // still ends the file.
            Assert.StartsWith("Tarih;Asıl Personel", lines[3]);
            Assert.Equal("", lines[4]);
            Assert.Equal(";;;;İmza", lines.Last());
        }

        [Fact]
        public void Pdf_arz_notu_is_written_and_readable()
        {
            using var form = TestDb.NewForm();
            Gorev(1, 1, Pazartesi, vekil: 2);
            var path = Path.GetTempFileName();

            PdfService.GenerateArzNotu(path, Pazartesi, Pazartesi.AddDays(6), new List<int> { 1 }, new List<int> { 1 });
            // Reads the page count with iTextSharp, then the text with pdftotext, which must be
            // found on the PATH.
            Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(path).NumberOfPages);
            using var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{path}\" -") { RedirectStandardOutput = true, UseShellExecute = false })!;
            // Lines are trimmed and blank ones dropped, so the first line is the heading and
            // lines[3] the first duty row.
            var lines = pdftotext.StandardOutput.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l != "").ToList();
            Assert.Equal("T.C. ÖRNEK KURUM MÜDÜRLÜĞÜ", lines[0]);
            // " +" accepts the run of spaces -layout puts between columns.
            Assert.Matches("Ahmet Yılmaz +Gece Nöbeti +2026-06-01 +2026-06-01 +Mehmet Demir", lines[3]);
            Assert.Equal("Makam Oluruna arz ederim.", lines.Last());
        }

        [Fact]
        public void Statistics_split_weekdays_from_weekends_count_a_proxy_duty_for_the_proxy_and_export()
        {
            using var form = TestDb.NewForm();
            Gorev(1, 1, Pazartesi);
            Gorev(1, 1, Pazartesi.AddDays(5));
            Gorev(2, 2, Pazartesi.AddDays(1), vekil: 3);

            // Person 1 has duties on Monday and Saturday; person 2 has Tuesday, done by proxy 3.
            var stats = IstatistikService.GetPersonelIstatistikleri(Pazartesi, Pazartesi.AddDays(6));
            // Person 1 gets two, one weekday and one weekend; the proxy duty counts for person 3
            // and nothing for person 2. Sorting makes the check ignore the returned order.
            Assert.Equal(new[] { "Ahmet Yılmaz 2 1 1", "Ayşe Kaya 1 1 0", "Mehmet Demir 0 0 0" },
                stats.Select(s => $"{s.AdSoyad} {s.Toplam} {s.HaftaIci} {s.HaftaSonu}").OrderBy(s => s));
            // Counts duties per type name: two of type 1 and one of type 2.
            Assert.Equal(new Dictionary<string, int> { ["Gece Nöbeti"] = 2, ["Gündüz Nöbeti"] = 1 }, IstatistikService.GetGorevDagilimi());

            var path = Path.GetTempFileName();
            ExcelService.ExportIstatistikToExcel(path, stats);
            // The row holds the name, an empty field, then total, weekday and weekend counts.
            Assert.Contains("Ahmet Yılmaz;;2;1;1", File.ReadAllLines(path));
        }

        [Fact]
        public void Saved_settings_load_back()
        {
            using var form = TestDb.NewForm();
            // Saved by one instance and read back by a new one.
            new AppSettings { KurumAdi = "Deneme Kurumu", ArzMetni = "Olurlarınıza arz ederim." }.Save();
            var settings = new AppSettings();
            settings.Load();
            Assert.Equal("Deneme Kurumu", settings.KurumAdi);
            Assert.Equal("Olurlarınıza arz ederim.", settings.ArzMetni);
        }

        [Fact]
        public void Restoring_a_backup_brings_its_data_back_to_every_page()
        {
            using var form = TestDb.NewForm();
            form.GorevAta(new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = Pazartesi, BitisTarihi = Pazartesi });
            var path = Path.GetTempFileName();
            BackupService.CreateBackup(path);
            form.GorevAta(new Gorev { KullaniciId = 2, GorevTuruId = 1, BaslangicTarihi = Pazartesi, BitisTarihi = Pazartesi });
            // Both changes come after the backup, so the restore must remove them.
            form.PersonelKaydet(new Personel { AdSoyad = "Zeynep Ak" });

            form.YedekYukle(path);
            Assert.Single(GorevService.GetGorevler());
            // Collects the DataTables bound to the form's grids after the restore's reload.
            var tables = TestDb.Descendants(form).OfType<DataGridView>().Select(g => g.DataSource).OfType<DataTable>().ToList();
            // The duty grid is the only one with IzinKullanilanTarih, and it shows one duty again.
            Assert.Equal(1, tables.Single(t => t.Columns.Contains("IzinKullanilanTarih")).Rows.Count);
            // Only the Personel grid has an AdSoyad column, since the other queries rename it;
            // three rows mean the added person is gone.
            Assert.Equal(3, tables.Single(t => t.Columns.Contains("AdSoyad")).Rows.Count);
        }
    }
}

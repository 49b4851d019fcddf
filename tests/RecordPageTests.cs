/*
 * Tests drive MainForm's save and delete methods against a new SQLite database per test, then
 * check the stored rows, the form's combo boxes and GorevService.CheckConflict. Save and delete
 * methods return null on success and a non-null message when they refuse. Expected ids follow from
 * the sample data: three personnel put new personnel at Id 4, four duty types put a new type at Id
 * 5, and the first leave or report gets Id 1.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;
using Xunit;

namespace NobetTakipSistemi.Tests
{
    public class RecordPageTests
    {
        /// <summary>
        /// Returns null when no row has the id, which is how deletions are proven. SingleOrDefault
        /// throws if more than one row matches.
        /// </summary>
        private static System.Data.DataRow? Row(string table, int id) =>
            DatabaseHelper.GetTable($"SELECT * FROM {table} WHERE Id = @id", new SQLiteParameter("@id", id)).Rows.Cast<System.Data.DataRow>().SingleOrDefault();

        /// <summary>
        /// Searches every nested control for a ComboBox whose current items hold a Personel with
        /// this id. This shows whether a save refreshed the lists on the open form.
        /// </summary>
        private static bool Offered(Control form, int personelId) =>
            TestDb.Descendants(form).OfType<ComboBox>().Any(c => c.Items.OfType<Personel>().Any(p => p.Id == personelId));

        [Fact]
        public void Personnel_are_added_updated_and_deleted_and_offered_at_once_while_active()
        {
            using var form = TestDb.NewForm();
            Assert.Null(form.PersonelKaydet(new Personel { AdSoyad = "Zeynep Ak", Sicil = "123", Birim = "Operasyon", Telefon = "555", Notlar = "not" }));
            Assert.Equal("Zeynep Ak", Row("Kullanicilar", 4)!["AdSoyad"]);
            Assert.True(Offered(form, 4));

            // Id 4 makes this an update of the row just inserted. Setting Aktif to false is why
            // Offered turns false below.
            Assert.Null(form.PersonelKaydet(new Personel { Id = 4, AdSoyad = "Zeynep Kara", Sicil = "124", Aktif = false }));
            Assert.Equal("Zeynep Kara", Row("Kullanicilar", 4)!["AdSoyad"]);
            Assert.Equal("124", Row("Kullanicilar", 4)!["Sicil"]);
            Assert.False(Offered(form, 4));

            form.Sil("Kullanicilar", 4);
            Assert.Null(Row("Kullanicilar", 4));
        }

        [Fact]
        public void Duty_types_are_added_with_a_colour_updated_and_deleted()
        {
            using var form = TestDb.NewForm();
            Assert.Null(form.GorevTuruKaydet(new GorevTuru { GorevAdi = "Santral", Aciklama = "Telefon", RenkKodu = "#12AB34" }));
            Assert.Equal("#12AB34", Row("GorevTurleri", 5)!["RenkKodu"]);
            Assert.Null(form.GorevTuruKaydet(new GorevTuru { Id = 5, GorevAdi = "Santral Nöbeti", RenkKodu = "#000000" }));
            Assert.Equal("Santral Nöbeti", Row("GorevTurleri", 5)!["GorevAdi"]);
            form.Sil("GorevTurleri", 5);
            Assert.Null(Row("GorevTurleri", 5));
        }

        [Fact]
        public void A_person_or_type_with_a_duty_is_not_deleted_and_the_form_says_why()
        {
            using var form = TestDb.NewForm();
            // Gun is the static date declared further down. This duty for person 1 and type 1 is
            // what makes both deletes refuse.
            GorevService.SaveGorev(new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun });
            Assert.NotNull(form.Sil("Kullanicilar", 1));
            Assert.NotNull(form.Sil("GorevTurleri", 1));
            Assert.NotNull(Row("Kullanicilar", 1));
            Assert.NotNull(Row("GorevTurleri", 1));
        }

        [Fact]
        public void Empty_names_are_refused_and_nothing_is_stored()
        {
            using var form = TestDb.NewForm();
            Assert.NotNull(form.PersonelKaydet(new Personel { AdSoyad = "  " }));
            Assert.NotNull(form.GorevTuruKaydet(new GorevTuru { Id = 1, GorevAdi = "" }));
            // Still three rows, so the whitespace-only name "  " was treated as empty and nothing
            // was inserted.
            Assert.Equal(3, DatabaseHelper.GetTable("SELECT * FROM Kullanicilar").Rows.Count);
            Assert.Equal("Gece Nöbeti", Row("GorevTurleri", 1)!["GorevAdi"]);
        }

        private static readonly DateTime Gun = new DateTime(2026, 5, 4);

        [Fact]
        public void A_recorded_leave_blocks_its_days_until_deleted()
        {
            using var form = TestDb.NewForm();
            form.IzinKaydet(new Izin { KullaniciId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun.AddDays(4), DonusTarihi = Gun.AddDays(7), IzinTuru = "Yıllık" });
            // The leave ends at Gun+4 and the return is Gun+7. Day 4 conflicts and day 5 does not,
            // so the block ends at BitisTarihi, not at DonusTarihi.
            Assert.Equal("Personel bu tarihler arasında İZİNLİ.", GorevService.CheckConflict(1, Gun.AddDays(4), Gun.AddDays(4)));
            Assert.Null(GorevService.CheckConflict(1, Gun.AddDays(5), Gun.AddDays(5)));
            form.Sil("Izinler", 1);
            Assert.Null(GorevService.CheckConflict(1, Gun, Gun));
        }

        [Fact]
        public void A_recorded_sick_report_blocks_its_days_until_deleted()
        {
            using var form = TestDb.NewForm();
            form.RaporKaydet(new Rapor { KullaniciId = 2, Baslangic = Gun, Bitis = Gun.AddDays(1), Donus = Gun.AddDays(2), DoktorRaporuVarMi = true });
            // The report ends at Gun+1, so the Donus day Gun+2 is already free.
            Assert.Equal("Personel bu tarihler arasında RAPORLU.", GorevService.CheckConflict(2, Gun.AddDays(1), Gun.AddDays(1)));
            Assert.Null(GorevService.CheckConflict(2, Gun.AddDays(2), Gun.AddDays(2)));
            form.Sil("Raporlar", 1);
            Assert.Null(GorevService.CheckConflict(2, Gun, Gun));
        }
    }
}

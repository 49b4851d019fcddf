/*
 * Checks that starting the form creates the database with its sample rows and opens on the
 * calendar, that a saved duty shows on each of its days in its type's colour, and that
 * GorevService.GetGorevler fills the proxy only when one was given. The tests use the sample
 * person Ids 1 to 3 and the sample duty type Ids.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NobetTakipSistemi.Controls;
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;
using Xunit;

namespace NobetTakipSistemi.Tests
{
    public class CalendarTests
    {
        [Fact]
        public void Start_creates_the_database_with_sample_data_and_opens_on_the_calendar()
        {
            using var form = TestDb.NewForm();
            // DatabaseHelper.Db is the path of the database file that building the form creates.
            Assert.True(File.Exists(DatabaseHelper.Db));
            Assert.Equal(3, DatabaseHelper.GetTable("SELECT * FROM Kullanicilar").Rows.Count);
            Assert.Equal("Takvim", TestDb.Descendants(form).OfType<TabControl>().Single().TabPages[0].Text);
        }

        [Fact]
        public void A_duty_shows_on_each_day_from_its_start_to_its_end_in_its_type_colour()
        {
            using var form = TestDb.NewForm();
            GorevService.SaveGorev(new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = new DateTime(2026, 3, 10), BitisTarihi = new DateTime(2026, 3, 11), YerineGorevlendirilenId = 2 });
            var calendar = TestDb.Descendants(form).OfType<CalendarControl>().Single();
            calendar.LoadMonth(new DateTime(2026, 3, 1));

            var days = TestDb.Descendants(calendar).OfType<DayBox>().ToList();
            // One DayBox per day of the month, so March gives 31 boxes and days[d - 1] is day d.
            Assert.Equal(31, days.Count);
            foreach (var day in new[] { 10, 11 })
            {
                var ev = TestDb.Descendants(days[day - 1]).OfType<Label>().Single(l => l.Text.StartsWith("Asıl:"));
                // The event label lists the main person, the proxy and the type on separate lines.
                Assert.Equal("Asıl: Ahmet Yılmaz\nVekil: Mehmet Demir\nGörev: Gece Nöbeti", ev.Text);
                Assert.Equal(ColorTranslator.FromHtml("#FF0000"), ev.BackColor);
            }
            // days[11] is the day after the duty ends, so it has no event label.
            Assert.DoesNotContain(TestDb.Descendants(days[11]).OfType<Label>(), l => l.Text.StartsWith("Asıl:"));

            // A type saved without a colour shows in the default blue, not white on white.
            form.GorevTuruKaydet(new GorevTuru { GorevAdi = "Renksiz" });
            // Type Id 5 is the type just saved without a colour, taken as the next Id after the
            // sample types.
            GorevService.SaveGorev(new Gorev { KullaniciId = 3, GorevTuruId = 5, BaslangicTarihi = new DateTime(2026, 3, 20), BitisTarihi = new DateTime(2026, 3, 20) });
            calendar.LoadMonth(new DateTime(2026, 3, 1));
            days = TestDb.Descendants(calendar).OfType<DayBox>().ToList();
            // days[19] is the twentieth, the only day of the colourless duty.
            Assert.Equal(ColorTranslator.FromHtml("#3498db"), TestDb.Descendants(days[19]).OfType<Label>().Single(l => l.Text.StartsWith("Asıl:")).BackColor);

            // Moving to another month disposes the old day boxes.
            calendar.LoadMonth(new DateTime(2026, 4, 1));
            // days still holds the boxes from before the switch, which must now all be disposed.
            Assert.All(days, d => Assert.True(d.IsDisposed));
        }

        [Fact]
        public void GetGorevler_returns_the_proxy_as_Vekil_and_none_without_one()
        {
            using var form = TestDb.NewForm();
            GorevService.SaveGorev(new Gorev { KullaniciId = 1, GorevTuruId = 2, BaslangicTarihi = new DateTime(2026, 3, 1), BitisTarihi = new DateTime(2026, 3, 1) });
            GorevService.SaveGorev(new Gorev { KullaniciId = 2, GorevTuruId = 2, BaslangicTarihi = new DateTime(2026, 3, 2), BitisTarihi = new DateTime(2026, 3, 2), YerineGorevlendirilenId = 3 });

            var gorevler = GorevService.GetGorevler().OrderBy(g => g.BaslangicTarihi).ToList();
            // Ordered by start, the first duty is the one saved without a proxy.
            Assert.Null(gorevler[0].Vekil);
            Assert.Equal("Ahmet Yılmaz", gorevler[0].Personel!.AdSoyad);
            Assert.Equal("Ayşe Kaya", gorevler[1].Vekil!.AdSoyad);
            Assert.Equal("Mehmet Demir", gorevler[1].Personel!.AdSoyad);
        }
    }
}

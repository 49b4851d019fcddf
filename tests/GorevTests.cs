/*
 * Drives the form's public methods against the sample data to check that GorevAta refuses a clash
 * or a person on leave, checks the proxy instead of the person replaced, and that IzinKullanildi
 * and Sil touch only the duty they are given. Each expected message is the text GorevAta returns.
 */
using System;
using System.Linq;
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using NobetTakipSistemi.Services;
using Xunit;

namespace NobetTakipSistemi.Tests
{
    public class GorevTests
    {
        /// <summary>
        /// Shared day; AddDays offsets place every duty and leave relative to it.
        /// </summary>
        private static readonly DateTime Gun = new DateTime(2026, 6, 1);

        [Fact]
        public void A_duty_is_saved_when_the_person_is_free_and_refused_on_a_clash()
        {
            using var form = TestDb.NewForm();
            // Spans Gun and the next day and is marked as a public holiday.
            Assert.Null(form.GorevAta(new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun.AddDays(1), ResmiTatil = 1 }));
            // The second day overlaps the first duty, so the message names that duty's type.
            Assert.Equal("Personel zaten başka bir görevde (Gece Nöbeti).",
                form.GorevAta(new Gorev { KullaniciId = 1, GorevTuruId = 2, BaslangicTarihi = Gun.AddDays(1), BitisTarihi = Gun.AddDays(1) }));
            // Single shows the refused duty was not saved, and ResmiTatil was stored as 1.
            Assert.Equal(1, Convert.ToInt32(DatabaseHelper.GetTable("SELECT ResmiTatil FROM Gorevler").Rows.Cast<System.Data.DataRow>().Single()[0]));
        }

        [Fact]
        public void A_person_on_leave_is_refused_but_goes_through_a_free_proxy()
        {
            using var form = TestDb.NewForm();
            // The leave runs from Gun to nine days later, so day 2 falls inside it.
            form.IzinKaydet(new Izin { KullaniciId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun.AddDays(9), DonusTarihi = Gun.AddDays(10) });
            var gorev = new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = Gun.AddDays(2), BitisTarihi = Gun.AddDays(2) };
            Assert.Equal("Personel bu tarihler arasında İZİNLİ.", form.GorevAta(gorev));

            // With a proxy only person 2 is checked, so the same duty is now saved.
            gorev.YerineGorevlendirilenId = 2;
            Assert.Null(form.GorevAta(gorev));
            Assert.Equal(2, GorevService.GetGorevler().Single().YerineGorevlendirilenId);

            // The proxy is busy that day; a person replaced on a duty is free.
            Assert.Equal("Personel zaten başka bir görevde (Gece Nöbeti).",
                form.GorevAta(new Gorev { KullaniciId = 2, GorevTuruId = 2, BaslangicTarihi = Gun.AddDays(2), BitisTarihi = Gun.AddDays(2) }));
            Assert.Null(form.GorevAta(new Gorev { KullaniciId = 3, GorevTuruId = 2, BaslangicTarihi = Gun.AddDays(5), BitisTarihi = Gun.AddDays(5), YerineGorevlendirilenId = 2 }));
            // Person 3 was replaced on this day, so a second duty for person 3 alone is allowed.
            Assert.Null(form.GorevAta(new Gorev { KullaniciId = 3, GorevTuruId = 1, BaslangicTarihi = Gun.AddDays(5), BitisTarihi = Gun.AddDays(5) }));
        }

        [Fact]
        public void Leave_used_is_stored_on_that_duty_only_and_a_duty_is_deleted()
        {
            using var form = TestDb.NewForm();
            form.GorevAta(new Gorev { KullaniciId = 1, GorevTuruId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun });
            form.GorevAta(new Gorev { KullaniciId = 2, GorevTuruId = 1, BaslangicTarihi = Gun, BitisTarihi = Gun });

            // Id 1 is the first duty saved, which the query orders first.
            form.IzinKullanildi(1, new DateTime(2026, 6, 20));
            var rows = DatabaseHelper.GetTable("SELECT IzinKullanildi, IzinKullanilanTarih FROM Gorevler ORDER BY Id").Rows;
            // The flag comes back as a long and the date as text; the other duty keeps 0 and NULL.
            Assert.Equal(new object[] { 1L, "2026-06-20" }, rows[0].ItemArray);
            Assert.Equal(new object[] { 0L, DBNull.Value }, rows[1].ItemArray);

            // Removes the second duty, leaving only Id 1.
            form.Sil("Gorevler", 2);
            Assert.Equal(1, GorevService.GetGorevler().Single().Id);
        }
    }
}

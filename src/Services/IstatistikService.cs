/*
 * Computes workload figures from Gorevler. Every query credits a duty to its proxy when
 * YerineGorevlendirilenId is set, and otherwise to the assigned user. CalculateDensity turns one
 * person's duty days over the last 30 days into a percentage. GetGorevDagilimi counts duties per
 * type name. GetPersonelIstatistikleri counts each user's duties in a date range and splits them
 * into weekdays and weekends for export.
 */
using NobetTakipSistemi.Helpers;
using System;
using System.Collections.Generic;
using System.Data;

namespace NobetTakipSistemi.Services
{
    /// <summary>
    /// One row of per-person counts. HaftaIci plus HaftaSonu equals Toplam only when SQLite can
    /// parse every start date, because strftime gives NULL otherwise.
    /// </summary>
    public class PersonelIstatistik
    {
        public string AdSoyad { get; set; } = "";
        public string Sicil { get; set; } = "";
        public int Toplam { get; set; }
        public int HaftaIci { get; set; }
        public int HaftaSonu { get; set; }
    }

    public class IstatistikService
    {
        public static double CalculateDensity(int personelId)
        {
            // Density for the last 30 days
            var start = DateTime.Now.AddDays(-30);
            // Each duty adds its inclusive day count: a duty from the 3rd to the 5th adds 5 − 3 +
            // 1 = 3. Only duties that start within the last 30 days count, and a duty that runs
            // past today counts in full.
            var dt = DatabaseHelper.GetTable($@"
            SELECT SUM(
                (julianday(BitisTarihi) - julianday(BaslangicTarihi) + 1)
            ) as GunSayisi
            FROM Gorevler
            WHERE (
                (KullaniciId = {personelId} AND YerineGorevlendirilenId IS NULL)
                OR (YerineGorevlendirilenId = {personelId})
            )
            AND BaslangicTarihi >= '{start:yyyy-MM-dd}'");

            // With no matching duty, SUM returns NULL, which arrives as DBNull and yields 0.
            if (dt.Rows.Count == 0 || dt.Rows[0]["GunSayisi"] == DBNull.Value) return 0;
            // Days over 30 as a percentage: 12 days gives 12 / 30 × 100 = 40. Overlapping or long
            // duties can push the result above 100.
            return (Convert.ToDouble(dt.Rows[0]["GunSayisi"]) / 30.0) * 100;
        }

        public static Dictionary<string, int> GetGorevDagilimi()
        {
            var dt = DatabaseHelper.GetTable(@"
            SELECT gt.GorevAdi, COUNT(*) as Sayi
            FROM Gorevler g
            JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
            GROUP BY gt.GorevAdi");
            var dict = new Dictionary<string, int>();
            // Dictionary.Add throws on a repeated key, but GROUP BY returns each name only once.
            foreach (DataRow row in dt.Rows) dict.Add(row["GorevAdi"].ToString()!, Convert.ToInt32(row["Sayi"]));
            return dict;
        }

        public static List<PersonelIstatistik> GetPersonelIstatistikleri(DateTime start, DateTime end)
        {
            string s = start.ToString("yyyy-MM-dd");
            string e = end.ToString("yyyy-MM-dd");

            // Each user gets three correlated subqueries with the same credit filter, and BETWEEN
            // includes both bounds. strftime('%w') gives 0 for Sunday through 6 for Saturday.
            // Every user is listed, including those with no duties, with the highest total first.
            var dt = DatabaseHelper.GetTable($@"
            SELECT k.AdSoyad, k.Sicil, 
            (
                SELECT COUNT(*) FROM Gorevler g 
                WHERE ((g.KullaniciId = k.Id AND g.YerineGorevlendirilenId IS NULL) OR (g.YerineGorevlendirilenId = k.Id))
                AND g.BaslangicTarihi BETWEEN '{s}' AND '{e}'
            ) as Toplam,
            (
                SELECT COUNT(*) FROM Gorevler g 
                WHERE ((g.KullaniciId = k.Id AND g.YerineGorevlendirilenId IS NULL) OR (g.YerineGorevlendirilenId = k.Id))
                AND g.BaslangicTarihi BETWEEN '{s}' AND '{e}'
                AND strftime('%w', g.BaslangicTarihi) IN ('1','2','3','4','5')
            ) as HaftaIci,
            (
                SELECT COUNT(*) FROM Gorevler g 
                WHERE ((g.KullaniciId = k.Id AND g.YerineGorevlendirilenId IS NULL) OR (g.YerineGorevlendirilenId = k.Id))
                AND g.BaslangicTarihi BETWEEN '{s}' AND '{e}'
                AND strftime('%w', g.BaslangicTarihi) IN ('0','6')
            ) as HaftaSonu
            FROM Kullanicilar k
            ORDER BY Toplam DESC");

            var list = new List<PersonelIstatistik>();
            foreach (DataRow row in dt.Rows)
            {
                // A DBNull Sicil converts to an empty string.
                list.Add(new PersonelIstatistik
                {
                    AdSoyad = row["AdSoyad"].ToString()!,
                    Sicil = row["Sicil"]?.ToString() ?? "",
                    Toplam = Convert.ToInt32(row["Toplam"]),
                    HaftaIci = Convert.ToInt32(row["HaftaIci"]),
                    HaftaSonu = Convert.ToInt32(row["HaftaSonu"])
                });
            }
            return list;
        }
    }
}

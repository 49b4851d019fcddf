/*
 * Reads, checks and inserts duty records in the Gorevler table. GetGorevler loads every duty with
 * the names of its assignee, duty type and proxy through left joins, and turns each row into a
 * Gorev. CheckConflict returns the first reason a person cannot take a date range, looking at
 * leaves, then reports, then existing duties, or null when the range is free. SaveGorev does no
 * checking of its own. It inserts one row and stores the dates as yyyy-MM-dd text, the format the
 * other queries compare against.
 */
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace NobetTakipSistemi.Services
{
    public class GorevService
    {
        public static List<Gorev> GetGorevler()
        {
            // Left joins keep duties whose user, type or proxy row is missing; those joined
            // columns then come back as DBNull.
            var dt = DatabaseHelper.GetTable(@"
            SELECT g.*, 
                   k.AdSoyad as PersonelAd, k.Sicil as PersonelSicil, gt.GorevAdi as TurAd, gt.RenkKodu as TurRenk, v.AdSoyad as VekilAd, v.Sicil as VekilSicil
            FROM Gorevler g
            LEFT JOIN Kullanicilar k ON g.KullaniciId = k.Id
            LEFT JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
            LEFT JOIN Kullanicilar v ON g.YerineGorevlendirilenId = v.Id");

            var list = new List<Gorev>();
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    // A date that fails to parse becomes DateTime.MinValue, and the row is still
                    // kept.
                    DateTime baslangic = DateTime.TryParse(row["BaslangicTarihi"]?.ToString(), out var b) ? b : DateTime.MinValue;
                    DateTime bitis = DateTime.TryParse(row["BitisTarihi"]?.ToString(), out var bt) ? bt : DateTime.MinValue;

                    // Missing user or type ids become 0. A type colour that is not a string falls
                    // back to #3498db. Vekil is null only when the proxy name is DBNull.
                    var g = new Gorev
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        KullaniciId = row["KullaniciId"] == DBNull.Value ? 0 : Convert.ToInt32(row["KullaniciId"]),
                        GorevTuruId = row["GorevTuruId"] == DBNull.Value ? 0 : Convert.ToInt32(row["GorevTuruId"]),
                        BaslangicTarihi = baslangic,
                        BitisTarihi = bitis,
                        Aciklama = row["Aciklama"]?.ToString(),
                        YerineGorevlendirilenId = row["YerineGorevlendirilenId"] == DBNull.Value ? null : Convert.ToInt32(row["YerineGorevlendirilenId"]),
                        Personel = new Personel { AdSoyad = row["PersonelAd"]?.ToString() ?? "Bilinmiyor", Sicil = row["PersonelSicil"]?.ToString() },
                        Tur = new GorevTuru { GorevAdi = row["TurAd"]?.ToString() ?? "Bilinmiyor", RenkKodu = row["TurRenk"] as string ?? "#3498db" },
                        Vekil = row["VekilAd"] != DBNull.Value ? new Personel { AdSoyad = row["VekilAd"]?.ToString(), Sicil = row["VekilSicil"]?.ToString() } : null
                    };
                    list.Add(g);
                }
                catch
                {
                    // Skip corrupt rows
                }
            }
            return list;
        }

        public static string? CheckConflict(int personelId, DateTime baslangic, DateTime bitis)
        {
            // Both bounds use the stored date format so the text comparisons below order
            // correctly.
            string s = baslangic.ToString("yyyy-MM-dd");
            string e = bitis.ToString("yyyy-MM-dd");

            // Check Leaves
            var izinDt = DatabaseHelper.GetTable($@"
            SELECT * FROM Izinler 
            WHERE KullaniciId = {personelId} 
            AND ((BaslangicTarihi <= '{e}' AND BitisTarihi >= '{s}'))");
            // A leave is checked first, so its message wins over a report or a duty clash.
            if (izinDt.Rows.Count > 0) return "Personel bu tarihler arasında İZİNLİ.";

            // Check Reports
            var raporDt = DatabaseHelper.GetTable($@"
            SELECT * FROM Raporlar 
            WHERE KullaniciId = {personelId} 
            AND ((Baslangic <= '{e}' AND Bitis >= '{s}'))");
            if (raporDt.Rows.Count > 0) return "Personel bu tarihler arasında RAPORLU.";

            // Check Existing Duties: the one who goes is the proxy where there is one, else the person
            var gorevDt = DatabaseHelper.GetTable($@"
            SELECT gt.GorevAdi FROM Gorevler g
            JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
            WHERE COALESCE(g.YerineGorevlendirilenId, g.KullaniciId) = {personelId} 
            AND ((g.BaslangicTarihi <= '{e}' AND g.BitisTarihi >= '{s}'))");
            if (gorevDt.Rows.Count > 0) return $"Personel zaten başka bir görevde ({gorevDt.Rows[0]["GorevAdi"]}).";

            return null;
        }

        public static void SaveGorev(Gorev g)
        {
            // Id is left to the database and is not written back into g. A null proxy is stored as
            // DBNull so the column stays NULL, which the COALESCE and IS NULL filters rely on.
            DatabaseHelper.Execute(@"
            INSERT INTO Gorevler (KullaniciId, GorevTuruId, BaslangicTarihi, BitisTarihi, Aciklama, YerineGorevlendirilenId, ResmiTatil)
            VALUES (@k, @t, @b, @bt, @a, @v, @rt)",
            new SQLiteParameter("@k", g.KullaniciId),
            new SQLiteParameter("@t", g.GorevTuruId),
            new SQLiteParameter("@b", g.BaslangicTarihi.ToString("yyyy-MM-dd")),
            new SQLiteParameter("@bt", g.BitisTarihi.ToString("yyyy-MM-dd")),
            new SQLiteParameter("@a", g.Aciklama),
            new SQLiteParameter("@v", (object?)g.YerineGorevlendirilenId ?? DBNull.Value),
            new SQLiteParameter("@rt", g.ResmiTatil));
        }
    }
}

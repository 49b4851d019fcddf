/*
 * Writes semicolon-separated text files that Excel can open: a duty list filtered by staff, duty
 * type and dates, and a per-person statistics sheet. ExportToExcel queries Gorevler joined with
 * users and duty types. It labels each row by who actually went and frames the rows with a title
 * block and signature lines. ExportIstatistikToExcel writes the rows it is given, in order.
 */
using System;
using System.IO;
using NobetTakipSistemi.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using NobetTakipSistemi.Services;
using NobetTakipSistemi.Models;

namespace NobetTakipSistemi.Services
{
    public class ExcelService
    {
        public static void ExportToExcel(string filePath, DateTime start, DateTime end, List<int> personnelIds, List<int> gorevTuruIds)
        {
            // Export as a CSV-style/Report-style Excel file using tabular data
            string pIds = string.Join(",", personnelIds);
            // A null or empty type list becomes -1 so the IN clause below is still well-formed
            // SQL.
            string gtIds = gorevTuruIds != null && gorevTuruIds.Count > 0 ? string.Join(",", gorevTuruIds) : "-1";

            // Keeps duties that overlap the range at any point: a duty from the 28th to the 3rd is
            // included for a range starting on the 1st. Dates are compared as yyyy-MM-dd text,
            // whose string order matches calendar order.
            var dt = DatabaseHelper.GetTable($@"
            SELECT g.BaslangicTarihi as Tarih, k.AdSoyad as AsilPersonel, k.Sicil as AsilSicil, gt.GorevAdi as Gorev, 
            v.AdSoyad as VekilPersonel, v.Sicil as VekilSicil, g.Aciklama, g.KullaniciId, g.YerineGorevlendirilenId
            FROM Gorevler g
            LEFT JOIN Kullanicilar k ON g.KullaniciId = k.Id
            LEFT JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
            LEFT JOIN Kullanicilar v ON g.YerineGorevlendirilenId = v.Id
            WHERE (g.KullaniciId IN ({pIds}) OR g.YerineGorevlendirilenId IN ({pIds}))
            AND g.GorevTuruId IN ({gtIds})
            AND (g.BaslangicTarihi <= '{end:yyyy-MM-dd}' AND g.BitisTarihi >= '{start:yyyy-MM-dd}')
            ORDER BY g.BaslangicTarihi ASC");

            // Build CSV Content (compatible with Excel)
            var sb = new System.Text.StringBuilder();

            // Header Meta
            sb.AppendLine("GÖREV ÇİZELGESİ ARZ NOTU");
            sb.AppendLine($"Tarih Aralığı:;{start.ToShortDateString()} - {end.ToShortDateString()}");
            sb.AppendLine(""); // Empty line

            // Table Header
            sb.AppendLine("Tarih;Asıl Personel;Sicil;Görev;Vekil (Giden);Vekil Sicil;Açıklama;Durum");

            foreach (DataRow row in dt.Rows)
            {
                // DBNull here means the duty has no proxy.
                int? vekilId = row["YerineGorevlendirilenId"] != DBNull.Value ? Convert.ToInt32(row["YerineGorevlendirilenId"]) : null;

                // No proxy means the assignee went. A proxy among the selected ids gives
                // "Vekaleten Gitti"; a proxy outside them gives "Başkası Gitti (Vekalet)".
                string status = "Asıl Gitti";
                if (vekilId.HasValue && personnelIds.Contains(vekilId.Value)) status = "Vekaleten Gitti";
                else if (vekilId.HasValue && !personnelIds.Contains(vekilId.Value)) status = "Başkası Gitti (Vekalet)";

                // A missing registry number or proxy field prints as "-". Semicolons in the note
                // become commas so the note cannot spill into extra columns.
                string line = $"{Convert.ToDateTime(row["Tarih"]).ToShortDateString()};" +
                              $"{row["AsilPersonel"]};" +
                              $"{(row["AsilSicil"] == DBNull.Value ? "-" : row["AsilSicil"])};" +
                              $"{row["Gorev"]};" +
                              $"{(row["VekilPersonel"] == DBNull.Value ? "-" : row["VekilPersonel"])};" +
                              $"{(row["VekilSicil"] == DBNull.Value ? "-" : row["VekilSicil"])};" +
                              $"{row["Aciklama"]?.ToString()?.Replace(";", ",")};" +
                              $"{status}";

                sb.AppendLine(line);
            }

            // Signature
            sb.AppendLine("");
            // The leading semicolons push the closing text into the fifth column.
            sb.AppendLine(";;;;Gereğini bilgilerinize arz ederim.");
            sb.AppendLine("");
            sb.AppendLine(";;;;İmza");

            // Encoding.UTF8 makes WriteAllText put a byte order mark before the text.
            File.WriteAllText(filePath, sb.ToString(), System.Text.Encoding.UTF8);
        }

        public static void ExportIstatistikToExcel(string filePath, List<PersonelIstatistik> stats)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Personel;Sicil;Toplam Görev;Hafta İçi;Hafta Sonu");
            foreach (var s in stats)
            {
                // Fields are written unquoted, in the order of the header row.
                sb.AppendLine($"{s.AdSoyad};{s.Sicil};{s.Toplam};{s.HaftaIci};{s.HaftaSonu}");
            }
            File.WriteAllText(filePath, sb.ToString(), System.Text.Encoding.UTF8);
        }
    }
}

/*
 * Builds an A4 PDF submission note with iTextSharp. It has the institution name and the date range
 * as centred headings, a five-column duty table and a right-aligned closing text. Both texts come
 * from the Ayarlar table through GetSetting, with built-in defaults when the key is absent. Table
 * rows come from duties where a selected person is either the assignee or the proxy. The document
 * must be opened before any content is added and closed to finish the file.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using NobetTakipSistemi.Helpers;
using NobetTakipSistemi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace NobetTakipSistemi.Services
{
    public class PdfService
    {
        public static void GenerateArzNotu(string outputPath, DateTime start, DateTime end, List<int> personelIds, List<int> gorevTuruIds)
        {
            Document doc = new Document(PageSize.A4);
            // The stream is also released when an exception stops the document before Close.
            using var stream = new FileStream(outputPath, FileMode.Create);
            // GetInstance binds a writer between the document and the stream; Open must follow
            // before any Add.
            PdfWriter.GetInstance(doc, stream);
            doc.Open();

            // Fonts
            string fontPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf");
            // Arial is loaded from the Windows fonts folder. Identity-H encoding addresses glyphs
            // by Unicode, so Turkish letters can be written. A missing font file makes CreateFont
            // throw.
            BaseFont bf = BaseFont.CreateFont(fontPath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
            var headerFont = new Font(bf, 14, Font.BOLD);
            var bodyFont = new Font(bf, 11, Font.NORMAL);

            // Institutional Header
            var kurumAdi = GetSetting("KurumAdi", "KURUM ADI BELİRTİLMEMİŞ");
            // ToUpper uses the current culture, so under a Turkish culture "i" becomes "İ".
            var baslik = new Paragraph(kurumAdi.ToUpper(), headerFont) { Alignment = Element.ALIGN_CENTER };
            doc.Add(baslik);
            // A paragraph holding only a newline adds vertical space.
            doc.Add(new Paragraph("\n"));

            var h = new Paragraph($"{start:dd.MM.yyyy} - {end:dd.MM.yyyy} TARİHLERİ ARASI GÖREV ÇİZELGESİ", headerFont) { Alignment = Element.ALIGN_CENTER };
            doc.Add(h);
            doc.Add(new Paragraph("\n"));

            // Table
            PdfPTable table = new PdfPTable(5);
            table.WidthPercentage = 100;
            // Widths are relative, so five values of 20 give each column one fifth of the page
            // width.
            table.SetWidths(new float[] { 20f, 20f, 20f, 20f, 20f });

            table.AddCell(new PdfPCell(new Phrase("Personel", headerFont)));
            table.AddCell(new PdfPCell(new Phrase("Görev Türü", headerFont)));
            table.AddCell(new PdfPCell(new Phrase("Başlangıç", headerFont)));
            table.AddCell(new PdfPCell(new Phrase("Bitiş", headerFont)));
            table.AddCell(new PdfPCell(new Phrase("Vekil", headerFont)));

            // With no staff or no types selected, the query is skipped and the table holds only
            // its header row.
            if (personelIds != null && personelIds.Count > 0 && gorevTuruIds != null && gorevTuruIds.Count > 0)
            {
                string pIds = string.Join(",", personelIds);
                string gIds = string.Join(",", gorevTuruIds);

                // Fetch tasks where the person is the requested personnel OR the replacement
                var dt = DatabaseHelper.GetTable($@"
                SELECT k.AdSoyad, k.Sicil, gt.GorevAdi, g.BaslangicTarihi, g.BitisTarihi, v.AdSoyad as VekilAd, v.Sicil as VekilSicil
                FROM Gorevler g
                JOIN Kullanicilar k ON g.KullaniciId = k.Id
                JOIN GorevTurleri gt ON g.GorevTuruId = gt.Id
                LEFT JOIN Kullanicilar v ON g.YerineGorevlendirilenId = v.Id
                WHERE (g.KullaniciId IN ({pIds}) OR g.YerineGorevlendirilenId IN ({pIds}))
                AND g.GorevTuruId IN ({gIds})
                AND g.BaslangicTarihi >= '{start:yyyy-MM-dd}' 
                AND g.BitisTarihi <= '{end:yyyy-MM-dd}'");

                foreach (DataRow row in dt.Rows)
                {
                    var masterName = row["AdSoyad"].ToString()!;
                    // A registry number is appended in parentheses only when it is present and
                    // non-empty, e.g. "Name (123)".
                    var masterSicil = row["Sicil"] != DBNull.Value && !string.IsNullOrEmpty(row["Sicil"].ToString()) ? $" ({row["Sicil"]})" : "";
                    var replacementName = row["VekilAd"] != DBNull.Value ? row["VekilAd"].ToString()! : "-";
                    var replacementSicil = row["VekilSicil"] != DBNull.Value && !string.IsNullOrEmpty(row["VekilSicil"].ToString()) ? $" ({row["VekilSicil"]})" : "";

                    table.AddCell(new Phrase($"{masterName}{masterSicil}", bodyFont));
                    table.AddCell(new Phrase(row["GorevAdi"].ToString()!, bodyFont));
                    // Dates print through the ToString of whatever the provider returned, without
                    // being reformatted to the heading's dd.MM.yyyy.
                    table.AddCell(new Phrase(row["BaslangicTarihi"].ToString()!, bodyFont));
                    table.AddCell(new Phrase(row["BitisTarihi"].ToString()!, bodyFont));
                    // With no proxy, the cell shows "-" and no registry number.
                    table.AddCell(new Phrase(replacementName == "-" ? "-" : replacementName + replacementSicil, bodyFont));
                }
            }

            doc.Add(table);
            doc.Add(new Paragraph("\n"));

            var arzMetni = GetSetting("ArzMetni", "Makam Oluruna arz ederim.");
            var footer = new Paragraph(arzMetni, bodyFont) { Alignment = Element.ALIGN_RIGHT };
            doc.Add(footer);

            // Close finishes writing the PDF; without it the output file is incomplete.
            doc.Close();
        }

        private static string GetSetting(string key, string @default)
        {
            // When the key occurs in several rows, the first row returned wins. A DBNull value
            // yields an empty string, not the default.
            var dt = DatabaseHelper.GetTable("SELECT Deger FROM Ayarlar WHERE Anahtar = @k", new SQLiteParameter("@k", key));
            if (dt.Rows.Count > 0) return dt.Rows[0]["Deger"].ToString()!;
            return @default;
        }
    }
}

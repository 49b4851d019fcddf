/*
 * Holds the institution name and the closing text, labelled with category and display-name
 * attributes, and stores them as key–value rows in the Ayarlar table. Load copies matching rows
 * into the properties and ignores any other key. Save upserts both keys. DbYolu is read-only and
 * only reports the database path held by DatabaseHelper.
 */
using System.ComponentModel;
using NobetTakipSistemi.Helpers;
using System.Data;

namespace NobetTakipSistemi.Models
{
    public class AppSettings
    {
        [Category("Kurumsal Bilgiler")]
        [DisplayName("Kurum Adı")]
        public string KurumAdi { get; set; } = "";

        [Category("PDF Ayarları")]
        [DisplayName("Arz Metni")]
        public string ArzMetni { get; set; } = "";

        [Category("Veritabanı")]
        [DisplayName("Yedekleme Yolu")]
        [ReadOnly(true)]
        public string DbYolu => DatabaseHelper.Db;

        public void Load()
        {
            var dt = DatabaseHelper.GetTable("SELECT * FROM Ayarlar");
            foreach (DataRow row in dt.Rows)
            {
                var key = row["Anahtar"].ToString();
                var val = row["Deger"].ToString();
                // When a key occurs in more than one row, the last row read wins.
                if (key == "KurumAdi") KurumAdi = val;
                else if (key == "ArzMetni") ArzMetni = val;
            }
        }

        public void Save()
        {
            SaveSetting("KurumAdi", KurumAdi);
            SaveSetting("ArzMetni", ArzMetni);
        }

        private void SaveSetting(string key, string? val)
        {
            // INSERT OR REPLACE overwrites only when Anahtar carries a unique constraint;
            // otherwise each save adds another row.
            DatabaseHelper.Execute("INSERT OR REPLACE INTO Ayarlar (Anahtar, Deger) VALUES (@k, @v)",
                new System.Data.SQLite.SQLiteParameter("@k", key),
                new System.Data.SQLite.SQLiteParameter("@v", val));
        }
    }
}

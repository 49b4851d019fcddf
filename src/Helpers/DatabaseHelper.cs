/*
 * Manages the SQLite file that sits beside the executable. Initialize creates or upgrades the
 * schema and seeds starter rows, and GetTable and Execute run parameterised SQL for the rest of
 * the program. No connection is shared: each call opens its own from Conn and disposes it on
 * return. Initialize must run first, since the other two assume the tables exist.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace NobetTakipSistemi.Helpers
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// This is recomputed on every read. When there is no entry assembly, GetDirectoryName
        /// yields null and the ?? falls back to the application base directory.
        /// </summary>
        public static string Db => Path.Combine(
            Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()?.Location) ?? AppDomain.CurrentDomain.BaseDirectory, 
            "NobetTakip.db"
        );
        
        public static string Conn => $"Data Source={Db};Version=3;";

        public static void Initialize()
        {
            // A file is created only when it is absent. An existing file keeps its data, and the
            // IF NOT EXISTS statements below leave its tables alone.
            if (!File.Exists(Db)) 
                SQLiteConnection.CreateFile(Db);
            
            using var c = new SQLiteConnection(Conn);
            c.Open();
            
            // Migrations
            try { using var sicil = new SQLiteCommand("ALTER TABLE Kullanicilar ADD COLUMN Sicil TEXT", c); sicil.ExecuteNonQuery(); } catch { }

            // The Sicil ALTER above runs before this statement. On a new file it fails on the
            // missing table, the error is swallowed, and the column comes from this definition
            // instead. On an older file without Sicil, the ALTER adds the column.
            using var create = new SQLiteCommand(@"
CREATE TABLE IF NOT EXISTS Kullanicilar (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdSoyad TEXT NOT NULL,
    Sicil TEXT,
    Birim TEXT,
    Telefon TEXT,
    Notlar TEXT,
    Aktif INTEGER DEFAULT 1
);

CREATE TABLE IF NOT EXISTS GorevTurleri (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    GorevAdi TEXT NOT NULL,
    Aciklama TEXT,
    RenkKodu TEXT -- Hex code for calendar
);

CREATE TABLE IF NOT EXISTS Gorevler (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    KullaniciId INTEGER NOT NULL,
    GorevTuruId INTEGER NOT NULL,
    BaslangicTarihi TEXT NOT NULL,
    BitisTarihi TEXT NOT NULL,
    Aciklama TEXT,
    YerineGorevlendirilenId INTEGER, -- Proxy (Vekalet)
    IzinKullanildi INTEGER DEFAULT 0,
    FOREIGN KEY(KullaniciId) REFERENCES Kullanicilar(Id),
    FOREIGN KEY(GorevTuruId) REFERENCES GorevTurleri(Id),
    FOREIGN KEY(YerineGorevlendirilenId) REFERENCES Kullanicilar(Id)
);

CREATE TABLE IF NOT EXISTS Izinler (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    KullaniciId INTEGER NOT NULL,
    BaslangicTarihi TEXT NOT NULL,
    BitisTarihi TEXT NOT NULL,
    DonusTarihi TEXT NOT NULL,
    IzinTuru TEXT, -- Yıllık, Hastalık, Mazeret, Ücretsiz
    Aciklama TEXT,
    FOREIGN KEY(KullaniciId) REFERENCES Kullanicilar(Id)
);

CREATE TABLE IF NOT EXISTS Raporlar (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    KullaniciId INTEGER NOT NULL,
    Baslangic TEXT NOT NULL,
    Bitis TEXT NOT NULL,
    Donus TEXT NOT NULL,
    DoktorRaporuVarMi INTEGER DEFAULT 0,
    FOREIGN KEY(KullaniciId) REFERENCES Kullanicilar(Id)
);

CREATE TABLE IF NOT EXISTS Ayarlar (
    Anahtar TEXT PRIMARY KEY,
    Deger TEXT
);", c);
            create.ExecuteNonQuery();

            using var chk = new SQLiteCommand("SELECT COUNT(*) FROM Kullanicilar", c);
            // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long. Users, duty
            // types and settings are seeded only while Kullanicilar has no rows.
            if ((long)chk.ExecuteScalar() == 0)
            {
                using var seed = new SQLiteCommand(@"
INSERT INTO Kullanicilar (AdSoyad, Birim) VALUES ('Ahmet Yılmaz', 'Operasyon'), ('Mehmet Demir', 'Lojistik'), ('Ayşe Kaya', 'İdari İşler');
INSERT INTO GorevTurleri (GorevAdi, RenkKodu) VALUES ('Gece Nöbeti', '#FF0000'), ('Gündüz Nöbeti', '#0000FF'), ('Dış Görev', '#008000'), ('Eğitim', '#f1c40f');
INSERT INTO Ayarlar (Anahtar, Deger) VALUES ('KurumAdi', 'T.C. Örnek Kurum Müdürlüğü'), ('ArzMetni', 'Makam Oluruna arz ederim.');
", c);
                seed.ExecuteNonQuery();
            }
            
            // Add columns if missing (Migration for existing users)
            try { using var izin = new SQLiteCommand("ALTER TABLE Gorevler ADD COLUMN IzinKullanildi INTEGER DEFAULT 0", c); izin.ExecuteNonQuery(); } catch { }
            // IzinKullanildi is already in the CREATE, so on a new file its ALTER fails and is
            // swallowed. IzinKullanilanTarih and ResmiTatil are not, so these two ALTERs add them
            // to new and older files alike.
            try { using var izinTarih = new SQLiteCommand("ALTER TABLE Gorevler ADD COLUMN IzinKullanilanTarih TEXT", c); izinTarih.ExecuteNonQuery(); } catch { }
            try { using var tatil = new SQLiteCommand("ALTER TABLE Gorevler ADD COLUMN ResmiTatil INTEGER DEFAULT 0", c); tatil.ExecuteNonQuery(); } catch { }
            
            // Indexes for Performance
            try {
                // The try keeps an index failure from stopping start-up, and IF NOT EXISTS makes
                // repeat runs do nothing.
                using var idx = new SQLiteCommand(@"
CREATE INDEX IF NOT EXISTS IX_Gorevler_Id ON Gorevler(Id);
CREATE INDEX IF NOT EXISTS IX_Gorevler_Tarih ON Gorevler(BaslangicTarihi, BitisTarihi);
CREATE INDEX IF NOT EXISTS IX_Gorevler_Kullanici ON Gorevler(KullaniciId);", c);
                idx.ExecuteNonQuery();
            } catch { }
        }

        /// <summary>
        /// The adapter fills the DataTable and the connection is then disposed, so the returned
        /// table is detached and still usable. A null parameter array is skipped.
        /// </summary>
        public static DataTable GetTable(string sql, params SQLiteParameter[] prm)
        {
            using var c = new SQLiteConnection(Conn);
            c.Open();
            using var cmd = new SQLiteCommand(sql, c);
            if (prm != null) cmd.Parameters.AddRange(prm);
            using var ad = new SQLiteDataAdapter(cmd);
            var dt = new DataTable();
            ad.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Uses the same per-call connection as GetTable but returns nothing. The parameter array
        /// is passed to AddRange as given.
        /// </summary>
        public static void Execute(string sql, params SQLiteParameter[] prm)
        {
            using var c = new SQLiteConnection(Conn);
            c.Open();
            using var cmd = new SQLiteCommand(sql, c);
            cmd.Parameters.AddRange(prm);
            cmd.ExecuteNonQuery();
        }
    }
}

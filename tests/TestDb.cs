using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NobetTakipSistemi.Forms;
using NobetTakipSistemi.Helpers;

namespace NobetTakipSistemi.Tests
{
    /// <summary>
    /// The tests share the one NobetTakip.db beside the test assembly and run one at a time
    /// (xunit.runner.json); each starts from a new database with the sample data: 1 Ahmet Yılmaz,
    /// 2 Mehmet Demir, 3 Ayşe Kaya; 1 Gece Nöbeti, 2 Gündüz Nöbeti, 3 Dış Görev, 4 Eğitim.
    /// </summary>
    static class TestDb
    {
        public static MainForm NewForm()
        {
            if (File.Exists(DatabaseHelper.Db)) File.Delete(DatabaseHelper.Db);
            return new MainForm();
        }

        public static IEnumerable<Control> Descendants(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
    }
}

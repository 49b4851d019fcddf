/*
 * A report period for one user, with start, end and return dates and whether a doctor's report
 * exists.
 */
using System;

namespace NobetTakipSistemi.Models
{
    public class Rapor
    {
        public int Id { get; set; }
        public int KullaniciId { get; set; }
        public DateTime Baslangic { get; set; }
        public DateTime Bitis { get; set; }
        public DateTime Donus { get; set; }
        public bool DoktorRaporuVarMi { get; set; }
    }
}

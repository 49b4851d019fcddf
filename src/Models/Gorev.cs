/*
 * A duty record: the assigned user, the duty type, an inclusive date range, an optional proxy who
 * goes instead, and an integer holiday flag. The Personel, Tur and Vekil objects are filled from
 * joined columns when the record is read.
 */
using System;

namespace NobetTakipSistemi.Models
{
    public class Gorev
    {
        public int Id { get; set; }
        public int KullaniciId { get; set; }
        public int GorevTuruId { get; set; }
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public string? Aciklama { get; set; }
        public int? YerineGorevlendirilenId { get; set; }
        public int ResmiTatil { get; set; } = 0;
        
        public Personel? Personel { get; set; }
        public GorevTuru? Tur { get; set; }
        public Personel? Vekil { get; set; }
    }
}

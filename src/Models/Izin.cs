/*
 * A leave record for one user, with start, end and return dates, a leave type and a note.
 */
using System;

namespace NobetTakipSistemi.Models
{
    public class Izin
    {
        public int Id { get; set; }
        public int KullaniciId { get; set; }
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public DateTime DonusTarihi { get; set; }
        public string? IzinTuru { get; set; }
        public string? Aciklama { get; set; }
    }
}

/*
 * A staff member with name, unit, registry number, phone, notes and an active flag that is true by
 * default; ToString yields the name.
 */
namespace NobetTakipSistemi.Models
{
    public class Personel
    {
        public int Id { get; set; }
        public string AdSoyad { get; set; } = string.Empty;
        public string? Birim { get; set; }
        public string? Sicil { get; set; }
        public string? Telefon { get; set; }
        public bool Aktif { get; set; } = true;
        public string? Notlar { get; set; }

        public override string ToString() => AdSoyad;
    }
}

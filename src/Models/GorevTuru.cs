/*
 * A duty type with a name, a description and a colour code; ToString returns the name for display.
 */
namespace NobetTakipSistemi.Models
{
    public class GorevTuru
    {
        public int Id { get; set; }
        public string GorevAdi { get; set; } = string.Empty;
        public string? Aciklama { get; set; }
        public string? RenkKodu { get; set; }

        public override string ToString() => GorevAdi;
    }
}

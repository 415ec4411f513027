/*
 * Carries the fields of a booking batch's header record as strings, and getDatensatz joins them
 * with semicolons in a fixed order from Erzeugt_am to WKZ.
 */
namespace BMDSchnittstelle
{
    /// <summary>
    /// Kopfsatz eines Buchungsstapels
    /// </summary>
    public class Header
    {
        public string Erzeugt_am { get; set; }
        public string Importiert { get; set; }
        public string Herkunft { get; set; }
        public string Berater { get; set; }
        public string Mandant { get; set; }
        public string WJ_Beginn { get; set; }
        public string Sachkontenlaenge { get; set; }
        public string Datum_von { get; set; }
        public string Datum_bis { get; set; }
        public string Bezeichnung { get; set; }
        public string WKZ { get; set; }

        public string getDatensatz()
        {
            // Eleven fields give ten semicolons, and a null field becomes an empty slot, so the
            // positions never shift.
            return string.Join(";", Erzeugt_am, Importiert, Herkunft, Berater, Mandant, WJ_Beginn, Sachkontenlaenge, Datum_von, Datum_bis, Bezeichnung, WKZ);
        }
    }
}

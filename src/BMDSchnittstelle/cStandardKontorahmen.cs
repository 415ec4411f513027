/*
 * Keeps three default account numbers in static properties shared by the whole process, plus one
 * per-instance flag; the empty constructor leaves that flag false.
 */
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace BMDSchnittstelle
{
    class StandardKontorahmen
    {
        private bool erlaubeNULLRechnungen;
        /// <summary>
        /// Static, so a value assigned here is seen by every instance and every later read.
        /// </summary>
        private static string _ErloesKonto0 = "8100";
        public static string ErloesKonto0 { get => _ErloesKonto0; set => _ErloesKonto0 = value; }

        private static string _ErloesKontoEG = "8125";
        public static string ErloesKontoEG { get => _ErloesKontoEG; set => _ErloesKontoEG = value; }

        private static string _ErloesKonto20 = "4100";
        public static string ErloesKonto20 { get => _ErloesKonto20; set => _ErloesKonto20 = value; }

        /// <summary>
        /// Starts false, because the constructor assigns nothing.
        /// </summary>
        public bool ErlaubeNULLRechnungen { get => erlaubeNULLRechnungen; set => erlaubeNULLRechnungen = value; }

        public StandardKontorahmen()
        {
        }
    }
}

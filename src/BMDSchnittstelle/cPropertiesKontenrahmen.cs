/*
 * Holds one client's account settings for the BMD export: revenue accounts for 0 % and 20 % VAT,
 * cash and bank accounts, a flag for cancelled records without a document, and a list that maps
 * bank accounts to ledger accounts. The PropertyGrid in frmPropertiesKontenrahmen shows each
 * Description text, and XmlSerializer writes and reads the whole object.
 */
using System;
using System.ComponentModel;

namespace BMDSchnittstelle
{
    [Serializable]
    public class PropertiesKontenrahmen
    {
        /// <summary>
        /// Both revenue accounts start from StandardKontorahmen, and a file without these elements
        /// leaves those values in place; the other accounts start as null.
        /// </summary>
        private string _ErloesKonto0 = StandardKontorahmen.ErloesKonto0;
        private string _ErloesKonto20 = StandardKontorahmen.ErloesKonto20;
        private string _KassenKonto;
        private string _Bankkonto;
        private bool _AusschlussVonDatensätzenOhneDokument;
        private BindingList<CKontonummernOposListe> _KontonummernOpos;

        [Description("Erlöskonto für Umsätze ohne Umsatzsteuer")]
        public string ErloesKonto0 { get => _ErloesKonto0; set => _ErloesKonto0 = value; }

        [Description("Erlöskonto für Umsätze mit 20 % Umsatzsteuer")]
        public string ErloesKonto20 { get => _ErloesKonto20; set => _ErloesKonto20 = value; }

        [Description("FiBu Konto der Kassa für Zahlungen ohne Bankkonto")]
        public string KassenKonto { get => _KassenKonto; set => _KassenKonto = value; }

        [Description("FiBu Konto für Bankzahlungen, wenn das Bankkonto in der OPOS-Liste fehlt")]
        public string Bankkonto { get => _Bankkonto; set => _Bankkonto = value; }

        [Description("Entwertete Datensätze ohne Dokument nicht exportieren")]
        public bool AusschlussVonDatensätzenOhneDokument { get => _AusschlussVonDatensätzenOhneDokument; set => _AusschlussVonDatensätzenOhneDokument = value; }

        [Description("Zuordnung der Bankkonten zu den FiBu Konten")]
        public BindingList<CKontonummernOposListe> KontonummernOpos
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null was
                // set.
                if (_KontonummernOpos == null) _KontonummernOpos = new BindingList<CKontonummernOposListe>();
                return _KontonummernOpos;
            }
            set
            {
                _KontonummernOpos = value;
            }
        }
    }
}

/*
 * Holds one booking as a set of mostly nullable properties and turns it into semicolon-separated
 * text lines for export. getDatensatz writes 39 fields in a fixed column order, and the static
 * getUeberschriften returns the header line for exactly that order, so any column added, removed
 * or moved in one must be changed in the other as well. getDatensatzKurzForm builds a separate
 * seven-field short line from a different set of properties. Dates are written as dd.MM.yyyy,
 * while unset nullable values and null strings become empty fields, so the column count stays the
 * same.
 */
using System;

namespace BMDSchnittstelle
{
    /// <summary>
    /// Plain data holder with no validation. Every property reads and writes its backing field
    /// directly, except the date string views and menge, so any property may be left unset.
    /// </summary>
    public class Buchungsstapel
    {

        private string userKuerzel;

        public string KostenstelleKursdefinition { get => kostenstelleKursdefinition; set => kostenstelleKursdefinition = value; }
        public string BMDKennzahl { get => bMDKennzahl; set => bMDKennzahl = value; }
        public string NameDesTeilnehmers { get => nameDesTeilnehmers; set => nameDesTeilnehmers = value; }
        public string KurzformIDNummer { get => kurzformIDNummer; set => kurzformIDNummer = value; }

        /// <summary>
        /// Non-nullable, so an unset satzart is written as "0" rather than as an empty field.
        /// </summary>
        public int satzart { get => _Satzart; set => _Satzart = value; }

        public string KontoPerson { get => kontoPerson; set => kontoPerson = value; }

        public string UserKuerzel { get => userKuerzel; set => userKuerzel = value; }

        public string konto { get => _Konto; set => _Konto = value; }

        public string gkonto { get => _Gkonto; set => _Gkonto = value; }

        /// <summary>
        /// Read-only export view of buchdatum. Day and month are zero-padded, the year has four
        /// digits and the dots are literal, so the 5th of March gives "05.03." followed by the year
        /// whatever the culture. An unset date gives an empty string, so the field is empty but its
        /// column is kept.
        /// </summary>
        public string buchdatumString
        {get
            {
                if (buchdatum.HasValue) return buchdatum.Value.ToString("dd.MM.yyyy"); else return string.Empty;
            }
        }
        public DateTime? buchdatum { get => _Buchdatum; set => _Buchdatum = value; }

        /// <summary>
        /// Same formatting and empty-on-null rule as buchdatumString, applied to belegdatum.
        /// </summary>
        public string belegdatumString
        {
            get
            {
                if (belegdatum.HasValue) return belegdatum.Value.ToString("dd.MM.yyyy"); else return string.Empty;
            }
        }
        public DateTime? belegdatum { get => _Belegdatum; set => _Belegdatum = value; }

        public string belegnr { get => _Belegnr; set => _Belegnr = value; }

        public decimal? betrag { get => _Betrag; set => _Betrag = value; }

        public decimal? steuer { get => _Steuer; set => _Steuer = value; }

        public int? buchtyp { get => _Buchtyp; set => _Buchtyp = value; }

        public string buchsymbol { get => _Buchsymbol; set => _Buchsymbol = value; }

        public decimal? prozent { get => _Prozent; set => _Prozent = value; }

        public int? steuercode { get => _Steuercode; set => _Steuercode = value; }

        public int? buchcode { get => _Buchcode; set => _Buchcode = value; }
        public int gustokz
        {
            get => _gustokz; set => _gustokz = value;
        }
        public string text { get => _text; set => _text = value; }

        public int? periode { get => _Periode; set => _Periode = value; }

        public DateTime? valutadatum { get => _Valutadatum; set => _Valutadatum = value; }

        /// <summary>
        /// Same formatting and empty-on-null rule as buchdatumString, applied to valutadatum.
        /// </summary>
        public string valutadatumString
        {
            get
            {
                if (valutadatum.HasValue) return valutadatum.Value.ToString("dd.MM.yyyy"); else return string.Empty;
            }
        }

        /// <summary>
        /// Exported in the column that getUeberschriften labels "leistungsdatum".
        /// </summary>
        public DateTime? leistungszeitraum { get => _Leistungszeitraum; set => _Leistungszeitraum = value; }

        public string leistungszeitraumString
        {
            get
            {
                if (leistungszeitraum.HasValue) return leistungszeitraum.Value.ToString("dd.MM.yyyy"); else return string.Empty;
            }
        }

        public int? zziel { get => _Zziel; set => _Zziel = value; }

        public int? skontopz { get => _Skontopz; set => _Skontopz = value; }

        public int? skontotage { get => _Skontotage; set => _Skontotage = value; }

        public int? skontopz2 { get => _Skontopz2; set => _Skontopz2 = value; }

        public int? skontotage2 { get => _Skontotage2; set => _Skontotage2 = value; }

        public int? skontopz3 { get => _Skontopz3; set => _Skontopz3 = value; }

        public int? skontotage3 { get => _Skontotage3; set => _Skontotage3 = value; }

        public int? skontopz4 { get => _Skontopz4; set => _Skontopz4 = value; }

        public int? skontotage4 { get => _Skontotage4; set => _Skontotage4 = value; }

        public string skontofreikz { get => _Skontofreikz; set => _Skontofreikz = value; }

        public string gegenbuchkz { get => _Gegenbuchkz; set => _Gegenbuchkz = value; }

        public string verbuchkz { get => _Verbuchkz; set => _Verbuchkz = value; }

        /// <summary>
        /// Never returns null: an unset or null-assigned quantity reads as 1, so getDatensatz
        /// writes "1" in the menge column unless a value was set.
        /// </summary>
        public decimal? menge { get
            {
                if (!_Menge.HasValue) return 1m; else return _Menge;
            }
            set => _Menge = value; }

        /// <summary>
        /// Non-nullable and written only by getDatensatzKurzForm. It defaults to 0, and its text
        /// follows the current culture's decimal separator.
        /// </summary>
        public decimal MengeAlternativ { get => mengeAlternativ; set => mengeAlternativ = value; }

        public string extart { get => _Extart; set => _Extart = value; }

        public string extid { get => _Extid; set => _Extid = value; }

        public string kost { get => _Kost; set => _Kost = value; }
        public string kotraeger { get => koTraeger; set => koTraeger = value; }

        public decimal? kobetrag { get => _Kobetrag; set => _Kobetrag = value; }

        public string koperiode { get => _Koperiode; set => _Koperiode = value; }

        public string koextart { get => _Koextart; set => _Koextart = value; }

        public string koextid { get => _Koextid; set => _Koextid = value; }

        /// <summary>
        /// Non-nullable like satzart, so an unset status is exported as "0".
        /// </summary>
        public int verbuchstatus { get => _Verbuchstatus; set => _Verbuchstatus = value; }

        public int? archivnr { get => _Archivnr; set => _Archivnr = value; }

        /// <summary>
        /// Exported under the header "dokumentennr".
        /// </summary>
        public string dokument { get => _Dokumentennr; set => _Dokumentennr = value; }



        /// <summary>
        /// Builds the seven-field short line in this order: BMDKennzahl, konto, KontoPerson,
        /// NameDesTeilnehmers, KurzformIDNummer, MengeAlternativ, UserKuerzel. A null string adds
        /// nothing, so its field is empty. This line has no matching header method.
        /// </summary>
        public string getDatensatzKurzForm()
        {
            string strSeparator = ";";
            string strSatz = string.Empty;

            strSatz += BMDKennzahl + strSeparator
                + konto + strSeparator
                + KontoPerson + strSeparator
                + NameDesTeilnehmers + strSeparator
                + KurzformIDNummer +  strSeparator
                + MengeAlternativ.ToString() + strSeparator
                + UserKuerzel 

                ;

            return strSatz;
        }
        /// <summary>
        /// Erstellt den Datensatz im BMD-Format
        /// </summary>
        /// <returns></returns>
        public string getDatensatz()
        {
            string strSeparator = ";";
            string strSatz = string.Empty;

            // Concatenation order must match getUeberschriften field for field. Nullable numbers
            // call Nullable.ToString, which yields an empty string when unset, and decimals use
            // the current culture. For example, betrag 12.5 becomes "12,5" under a German culture
            // but "12.5" under an invariant one. String fields that are null contribute nothing,
            // and the last field has no trailing separator.
            strSatz += satzart + strSeparator
            + konto + strSeparator
            + gkonto + strSeparator
            + buchdatumString + strSeparator
            + belegdatumString + strSeparator
            + belegnr + strSeparator
            + betrag.ToString() + strSeparator
            + steuer.ToString() + strSeparator
            + buchtyp.ToString() + strSeparator
            + buchsymbol + strSeparator
            + prozent.ToString() + strSeparator
            + steuercode.ToString() + strSeparator
            + buchcode.ToString() + strSeparator
            + periode.ToString() + strSeparator
            + valutadatumString + strSeparator
            + leistungszeitraumString + strSeparator
            + zziel.ToString() + strSeparator
            + skontopz.ToString() + strSeparator
            + skontotage.ToString() + strSeparator
            + skontopz2.ToString() + strSeparator
            + skontotage2.ToString() + strSeparator
            + skontopz3.ToString() + strSeparator
            + skontotage3.ToString() + strSeparator
            + skontopz4.ToString() + strSeparator
            + skontotage4.ToString() + strSeparator
            + skontofreikz + strSeparator
            + gegenbuchkz + strSeparator
            + verbuchkz + strSeparator
            + menge.ToString() + strSeparator
            + extart + strSeparator
            + extid + strSeparator
            + kost + strSeparator
            + kobetrag.ToString() + strSeparator
            + koperiode + strSeparator
            + koextart + strSeparator
            + koextid + strSeparator
            + verbuchstatus.ToString() + strSeparator
            + archivnr.ToString() + strSeparator
            + dokument;

            return strSatz;
        }

        /// <summary>
        /// Static because the header does not depend on any instance. The labels mostly equal the
        /// property names, but leistungszeitraum appears as "leistungsdatum" and dokument as
        /// "dokumentennr".
        /// </summary>
        public static string getUeberschriften()
        {
            string strSeparator = ";";

            string strUeberschrift = "satzart" + strSeparator + "konto" + strSeparator + "gkonto" + strSeparator
                + "buchdatum" + strSeparator + "belegdatum" + strSeparator + "belegnr" + strSeparator
                + "betrag" + strSeparator + "steuer" + strSeparator + "buchtyp" + strSeparator + "buchsymbol" + strSeparator
                + "prozent" + strSeparator + "steuercode" + strSeparator + "buchcode" + strSeparator
                + "periode" + strSeparator + "valutadatum" + strSeparator + "leistungsdatum" + strSeparator
                + "zziel" + strSeparator + "skontopz" + strSeparator + "skontotage" + strSeparator
                + "skontopz2" + strSeparator + "skontotage2" + strSeparator + "skontopz3" + strSeparator + "skontotage3" + strSeparator + "skontopz4" + strSeparator + "skontotage4" + strSeparator
                + "skontofreikz" + strSeparator + "gegenbuchkz" + strSeparator + "verbuchkz" + strSeparator + "menge" + strSeparator
                + "extart" + strSeparator + "extid" + strSeparator + "kost" + strSeparator + "kobetrag" + strSeparator + "koperiode" + strSeparator + "koextart" + strSeparator
                + "koextid" + strSeparator + "verbuchstatus" + strSeparator + "archivnr" + strSeparator + "dokumentennr";

            return strUeberschrift;
        }

        /// <summary>
        /// Backing fields for the properties above. Nullable types let getDatensatz tell an unset
        /// value from zero.
        /// </summary>
        private decimal? _Betrag;
        private string _Dokumentennr;
        private int? _Archivnr;
        private int _Verbuchstatus;
        private string _Koextid;
        private string _Koextart;
        private string _Koperiode;
        private decimal? _Kobetrag;
        private string _Kost;
        private string _Extid;
        private string _Extart;
        /// <summary>
        /// Null here is reported as 1 by the menge getter.
        /// </summary>
        private decimal? _Menge;
        private string _Verbuchkz;
        private string _Gegenbuchkz;
        private string _Skontofreikz;
        private int? _Skontotage4;
        private int? _Skontopz4;
        private int? _Skontotage3;
        private int? _Skontopz3;
        private int? _Skontotage2;
        private int? _Skontopz2;
        private int? _Skontotage;
        private int? _Skontopz;
        private int? _Zziel;
        private DateTime? _Leistungszeitraum;
        private DateTime? _Valutadatum;
        private int? _Periode;
        private int? _Buchcode;
        private int? _Steuercode;
        private decimal? _Prozent;
        private string _Buchsymbol;
        private int? _Buchtyp;
        private decimal? _Steuer;
        private string _Belegnr;
        private DateTime? _Belegdatum;
        private DateTime? _Buchdatum;
        private string _Gkonto;
        private string _Konto;

        private int _Satzart;

        private string kostenstelleKursdefinition;
        private string bMDKennzahl;
        private string nameDesTeilnehmers;
        private string kurzformIDNummer;

        private string kontoPerson;


        private int _gustokz;
        private string _text;
        private decimal mengeAlternativ;
        private string koTraeger;
    }
}

/*
 * Represents one person master-data row of ten string fields and renders it as semicolon-separated
 * text. getUeberschriften yields the header line and getDatensatz the matching data line, both in
 * the same fixed column order. Neither adds a line break, and values are inserted as they are.
 */
namespace BMDSchnittstelle
{
    public class PersonenStammdaten
    {
        public string Konto { get => konto; set => konto = value; }
        public string Nachname { get => nachname; set => nachname = value; }
        public string Vorname { get => vorname; set => vorname = value; }
        public string Anrede { get => anrede; set => anrede = value; }
        public string Matchcode { get => matchcode; set => matchcode = value; }
        public string Strasse { get => strasse; set => strasse = value; }
        public string Postleitzahl { get => postleitzahl; set => postleitzahl = value; }
        public string Land { get => land; set => land = value; }
        public string EMail { get => eMail; set => eMail = value; }
        public string Telefonnummer { get => telefonnummer; set => telefonnummer = value; }

        public string getDatensatz()
        {
            string strSeparator = ";";
            string strSatz = string.Empty;

            // Null properties become empty fields because string concatenation treats null as
            // empty, so unset values still hold their column; e.g. Konto "1000" and Nachname
            // "Test" with the rest unset give "1000;Test;;;;;;;;".
            strSatz += Konto + strSeparator
            + Nachname + strSeparator
            + Vorname + strSeparator
            + Anrede + strSeparator
            + Matchcode + strSeparator
            + Strasse + strSeparator
            + Postleitzahl + strSeparator
            + Land + strSeparator
            + EMail + strSeparator
            +Telefonnummer;

            return strSatz;
        }
        public string getUeberschriften()
        {
            string strSeparator = ";";

            // The column order here must match getDatensatz; adding, removing or reordering a
            // field in one needs the same change in the other.
            string strUeberschrift = "Konto-Nr" + strSeparator + "Nachname" + strSeparator + "Vorname" + strSeparator
                + "Anrede" + strSeparator + "Matchcode" + strSeparator + "Straße" + strSeparator + "Postleitzahl" + strSeparator
                + "Land" + strSeparator + "Mail" + strSeparator + "Telefonnummer";
            return strUeberschrift;
        }




        private string konto;
        private string nachname;
        private string vorname;
        private string anrede;
        private string matchcode;
        private string strasse;
        private string postleitzahl;
        private string land;
        private string eMail;
        private string telefonnummer;
    }
}

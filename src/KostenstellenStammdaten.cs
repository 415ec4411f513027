/*
 * Describes one cost-accounting master record: a type, a number and a name. It turns the record
 * into a three-field semicolon-separated line and a matching header line. The type is written as
 * the enum's integer value.
 */
namespace BMDSchnittstelle
{
    public class KostenstellenStammdaten
    {
        public koTyp Kostentyp { get => kostentyp; set => kostentyp = value; }
        public int Kostennummer { get => kostennummer; set => kostennummer = value; }
        public string Bezeichnung { get => bezeichnung; set => bezeichnung = value; }

        /// <summary>
        /// Casting Kostentyp to int writes its number, not its name. For example, Kostenträger with
        /// number 10 and name X gives "2;10;X".
        /// </summary>
        public string getDatensatz()
        {
            string strSeparator = ";";
            string strSatz = string.Empty;

            strSatz += (int)Kostentyp + strSeparator
            + Kostennummer + strSeparator
          + Bezeichnung ;

            return strSatz;
        }
        public string getUeberschriften()
        {
            string strSeparator = ";";

            string strUeberschrift = "Kostentyp" + strSeparator + "Kostennummer" + strSeparator + "Bezeichnung";

            return strUeberschrift;


        }

        /// <summary>
        /// The explicit values 1 to 5 are what gets exported, so renumbering them changes the
        /// output.
        /// </summary>
        public enum koTyp
        {
            Kostenstelle = 1,
            Kostenträger = 2,
            Abteilung = 3,
            Dimension = 4,
            Geschäftsbereich = 5
        }

        private koTyp kostentyp;
        private int kostennummer;
        private string bezeichnung;
    }
    }

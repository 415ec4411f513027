/*
 * Shared helpers of the data layer: DataTable XML read-back and per-rate VAT accumulation for the
 * UST detail tables, the next booking batch number, lookups on the default XPO session, a lazily
 * created holder for the connection and settings, file and gzip helpers, a replication journal
 * writer, and small string and date extensions. The two VAT helpers work as a pair:
 * getdtUmsatzsteuerFromString makes sure the text columns NettoBetrag and UST exist, and
 * addRowdtUmsatzsteuer adds the decimal result columns and keeps one row per rate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;

namespace K3Daten
{
    public static class Helpers
    {
        /// <summary>
        /// Liest eine mit DataTable.WriteXml gespeicherte Tabelle zurück (alle Spalten als Text); leer, wenn nichts gespeichert ist
        /// </summary>
        public static DataTable getDataTableFromString(string tabelle)
        {
            DataSet ds = new DataSet();
            // InferSchema makes every inferred column a string column; null or empty text skips
            // reading, so the result is a new table with no columns.
            if (!string.IsNullOrEmpty(tabelle)) ds.ReadXml(new StringReader(tabelle), XmlReadMode.InferSchema);
            // Only the first table of the XML is returned.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public static DataTable getdtUmsatzsteuerFromString(string tabelle)
        {
            DataTable dt = getDataTableFromString(tabelle);
            // Added without a type, so these match the string columns that reading back infers,
            // and even an empty input yields a table addRowdtUmsatzsteuer can work with.
            foreach (string spalte in new[] { "NettoBetrag", "UST" })
                if (!dt.Columns.Contains(spalte)) dt.Columns.Add(spalte);
            return dt;
        }

        /// <summary>
        /// Addiert den Nettobetrag zur Zeile des Steuersatzes (neue Zeile, wenn es keine gibt) und berechnet USTBetrag und BruttoBetrag dieser Zeile neu
        /// </summary>
        public static DataTable addRowdtUmsatzsteuer(DataTable dt, decimal nettoBetrag, decimal ust, bool runden, object zusatz = null)
        {
            foreach (string spalte in new[] { "USTBetrag", "BruttoBetrag" })
                if (!dt.Columns.Contains(spalte)) dt.Columns.Add(spalte, typeof(decimal));
            // The rate cell is converted with Convert.ToDecimal, so a rate stored as text ("20")
            // still matches 20m.
            DataRow row = dt.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToDecimal(r["UST"]) == ust);
            if (row == null)
            {
                row = dt.NewRow();
                row["NettoBetrag"] = 0m;
                row["UST"] = ust;
                dt.Rows.Add(row);
            }
            // The tax is recomputed on the accumulated net of the rate: a row at 20 with net 100
            // plus 50 gives netto 150, steuer 30 and brutto 180.
            decimal netto = Convert.ToDecimal(row["NettoBetrag"]) + nettoBetrag;
            decimal steuer = netto * ust / 100;
            // AwayFromZero turns 1.005 into 1.01 (banker's rounding would give 1.00); adding 0.00m
            // gives the result at least two decimal places, so 30 becomes 30.00.
            if (runden) steuer = Math.Round(steuer, 2, MidpointRounding.AwayFromZero) + 0.00m;
            row["NettoBetrag"] = netto;
            row["USTBetrag"] = steuer;
            row["BruttoBetrag"] = netto + steuer;
            return dt;
        }

        public static int getBuchhaltungsstapelNummer(Session session)
        {
            // The highest batch number over all payment dates plus one, or 1 if there are none;
            // the tests set one item to 4 and expect 5.
            return new XPCollection<tblCashTermine>(session).Select(c => c.BuchhaltungsstapelNummer).DefaultIfEmpty(0).Max() + 1;
        }
    }

    public static class dbLookUp
    {
        public static IEnumerable<tblTarifeTeilnehmer> getTarifByVerrechnungsID(tblTarifeTeilnehmer verrechnung)
        {
            // The query is deferred and runs on the default session whenever the result is
            // enumerated.
            return new XPCollection<tblTarifeTeilnehmer>(XpoDefault.Session).Where(t => t.VerrechnungsID == verrechnung);
        }

        public static tblCashTermine getCashTerminByID(string id)
        {
            // The ID is compared as text, so "42" matches but "042" or " 42" does not; no match
            // gives null.
            return new XPCollection<tblCashTermine>(XpoDefault.Session).FirstOrDefault(c => c.AutoIDCashTermin.ToString() == id);
        }

        public static tblTeilnehmer getTeilnehmerByID(int id)
        {
            return new XPCollection<tblTeilnehmer>(XpoDefault.Session).FirstOrDefault(t => t.TNID == id);
        }
    }

    public class globaleWerte
    {
        private static globaleWerte instanz;

        public static globaleWerte Instance()
        {
            // Created on the first call and shared for the rest of the process, so settings such
            // as nutzeReplikation persist between uses.
            if (instanz == null) instanz = new globaleWerte();
            return instanz;
        }

        public K3DBAL.dbConnection dbConnect;
        /// <summary>Einstellung: Änderungen für die Replikation protokollieren (aus, solange nicht eingeschaltet)</summary>
        public bool nutzeReplikation;
    }

    public class replikationsStatus
    {
        public enum propClass { tblCashTermine }
        public enum repStatus { Update }
    }

    public enum internExtern { intern, extern1 }

    public static class streamHelper
    {
        public static string AssemblyDirectory
        {
            // GetExecutingAssembly is the assembly holding streamHelper; the CodeBase URI is
            // unescaped, so "%20" becomes a space before the folder is taken.
            get { return Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path)); }
        }

        public static byte[] Decompress(MemoryStream gepackt)
        {
            using (var entpackt = new MemoryStream())
            using (var gzip = new GZipStream(gepackt, CompressionMode.Decompress))
            {
                gzip.CopyTo(entpackt);
                return entpackt.ToArray();
            }
        }

        public static void ConvertMemoryStreamToFileStream(MemoryStream stream, string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            // ToArray copies the whole buffer regardless of the stream's position; an existing
            // file is overwritten.
            File.WriteAllBytes(fileName, stream.ToArray());
        }

        public static void setReplikationsEintraege(replikationsStatus.propClass tabelle, replikationsStatus.repStatus status, Guid repGuid)
        {
            // One journal row per call, with the enum names as text and the local time; with a
            // UnitOfWork session, Save only schedules the row until CommitChanges.
            new tblReplikation(XpoDefault.Session) { Tabelle = tabelle.ToString(), Status = status.ToString(), RepGuid = repGuid, Zeitpunkt = DateTime.Now }.Save();
        }
    }

    public static class StringAndMiscExtensions
    {
        public static string Umlaute(this string text)
        {
            // "Müller" gives "Mueller" and "Straße" gives "Strasse".
            return text.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss");
        }

        public static string replaceUnSupportedSigns(this string text)
        {
            // Semicolons, quotes and line breaks each become a space, so a value cannot split a
            // CSV field or line and its length stays the same.
            return text.Replace(";", " ").Replace("\"", " ").Replace("'", " ").Replace("\r", " ").Replace("\n", " ");
        }

        public static string add0IfNeeded(this string text)
        {
            return text.Length == 1 ? "0" + text : text;
        }

        public static DateTime FirstDateOfTheMonth(this DateTime datum)
        {
            // Drops the time of day along with the day.
            return new DateTime(datum.Year, datum.Month, 1);
        }

        /// <summary>Der Umsatzsteuersatz, der für den Veranstalter gilt</summary>
        public static int vatTranslator(this int umsatzsteuerWert, tblTeilnehmer veranstalter)
        {
            return umsatzsteuerWert;
        }
    }
}

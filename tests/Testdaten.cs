/*
 * Builds a fixed data set in the given session: two organizers, two payers with debtor numbers and
 * one without, one course pool, two courses with cost centres, a tariff, a 10 % discount-card
 * membership and a stored document. Each invoice position is a tblCashTermine row with its own
 * tblTarifeTeilnehmer, and rows sharing a group number form one document. Sonderfaelle adds
 * further documents only when a test calls it. Einstellungen writes both settings files the way
 * the dialogs save them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using BMDSchnittstelle;
using DevExpress.Xpo;
using K3.Abstract;
using K3Daten;

namespace BMDSchnittstelle.Tests
{
    /// <summary>
    /// Ein kleiner Datenbestand rund um den Vormonat: Rechnungen mit zwei Steuersätzen, Rabattkarte, Gutschrift,
    /// entwertete Rechnung, ein Zahler ohne Debitorennummer und eine Rechnung des laufenden Monats
    /// </summary>
    public class Testdaten
    {
        /// <summary>
        /// The first day of last month; in January, AddMonths moves it to the previous December.
        /// </summary>
        public static readonly DateTime Vormonat = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
        private readonly Session s;
        public tblTeilnehmer VeranstalterNord, VeranstalterSued, Huber, Gruber, Wimmer;
        public tblCashTermine Re1001, Re1002, Gu2001, Storno1003, Re1004, Laufend1005;
        private readonly tblKursTimelineMainEntry kursNord;
        private readonly tblTarife tarif;

        public Testdaten(Session session)
        {
            s = session;
            // Organizers get no first name, salutation or debtor record.
            VeranstalterNord = Person("Bildungswerk Nord", null, null);
            VeranstalterSued = Person("Seminarhaus Süd", null, null);
            Huber = Person("Huber", "Maria", "Frau", "20001");
            Gruber = Person("Gruber", "Josef", "Herr", "20002");
            // Created without a debtor number, which is the case the pre-check reports.
            Wimmer = Person("Wimmer", "Peter", "Herr");
            var pool = Speichern(new tblKursPool(s) { KostenstelleGrundumsatz = "120000" });
            kursNord = Speichern(new tblKursTimelineMainEntry(s) { Kursnummer = "K 01", DisplayedKursName = "Buchhaltung Grundkurs", CostCentre = 120100, KursIDReftblKursPool = pool, VeranstalterAdresse = VeranstalterNord });
            var kursSued = Speichern(new tblKursTimelineMainEntry(s) { Kursnummer = "K 02", DisplayedKursName = "Lohnverrechnung", CostCentre = 120200, KursIDReftblKursPool = pool, VeranstalterAdresse = VeranstalterSued });
            Speichern(new tblKursTimeline(s) { GuidKursID = kursNord, EndTime = Vormonat.AddDays(20) });
            tarif = Speichern(new tblTarife(s) { Description = "Kursgebühr Standard", ErloeskontoGrundumsatz = "4100", KostenstelleGrundumsatz = "110000" });
            Speichern(new tblMitgliedschaft(s) { Description = "Rabattkarte 10%", RabattkarteGet = true, RabattkarteProzent = true, RabattInProzent = 10, ErloeskontoGrundumsatz = "4190", Buchhaltungssondernummer = "RK10" });
            // Stored under id 5, which only Re1001 points to; every other row gets docID 9.
            Speichern(new centralGeneratedDocuments(s) { centralStorageID = 5, DocName = "Rechnung_1001.docx", docExt = ".docx", doc = Dokument("Rechnung 1001") });

            // Group 1001 has three rows: 100 and 50 net at 20 % and 40 net at 10 %.
            Re1001 = Rechnung(1001, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(9), 100m, 20m);
            Rechnung(1001, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(9), 50m, 20m);
            Rechnung(1001, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(9), 40m, 10m);
            Re1002 = Rechnung(1002, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(11), 200m, 20m);
            // The value 24.00 equals 10 % of 240, the gross of this 200-net row at 20 %.
            Re1002.RabattkartenSpeicher = "<DocumentElement><Rabattkarten><Rabattkartenname>Rabattkarte 10%</Rabattkartenname><Value>24.00</Value></Rabattkarten></DocumentElement>";
            // Group 0 with a credit-note group makes this row credit note 2001.
            Gu2001 = Rechnung(0, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(14), 50m, 20m);
            Gu2001.GroupForGutschrift = 2001;
            Storno1003 = Rechnung(1003, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(15), 80m, 20m);
            Storno1003.entwertet = true;
            Re1004 = Rechnung(1004, Wimmer, kursSued, tarif, VeranstalterSued, Vormonat.AddDays(16), 150m, 20m);
            // Dated on the first day of the current month, so it falls outside the previous month
            // and has no course.
            Laufend1005 = Rechnung(1005, Huber, null, tarif, VeranstalterNord, DateTime.Today.AddDays(1 - DateTime.Today.Day), 120m, 20m);
            // Assigned after the row was created, so it is saved again.
            Re1001.docID = 5;
            Re1001.Save();
        }

        /// <summary>
        /// Weitere Belege des Vormonats: zwei Steuersätze mit Rabattkarte (1006), ohne Besteller (1007), Gutschriftgruppen,
        /// deren Mitglieder schon über eine Rechnung (2002) oder als entwertete Gutschrift (2003) kommen, und eine entwertete
        /// Position einer Rechnungsgruppe mit eigener Gutschriftgruppe (2004)
        /// </summary>
        public void Sonderfaelle()
        {
            Rechnung(1006, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(2), 100m, 20m).RabattkartenSpeicher = Re1002.RabattkartenSpeicher;
            Rechnung(1006, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(2), 40m, 10m);
            Rechnung(1007, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(3), 10m, 20m).Besteller = null;
            Rechnung(1008, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(4), 30m, 20m).GroupForGutschrift = 2002;
            Rechnung(0, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(5), 10m, 20m).GroupForGutschrift = 2002;
            Rechnung(1009, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(4), 20m, 20m).GroupForGutschrift = 2003;
            var gutschrift = Rechnung(0, Gruber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(5), 5m, 20m);
            gutschrift.GroupForGutschrift = 2003;
            gutschrift.entwertet = true;
            var storno = Rechnung(1010, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(6), 70m, 20m);
            storno.GroupForGutschrift = 2004;
            storno.entwertet = true;
            Rechnung(1010, Huber, kursNord, tarif, VeranstalterNord, Vormonat.AddDays(6), 60m, 20m);
        }

        /// <summary>
        /// Saves and returns the object so that creation and saving fit into one expression.
        /// </summary>
        private T Speichern<T>(T obj) where T : XPBaseObject
        {
            obj.Save();
            return obj;
        }

        private tblTeilnehmer Person(string nachname, string vorname, string anrede, string debitorenNummer = null)
        {
            var p = Speichern(new tblTeilnehmer(s) { Nachname = nachname, Vorname = vorname, Anrede = anrede, Strasse = "Hauptplatz 1", Postleitzahl = "4020", Land = "AT" });
            // A debtor record exists only when a number is given.
            if (debitorenNummer != null) Speichern(new tblDebitorenKreditorenManagement(s) { RefTotblTeilnehmerDeKr = p, DebitorenNummer = debitorenNummer });
            return p;
        }

        private tblCashTermine Rechnung(int gruppe, tblTeilnehmer zahler, tblKursTimelineMainEntry kurs, tblTarife tarif, tblTeilnehmer veranstalter, DateTime datum, decimal netto, decimal ust)
        {
            // Each position gets its own tariff assignment, running 20 days from the document
            // date.
            var tt = Speichern(new tblTarifeTeilnehmer(s) { RefToTeilnehmer = zahler, GuidIDFromCourse = kurs, RefIDToTarif = tarif, FromDate = datum, ToDate = datum.AddDays(20) });
            return Speichern(new tblCashTermine(s)
            {
                GroupForSummaryInt = gruppe, Besteller = zahler, ReferenzTeilnehmerTarif = tt, VeranstalterAdresse = veranstalter, dokErstelltAm = datum,
                Ausfuehrungstermin = datum, docID = 9, processedSpecialESR = true, UmsatzSteuerHauptbetrag = 20m, repGuid = Guid.NewGuid(),
                UmsatzsteuerDetailBetraege = "<DocumentElement><Umsatzsteuer><NettoBetrag>" + netto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</NettoBetrag><UST>" + ust + "</UST></Umsatzsteuer></DocumentElement>"
            });
        }

        /// <summary>Ein .docx, so abgelegt, wie das Programm Dokumente speichert</summary>
        private static byte[] Dokument(string text)
        {
            var docx = new MemoryStream();
            // leaveOpen keeps the stream usable, and disposing the archive writes the zip before
            // ToArray reads it.
            using (var zip = new ZipArchive(docx, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(zip.CreateEntry("word/document.xml").Open(), Encoding.UTF8))
                w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + text + "</w:t></w:r></w:p></w:body></w:document>");
            var ser = new MemoryStream();
            // The zipped bytes are wrapped in a MemoryStream and binary-serialized, then
            // gzip-compressed below.
            new BinaryFormatter().Serialize(ser, new MemoryStream(docx.ToArray()));
            var gz = new MemoryStream();
            using (var g = new GZipStream(gz, CompressionMode.Compress, true)) g.Write(ser.ToArray(), 0, (int)ser.Length);
            return gz.ToArray();
        }

        /// <summary>Beide Einstellungen des Mandanten, wie sie die Dialoge speichern</summary>
        public static PropertiesForBMD Einstellungen(string austauschOrdner, string mandant = "")
        {
            // Payers without a debtor number fall back to the standard account 29999.
            var props = new PropertiesForBMD { pathToDocumentsExchange = austauschOrdner, RegelFuerFehlendeDebitorenNummer = PropertiesForBMD.fehlendeDebitorenNummer.StandardNummerVerwenden, StandardDebitorenKonto = "29999", KennzahlBMDFuerKurzFormImport = "KZ7" };
            props.PraefixeBuchungen.Add(new BelegAbkuerzungen { Code = "AR" });
            props.PraefixeBuchungen.Add(new BelegAbkuerzungen { Code = "GU", IsGutschrift = true });
            // Three prefixes: AR for invoices, GU for credit notes and ST for cancelled documents.
            props.PraefixeBuchungen.Add(new BelegAbkuerzungen { Code = "ST", IsEntwertet = true });
            // Only "Frau" has a code, which is why the person export shows 2 for her and "Herr"
            // unchanged.
            props.MatchcodeAnrede.Add(new anredeCodes { Anrede = "Frau", Code = "2" });
            // An empty client name selects the default client's files.
            frmPropertiesKontenrahmen.speichereEinstellungen(props, frmPropertiesKontenrahmen.einstellungsDatei("PropertiesForBMD", mandant));
            frmPropertiesKontenrahmen.speichereEinstellungen(new PropertiesKontenrahmen(), frmPropertiesKontenrahmen.einstellungsDatei("Kontenrahmen", mandant));
            return props;
        }
    }
}

/*
 * Drives the export form end to end with xUnit: each test writes BMD settings through
 * Testdaten.Einstellungen, acts inside ui.Bedienen, picks the previous month with ui.Zeitraum and
 * clicks a button by its control name. Results are checked on the CSV lines from ui.Datei, reduced
 * with Feld and Kurz to columns named in Buchungsstapel.getUeberschriften, on the
 * inBuchhaltungUebertragen flags of the Testdaten payment dates, and on ui.Meldungen. Message
 * texts are read from the form's private fields, so the tests follow any change of wording.
 */
using System;
using System.IO;
using System.Linq;
using BMDSchnittstelle;
using Xunit;

namespace BMDSchnittstelle.Tests
{
    public class BuchungsstapelTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own interface and data.
        /// </summary>
        private readonly Oberflaeche ui = new Oberflaeche();
        private readonly Testdaten daten;

        public BuchungsstapelTests()
        {
            daten = new Testdaten(ui.Session);
        }

        /// <summary>
        /// Picks the field at the position of the named header column; a name not in the header
        /// gives index -1 and throws.
        /// </summary>
        private static string Feld(string zeile, string spalte) => zeile.Split(';')[Array.IndexOf(Buchungsstapel.getUeberschriften().Split(';'), spalte)];

        /// <summary>
        /// Joins the chosen fields with semicolons, for example konto, belegnr and betrag giving
        /// "20002;1003;96,00".
        /// </summary>
        private static string Kurz(string zeile, params string[] spalten) => string.Join(";", spalten.Select(s => Feld(zeile, s)));

        [Fact]
        public void Buchungsstapel_erzeugen_schreibt_RE_GU_Storno_markiert_sie_und_zweiter_Lauf_bleibt_leer()
        {
            string austausch = Path.Combine(ui.Ordner, "Austausch");
            Testdaten.Einstellungen(austausch);
            // With 4 as the highest existing batch number, the new batch must get 5, checked
            // below.
            daten.Re1004.BuchhaltungsstapelNummer = 4;
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelerzeugen");
                string[] z = ui.Datei("EXTF_Buchungsstapel*.csv");
                Assert.Equal(Buchungsstapel.getUeberschriften(), z[0]);
                Assert.Contains(";zziel;skontopz;skontotage;skontopz2;skontotage2;", z[0]);
                // Gross, tax and net per line: 150 net at 20 percent gives tax 30 and gross 180.
                // Invoices carry AR, the credit note GU with buchcode 2, and the storno ST with
                // positive tax.
                Assert.Equal(new[]
                {
                    "20001;4100;1001;180,00;-30,00;1;AR;150,00",
                    "20001;4100;1001;44,00;-4,00;1;AR;40,00",
                    "20002;4100;1002;264,00;-44,00;1;AR;220,00",
                    "20002;4190;1002;-24,00;4,00;1;AR;20,00",
                    "20001;4100;2001;60,00;-10,00;2;GU;50,00",
                    "29999;4100;1004;180,00;-30,00;1;AR;150,00",
                    "20002;4100;1003;96,00;16,00;1;ST;96,00",
                }, z.Skip(1).Select(l => Kurz(l, "konto", "gkonto", "belegnr", "betrag", "steuer", "buchcode", "buchsymbol", "kobetrag")));
                Assert.Equal("0,1", Feld(z[4], "menge"));
                // dokumentennr holds the full path of the PDF written to the exchange folder.
                Assert.Equal(Path.Combine(austausch, "Rechnung_1001.pdf"), Feld(z[1], "dokumentennr"));
                Assert.True(File.Exists(Path.Combine(austausch, "Rechnung_1001.pdf")));
                Assert.Contains(TLS("TLS_Verarbeitungbeendet"), ui.Meldungen);
                foreach (var c in new[] { daten.Re1001, daten.Re1002, daten.Gu2001, daten.Storno1003, daten.Re1004 })
                    Assert.True(c.inBuchhaltungUebertragen && c.BuchhaltungsstapelNummer == 5 && c.BuchhaltungsstapelDatum == DateTime.Today);
                Assert.False(daten.Laufend1005.inBuchhaltungUebertragen);
                // The marks must also reach the XML data store on disk.
                Assert.Contains("inBuchhaltungUebertragen=\"True\"", File.ReadAllText(Path.Combine(ui.Ordner, "K3Daten.xml")));

                // The second run finds nothing left to transfer, so ui.Datei yields a single line.
                ui.Klicken("btnBuchungsstapelerzeugen");
                Assert.Single(ui.Datei("EXTF_Buchungsstapel*.csv"));
            });
        }

        /// <summary>
        /// Lines the final and trial short forms of the previous month must both produce.
        /// </summary>
        private static readonly string[] KurzformVormonat =
        {
            "KZ7;20001;;Huber Maria;;1;", "KZ7;20001;;Huber Maria;;1;", "KZ7;20002;;Gruber Josef;;1;", "KZ7;20002;;Gruber Josef;RK10;0,1;",
            "KZ7;20001;;Huber Maria;;1;", "KZ7;29999;;Wimmer Peter;;1;",
        };

        /// <summary>
        /// True if any of the six items was marked; trial runs must keep it false.
        /// </summary>
        private bool Markiert => new[] { daten.Re1001, daten.Re1002, daten.Gu2001, daten.Storno1003, daten.Re1004, daten.Laufend1005 }.Any(c => c.inBuchhaltungUebertragen);

        /// <summary>
        /// Document numbers created by daten.Sonderfaelle; Sonderzeilen keeps only lines with these
        /// numbers.
        /// </summary>
        private static readonly string[] Sonderbelege = { "1006", "1007", "1010", "2002", "2003", "2004" };

        /// <summary>
        /// Document 1006 is booked per tax rate: 120 net at 20 percent gives 144 gross, 40 at 10
        /// percent gives 44, and the discount appears once as -24 gross.
        /// </summary>
        private static readonly string[] RabattUndGutschriften =
        {
            "20002;1006;144,00;-24,00;20;1;120,00", "20002;1006;-24,00;4,00;20;1;20,00", "20002;1006;44,00;-4,00;10;1;40,00",
            "20001;1007;12,00;-2,00;20;1;10,00", "20001;2002;12,00;-2,00;20;2;10,00",
        };

        private static string[] Sonderzeilen(string[] zeilen) =>
            zeilen.Where(z => Sonderbelege.Contains(Feld(z, "belegnr"))).Select(z => Kurz(z, "konto", "belegnr", "betrag", "steuer", "prozent", "buchcode", "kobetrag")).ToArray();

        [Fact]
        public void Probe_bucht_Steuersaetze_je_Zeile_den_Rabatt_einmal_und_Gutschriftgruppen_ohne_Doppelte()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            daten.Sonderfaelle();
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelProbe");
                // The trial adds 1010 twice, once as invoice and once with positive tax, and books
                // credit group 2003 with net equal to gross at 6,00.
                Assert.Equal(RabattUndGutschriften.Concat(new[]
                {
                    "20001;1010;72,00;-12,00;20;1;60,00", "20002;2003;6,00;-1,00;20;2;6,00", "20001;1010;84,00;14,00;20;1;84,00",
                }), Sonderzeilen(ui.Datei("EXTF_Buchungsstapel*Probe.csv")));
            });
        }

        [Fact]
        public void Kurzform_unten_bucht_Steuersaetze_je_Zeile_den_Rabatt_einmal_und_Gutschriften_unter_ihrer_Nummer()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            daten.Sonderfaelle();
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelKurzformErzeugen");
                // This button books 2003 with net 5,00 and lists credit note 2004 under its own
                // number.
                Assert.Equal(RabattUndGutschriften.Concat(new[]
                {
                    "20002;2003;6,00;-1,00;20;2;5,00", "20001;1010;72,00;-12,00;20;1;60,00", "20001;2004;84,00;-14,00;20;2;70,00",
                }), Sonderzeilen(TLS("buchungsstapel").Split(new[] { "\r\n" }, StringSplitOptions.None)));
            });
        }

        [Fact]
        public void Buchungsstapel_Probe_schreibt_dieselben_Zeilen_und_markiert_nichts()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelProbe");
                string[] z = ui.Datei("EXTF_Buchungsstapel*Probe.csv");
                // Header plus seven lines, the same count as the final run, with the storno last.
                Assert.Equal(8, z.Length);
                Assert.Equal("20002;1003;96,00", Kurz(z[7], "konto", "belegnr", "betrag"));
                Assert.False(Markiert);
            });
        }

        [Fact]
        public void Laufende_Daten_Probe_nimmt_den_laufenden_Monat_und_offene_Stornos_ohne_Auswahl_und_markiert_nichts()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                // No period is selected; the current-month mode supplies it.
                ui.Klicken("btnLaufendeDatenProbe");
                // Matches speichern's name for the current month: today's year followed by the
                // de-AT month name.
                string[] z = ui.Datei("EXTF_Buchungsstapel" + DateTime.Today.Year + DateTime.Today.ToString("MMMM", new System.Globalization.CultureInfo("de-AT")) + "*Probe.csv");
                Assert.Equal(new[] { "20001;1005;144,00", "20002;1003;96,00" }, z.Skip(1).Select(l => Kurz(l, "konto", "belegnr", "betrag")));
                Assert.False(Markiert);
            });
        }

        [Fact]
        public void Kurzform_erzeugen_schreibt_die_kurzen_Zeilen_und_markiert()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelKurzform");
                // The final short form writes the same lines as its trial and marks the items.
                Assert.Equal(KurzformVormonat, ui.Datei("EXTF_BuchungsstapelKurzform*.csv"));
                Assert.True(daten.Re1002.inBuchhaltungUebertragen);
            });
        }

        [Fact]
        public void Kurzform_Probe_markiert_nichts()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelKurzformProbe");
                Assert.Equal(KurzformVormonat, ui.Datei("EXTF_BuchungsstapelKurzform*Probe.csv"));
                Assert.False(Markiert);
            });
        }

        [Fact]
        public void Laufende_Daten_Kurzform_Probe_nimmt_den_laufenden_Monat()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                ui.Klicken("btnLaufendeDatenProbeKurzform");
                // Only Huber Maria has an item in the current month.
                Assert.Equal(new[] { "KZ7;20001;;Huber Maria;;1;" }, ui.Datei("EXTF_BuchungsstapelKurzform*Probe.csv"));
                Assert.False(Markiert);
            });
        }

        [Fact]
        public void Kurzform_unten_nimmt_die_Rechnungen_des_Monats_mit_Benutzerkuerzel_und_Personenkonto()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelKurzformErzeugen");
                // Lines from this button end with the Windows user name, except the credit note
                // line, which has no personal account and no user.
                string u = Environment.UserName;
                Assert.Equal(new[]
                {
                    "KZ7;20001;20001;Huber Maria;K01;1;" + u, "KZ7;20001;20001;Huber Maria;K01;1;" + u, "KZ7;20002;20002;Gruber Josef;K01;1;" + u,
                    "KZ7;20002;20002;Gruber Josef;RK10;0,1;" + u, "KZ7;20001;;Huber Maria;120000;1;", "KZ7;29999;29999;Wimmer Peter;K02;1;" + u,
                }, ui.Datei("EXTF_BuchungsstapelKurzform*.csv"));
                Assert.True(daten.Gu2001.inBuchhaltungUebertragen);
                // The credit note is marked, but the storno is not.
                Assert.False(daten.Storno1003.inBuchhaltungUebertragen);
            });
        }

        [Fact]
        public void Ohne_Jahr_oder_Monat_oder_Einstellungen_kommt_die_Meldung_und_keine_Datei()
        {
            ui.Bedienen(() =>
            {
                // No settings exist yet, so this click gives TLS_ErstGrundlagendatenerstellen.
                ui.Klicken("btnBuchungsstapelProbe");
                Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
                // Calls loadProps so the newly written settings set the existence flags.
                ui.Handler("loadProps");
                ui.Klicken("btnBuchungsstapelKurzformProbe");
                // With a year but no month, the next two clicks each give the month message.
                ui.Auswaehlen("cboBuchungsJahre", Testdaten.Vormonat.Year.ToString());
                ui.Klicken("btnBuchungsstapelKurzform");
                ui.Klicken("btnPreCheckData");
                Assert.Equal(new[] { TLS("TLS_ErstGrundlagendatenerstellen"), TLS("TLS_Buchungsjahrauswählen"), TLS("TLS_Buchungsmonatauswählen"), TLS("TLS_Buchungsmonatauswählen") }, ui.Meldungen);
                // No message path may leave a CSV in the BMD folder beside the program.
                Assert.Empty(Directory.GetFiles(Path.Combine(Oberflaeche.ExeOrdner, "BMD"), "*.csv"));
                Assert.False(Markiert);
            });
        }

        [Fact]
        public void Fehlende_Debitorennummer_bricht_mit_AbbruchExport_ab_ohne_Markierung_und_Datei()
        {
            var props = Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            props.RegelFuerFehlendeDebitorenNummer = PropertiesForBMD.fehlendeDebitorenNummer.AbbruchExport;
            // The empty organizer name addresses the settings read when no organizer is selected.
            frmPropertiesKontenrahmen.speichereEinstellungen(props, frmPropertiesKontenrahmen.einstellungsDatei("PropertiesForBMD", ""));
            var fehler = Assert.Throws<Exception>(() => ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelerzeugen");
            }));
            // getDebitorenKonto puts the person's name last, so the message ends with it.
            Assert.EndsWith("Wimmer", fehler.Message.Replace("Peter ", ""));
            Assert.Empty(Directory.GetFiles(Path.Combine(Oberflaeche.ExeOrdner, "BMD"), "*.csv"));
            Assert.False(Markiert);
        }

        [Fact]
        public void Mit_Replikation_bekommt_jede_markierte_Rechnung_einen_Journaleintrag()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            // The singleton keeps this setting for the rest of the test process.
            K3Daten.globaleWerte.Instance().nutzeReplikation = true;
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelerzeugen");
            });
            var journal = new DevExpress.Xpo.XPCollection<K3Daten.tblReplikation>(ui.Session).Select(r => r.RepGuid).ToList();
            // Seven journal entries, as many as the booking lines of the previous month.
            Assert.Equal(7, journal.Count);
            Assert.Contains(daten.Gu2001.repGuid, journal);
        }

        /// <summary>
        /// Reads a private instance field of the form by name, used for message texts and for the
        /// generated buchungsstapel text.
        /// </summary>
        private string TLS(string name) => (string)typeof(frmBMDSchnittstelle).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ui.Form);
    }
}

/*
 * Tests that drive the BMD interface window end to end and check settings persistence,
 * chart-of-accounts settings, client selection, the debtor pre-check, the master-data export and
 * the bank and cash reconciliation export. xUnit builds a new instance for each test, so every
 * test gets a fresh Oberflaeche (new temp folder, emptied BMD folder beside the executable) and a
 * Testdaten set saved into its session. Most tests first write settings files through
 * Testdaten.Einstellungen. They then run their steps inside ui.Bedienen, where dialogs are
 * confirmed automatically and message texts are collected. Private form fields are read by
 * reflection through Feld.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using K3Daten;
using Xunit;

namespace BMDSchnittstelle.Tests
{
    public class EinstellungenUndStammdatenTests
    {
        private readonly Oberflaeche ui = new Oberflaeche();
        /// <summary>
        /// Filled in the constructor, after the ui initializer has run, so ui.Session already
        /// exists when the data is saved.
        /// </summary>
        private readonly Testdaten daten;

        public EinstellungenUndStammdatenTests()
        {
            daten = new Testdaten(ui.Session);
        }

        /// <summary>
        /// Reads a private instance field of the form by name, so it only works inside Bedienen,
        /// where ui.Form is set; a misspelled name makes GetField return null and the call fails.
        /// </summary>
        private T Feld<T>(string name) => (T)typeof(frmBMDSchnittstelle).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui.Form);

        [Fact]
        public void Einstellungen_BMD_werden_beim_Schliessen_gespeichert_und_nach_Neustart_geladen()
        {
            // Runs on the object shown in the property-grid dialog that btnLoadProps opens, so the
            // dialog holds this adviser number before the harness closes it.
            ui.Einstellungen = e => ((PropertiesForBMD)e).BeraterNummer = "4711";
            ui.Bedienen(() =>
            {
                // No settings exist yet, because the Oberflaeche constructor deleted the BMD
                // folder.
                Assert.False(Feld<bool>("bmdEinstellungenVorhanden"));
                ui.Klicken("btnLoadProps");
                Assert.True(Feld<bool>("bmdEinstellungenVorhanden"));
            });
            // Checked after Bedienen has returned, because closing the form is what writes this
            // XML file.
            Assert.Contains("<BeraterNummer>4711</BeraterNummer>", File.ReadAllText(Path.Combine(Oberflaeche.ExeOrdner, "BMD", "PropertiesForBMD.xml")));
            // A second Bedienen starts a new form, like a restart, which has to read the value
            // back from the file.
            ui.Bedienen(() => Assert.Equal("4711", Feld<PropertiesForBMD>("PropertiesClass").BeraterNummer));
        }

        [Fact]
        public void Einstellungen_Kontenrahmen_gelten_fuer_den_Export()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            // Removes the default chart-of-accounts file just written, so the first probe export
            // finds none.
            File.Delete(Path.Combine(Oberflaeche.ExeOrdner, "BMD", "Kontenrahmen.xml"));
            ui.Einstellungen = e => ((PropertiesKontenrahmen)e).ErloesKonto20 = "4000";
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelProbe");
                // Single also proves that exactly one message appeared, namely the "create base
                // data first" text.
                Assert.Equal(Feld<string>("TLS_ErstGrundlagendatenerstellen"), ui.Meldungen.Single());
                // The harness closes this dialog after the Einstellungen callback has set the
                // revenue account to 4000, which saves the chart of accounts.
                ui.Klicken("btnOpenKontenrahmen");
                ui.Klicken("btnBuchungsstapelProbe");
                Assert.Equal("4000", ui.Datei("EXTF_Buchungsstapel*Probe.csv")[1].Split(';')[2]);
            });
        }

        [Fact]
        public void Mandantenauswahl_nimmt_nur_die_Rechnungen_des_Veranstalters_mit_seinen_Einstellungen()
        {
            // Settings are stored under the southern organizer's name only, so the empty default
            // client has no settings file.
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"), "Seminarhaus Süd");
            ui.Bedienen(() =>
            {
                ui.Auswaehlen("cbMandantenAuswahl", daten.VeranstalterSued);
                ui.Zeitraum(Testdaten.Vormonat);
                // Only invoice 1004 belongs to the southern organizer in the previous month, hence
                // a count of 1.
                Assert.EndsWith("unverarbeitete Buchungen: </b>1", ui.Steuerelement<DevExpress.XtraEditors.LabelControl>("labelControl1").Text);
                ui.Klicken("btnBuchungsstapelProbe");
                // The sixth column of every booking line after the header holds the document
                // group, and 1004 is the only one.
                Assert.Equal(new[] { "1004" }, ui.Datei("EXTF_Buchungsstapel*Probe.csv").Skip(1).Select(z => z.Split(';')[5]));
                // The empty entry is the default client, and nothing was saved for it in this
                // test.
                ui.Auswaehlen("cbMandantenAuswahl", string.Empty);
                Assert.False(Feld<bool>("bmdEinstellungenVorhanden"));
            });
        }

        [Fact]
        public void PreCheck_nennt_genau_die_Zahler_ohne_Debitorennummer()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            // Adds a debtor record with an empty number for the payer who had none, so the
            // pre-check still treats that payer as lacking one.
            new tblDebitorenKreditorenManagement(ui.Session) { RefTotblTeilnehmerDeKr = daten.Wimmer, DebitorenNummer = "" }.Save();
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnPreCheckData");
                ui.Auswaehlen("cbMandantenAuswahl", daten.VeranstalterNord);
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnPreCheckData");
                // The first run, without a client, lists the payer lacking a number. The second,
                // for the northern organizer, finds none, because that payer's invoice belongs to
                // the southern one.
                Assert.Equal(new[] { Feld<string>("TLS_DebitorenFehlen") + "\r\nPeter Wimmer", Feld<string>("TLS_KeineDebitorenFehlen") }, ui.Meldungen);
            });
        }

        [Fact]
        public void Sachkonten_Exportieren_schreibt_Personen_mit_Anredecode_und_Kostenstellen()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            ui.Bedienen(() =>
            {
                // Only payers with a debtor number are exported. "Frau" maps to code 2 through
                // MatchcodeAnrede, while "Herr" has no mapping and stays as written.
                ui.Klicken("btnExportSachkonten");
                Assert.Equal(new[]
                {
                    new PersonenStammdaten().getUeberschriften(),
                    "20001;Huber;Maria;2;Maria Huber;Hauptplatz 1;4020;AT;;",
                    "20002;Gruber;Josef;Herr;Josef Gruber;Hauptplatz 1;4020;AT;;",
                }, ui.Datei("Personenstammdaten*.csv"));
                // The cost centres come from the two courses' CostCentre values, not from the pool
                // or tariff fields.
                Assert.Equal(new[] { "Kostentyp;Kostennummer;Bezeichnung", "1;120100;Buchhaltung Grundkurs", "1;120200;Lohnverrechnung" }, ui.Datei("Kostenstellenstammdaten*.csv"));
            });
        }

        [Fact]
        public void Bank_und_Kassenabgleich_schreibt_zuerst_den_Kopfsatz_dann_Zahlungen_des_Monats()
        {
            Testdaten.Einstellungen(Path.Combine(ui.Ordner, "Austausch"));
            // Overwrites the default chart of accounts that was just written, so that cash
            // payments book to account 2700.
            frmPropertiesKontenrahmen.speichereEinstellungen(new PropertiesKontenrahmen { KassenKonto = "2700" }, frmPropertiesKontenrahmen.einstellungsDatei("Kontenrahmen", ""));
            daten.Re1001.isProcessedCashTermine = true;
            daten.Re1001.bezahltAm = Testdaten.Vormonat.AddDays(12);
            daten.Re1002.isProcessedCashTermine = true;
            var zahlungen = new paymentAmountStatusList();
            // This payment falls on day 20 of the previous month and is expected in the export.
            // The 50.00 payment a month earlier is expected to be left out.
            zahlungen.Data.Add(new paymentAmountStatus { dateOfPayment = Testdaten.Vormonat.AddDays(19), amountOfPayment = 100.00m });
            zahlungen.Data.Add(new paymentAmountStatus { dateOfPayment = Testdaten.Vormonat.AddMonths(-1), amountOfPayment = 50.00m });
            daten.Re1002.setPaymentAmountStatusList(zahlungen);
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                // The reconciliation button starts disabled, so its handler is invoked directly.
                ui.Handler("btnBankundKassenabgleichProbe_Click");
                string[] z = ui.Datei("EXTF_BankUndKassenabgleich*Probe.csv");
                string von = Testdaten.Vormonat.ToString("yyyyMMdd");
                // The header record covers the first to the last day of the previous month; the
                // last day is the first of the next month minus one day.
                Assert.Matches("^[0-9]+;;RE;;;[0-9]{4}0101;4;" + von + ";" + Testdaten.Vormonat.AddMonths(1).AddDays(-1).ToString("yyyyMMdd") + ";RE [^;]+ " + Testdaten.Vormonat.Year + ";EUR$", z[0]);
                Assert.Equal(Buchungsstapel.getUeberschriften(), z[1]);
                string bezahlt = Testdaten.Vormonat.AddDays(12).ToString("dd.MM.yyyy"), gezahlt = Testdaten.Vormonat.AddDays(19).ToString("dd.MM.yyyy");
                // Only the first seven fields of each payment line are compared. Invoice 1002
                // contributes just its 100.00 payment inside the month.
                Assert.Equal(new[] { "0;20001;2700;" + bezahlt + ";" + bezahlt + ";BA1001;120,00;", "0;20002;2700;" + gezahlt + ";" + gezahlt + ";BA1002;100,00;" },
                    z.Skip(2).Select(l => string.Join(";", l.Split(';').Take(7)) + ";"));
                // A probe run must not mark the invoice as transferred to cash accounting.
                Assert.False(daten.Re1001.inBuchhaltungUebertragenKasse);
            });
        }
    }
}

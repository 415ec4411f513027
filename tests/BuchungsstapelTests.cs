using System;
using System.IO;
using System.Linq;
using BMDSchnittstelle;
using Xunit;

namespace BMDSchnittstelle.Tests
{
    public class BuchungsstapelTests
    {
        private readonly Oberflaeche ui = new Oberflaeche();
        private readonly Testdaten daten;

        public BuchungsstapelTests()
        {
            daten = new Testdaten(ui.Session, null);
        }

        private static string Feld(string zeile, string spalte) => zeile.Split(';')[Array.IndexOf(Buchungsstapel.getUeberschriften().Split(';'), spalte)];

        private static string Kurz(string zeile, params string[] spalten) => string.Join(";", spalten.Select(s => Feld(zeile, s)));

        [Fact]
        public void Buchungsstapel_erzeugen_schreibt_RE_GU_Storno_markiert_sie_und_zweiter_Lauf_bleibt_leer()
        {
            string austausch = Path.Combine(ui.Ordner, "Austausch");
            Testdaten.Einstellungen(austausch);
            ui.Bedienen(() =>
            {
                ui.Zeitraum(Testdaten.Vormonat);
                ui.Klicken("btnBuchungsstapelerzeugen");
                string[] z = ui.Datei("EXTF_Buchungsstapel*.csv");
                Assert.Equal(Buchungsstapel.getUeberschriften(), z[0]);
                Assert.Equal(new[]
                {
                    "20001;4100;1001;180,00;-30,00;1;AR;150,00",
                    "20001;4100;1001;44,00;-7,33;1;AR;36,67",
                    "20002;4100;1002;264,00;-44,00;1;AR;220,00",
                    "20002;4190;1002;-24,00;4,00;1;AR;20,00",
                    "20001;4100;0;60,00;-10,00;2;GU;60,00",
                    "29999;4100;1004;180,00;-30,00;1;AR;150,00",
                    "20002;4100;1003;96,00;16,00;1;ST;96,00",
                }, z.Skip(1).Select(l => Kurz(l, "konto", "gkonto", "belegnr", "betrag", "steuer", "buchcode", "buchsymbol", "kobetrag")));
                Assert.Equal("0,1", Feld(z[4], "menge"));
                Assert.Equal(Path.Combine(austausch, "Rechnung_1001.pdf"), Feld(z[1], "dokumentennr"));
                Assert.True(File.Exists(Path.Combine(austausch, "Rechnung_1001.pdf")));
                Assert.Contains(TLS("TLS_Verarbeitungbeendet"), ui.Meldungen);
                foreach (var c in new[] { daten.Re1001, daten.Re1002, daten.Gu2001, daten.Storno1003, daten.Re1004 })
                    Assert.True(c.inBuchhaltungUebertragen && c.BuchhaltungsstapelNummer == 1 && c.BuchhaltungsstapelDatum == DateTime.Today);
                Assert.False(daten.Laufend1005.inBuchhaltungUebertragen);
                Assert.Contains("inBuchhaltungUebertragen=\"True\"", File.ReadAllText(Path.Combine(ui.Ordner, "K3Daten.xml")));

                ui.Klicken("btnBuchungsstapelerzeugen");
                Assert.Single(ui.Datei("EXTF_Buchungsstapel*.csv"));
            });
        }

        private string TLS(string name) => (string)typeof(frmBMDSchnittstelle).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ui.Form);
    }
}

/*
 * Start-up tests, each building its own Oberflaeche and Testdaten. The first checks the window
 * title, button states, the client list (empty entry first, then both organizers), the offered
 * years and the months offered for a year. The second marks all entries as transferred, checks the
 * year fallback and calls the private getMetaData to check where a fiscal year ends.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BMDSchnittstelle.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_zeigt_Fenster_Mandanten_und_Jahre_und_Jahr_zeigt_beendete_Monate()
        {
            var ui = new Oberflaeche();
            var daten = new Testdaten(ui.Session);
            ui.Bedienen(() =>
            {
                Assert.Equal("BMD Schnittstelle", ui.Form.Text);
                Assert.Equal("Buchungsstapel Probe", ui.Steuerelement<Button>("btnBuchungsstapelProbe").Text);
                Assert.False(ui.Steuerelement<Button>("btnBankUndKassenabgleich").Enabled);
                var mandanten = ui.Steuerelement<ComboBox>("cbMandantenAuswahl").Items.Cast<object>().ToList();
                Assert.Equal(new object[] { string.Empty, daten.VeranstalterNord, daten.VeranstalterSued }, mandanten);
                var jahre = ui.Steuerelement<ComboBox>("cboBuchungsJahre").Items.Cast<string>().ToList();
                var aeltesteOffene = daten.Re1001.dokErstelltAm;
                // Offers the year of the oldest open invoice and the following year, keeping each
                // only while that date plus the years added lies before today. The invoice is from
                // last month, so one year later is after today and normally only one year remains.
                Assert.Equal(Enumerable.Range(0, 2).Select(aeltesteOffene.AddYears).TakeWhile(d => d < DateTime.Today).Select(d => d.Year.ToString()), jahre);
                ui.Auswaehlen("cboBuchungsJahre", Testdaten.Vormonat.Year.ToString());
                var monate = ui.Steuerelement<ComboBox>("cboBuchungsMonat").Items.Cast<string>().ToList();
                // Only finished months are offered, so the count equals the previous month's
                // number; for a December in the prior year, that count is 12.
                Assert.Equal(Testdaten.Vormonat.Month, monate.Count);
                Assert.Equal("Jänner", monate[0]);
            });
        }

        [Fact]
        public void Ohne_offene_Rechnungen_bietet_der_Start_nur_das_laufende_Jahr_und_ein_Geschaeftsjahr_dauert_ein_Jahr()
        {
            var ui = new Oberflaeche();
            new Testdaten(ui.Session);
            // Every entry counts as transferred, so no open invoice is left to derive years from.
            foreach (var c in new DevExpress.Xpo.XPCollection<K3Daten.tblCashTermine>(ui.Session)) c.inBuchhaltungUebertragen = true;
            ui.Bedienen(() =>
            {
                var jahre = ui.Steuerelement<ComboBox>("cboBuchungsJahre").Items.Cast<string>();
                // Expects only the current year, or an empty list on the first day of the year,
                // when Take(0) is used.
                Assert.Equal(new[] { DateTime.Today.Year.ToString() }.Take(DateTime.Today.DayOfYear > 1 ? 1 : 0), jahre);
                // Picks the overload taking a year string and a start date; the start date lies
                // far in the past.
                typeof(frmBMDSchnittstelle).GetMethod("getMetaData", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(DateTime) }, null)
                    .Invoke(ui.Form, new object[] { "2026", new DateTime(1990, 1, 1) });
                // The last day is still the end of the given year, so a fiscal year spans exactly
                // one year.
                Assert.Contains("letzter Tag: </b>31.12.2026<", ui.Steuerelement<Label>("labelControl1").Text);
            });
        }
    }
}

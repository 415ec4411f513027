using System;
using System.Linq;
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
                Assert.Equal(Enumerable.Range(0, 2).Select(aeltesteOffene.AddYears).TakeWhile(d => d < DateTime.Today).Select(d => d.Year.ToString()), jahre);
                ui.Auswaehlen("cboBuchungsJahre", Testdaten.Vormonat.Year.ToString());
                var monate = ui.Steuerelement<ComboBox>("cboBuchungsMonat").Items.Cast<string>().ToList();
                Assert.Equal(Testdaten.Vormonat.Month, monate.Count);
                Assert.Equal("Jänner", monate[0]);
            });
        }
    }
}

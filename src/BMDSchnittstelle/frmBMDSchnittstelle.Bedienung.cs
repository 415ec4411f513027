/*
 * Drives the BMD export form. When the form becomes visible it lists the organizers found on
 * payment dates. Picking one loads that organizer's BMD and chart-of-accounts settings, and the
 * booking years from its oldest untransferred item on. Most export buttons go through exportieren,
 * which sets aktuellerMonat, clears buchungsstapel and runs a generator delegate; if that leaves a
 * stack, speichern names the file from the period and dateiSpeichern writes it twice, once beside
 * the program and once where the user chooses. noLoad mutes the organizer combo's change handler
 * while lists are rebuilt, and master data are built into two strings by one button and written by
 * another, so building must come first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using K3Daten;

namespace BMDSchnittstelle
{
	public partial class frmBMDSchnittstelle : XtraForm
	{
		/// <summary>
		/// The tests read these texts by field name through reflection to compare the shown
		/// messages, so renaming a field breaks them.
		/// </summary>
		private readonly string TLS_ErstGrundlagendatenerstellen = "Bitte erstellen Sie zuerst die Grundlagendaten (Einstellungen BMD und Einstellungen Kontenrahmen).";
		private readonly string TLS_Verarbeitungbeendet = "Verarbeitung beendet.";
		private readonly string TLS_Buchungsjahrauswählen = "Bitte wählen Sie ein Buchungsjahr aus.";
		private readonly string TLS_Buchungsmonatauswählen = "Bitte wählen Sie einen Buchungsmonat aus.";
		private readonly string TLS_KannFunktionnichtabbrechen = "Diese Funktion kann nicht abgebrochen werden. Bitte wählen Sie einen Speicherort.";
		private readonly string TLS_WählenSieJahraus = "Wählen Sie zuerst ein Buchungsjahr aus.";
		/// <summary>
		/// getDebitorenKonto appends the person's DisplayName to this text, so the message ends
		/// with the name of the person lacking a number.
		/// </summary>
		private readonly string TLS_DebitorenNummerFehlt = "Export abgebrochen, keine Debitorennummer für: ";
		private readonly string TLS_KeineDebitorenFehlen = "Alle Rechnungsempfänger des Monats haben eine Debitorennummer.";
		private readonly string TLS_DebitorenFehlen = "Ohne Debitorennummer:";

		/// <summary>
		/// True while combo items are cleared and refilled, so
		/// cbMandantenAuswahl_SelectedIndexChanged returns at once instead of reloading the
		/// organizer in the middle of a rebuild.
		/// </summary>
		private bool noLoad;
		/// <summary>
		/// Both flags come from File.Exists in loadProps and gate exportieren and
		/// btnBuchungsstapelKurzformErzeugen; if either is false, TLS_ErstGrundlagendatenerstellen
		/// is shown and no generator runs.
		/// </summary>
		private bool bmdEinstellungenVorhanden;
		private bool kontenrahmenVorhanden;
		/// <summary>
		/// Set only for the duration of an exportieren call with laufenderMonat; while it is true,
		/// speichern names the file after today's year and month instead of the selected ones.
		/// </summary>
		private bool aktuellerMonat;
		private int unverarbeitetInsgesamt;
		/// <summary>
		/// Chosen organizer; null, which the empty first combo entry gives, means the open items of
		/// all organizers count and the settings files for an empty name are used.
		/// </summary>
		private tblTeilnehmer veranstalter;
		private DateTime dateMin, dateMax, d1, d2;
		/// <summary>
		/// mandantLaden clears this list, calls getMetaData and then copies the entries into
		/// cboBuchungsJahre.
		/// </summary>
		private readonly List<string> BuchungsJahre = new List<string>();
		private PropertiesForBMD PropertiesClass;
		private PropertiesKontenrahmen Kontenrahmen;
		/// <summary>
		/// Twelve rows, one per month, with text columns: start and end as MMdd, the de-AT month
		/// name, and start and end as dd.MM; speichern reads column 2 by month index.
		/// </summary>
		private readonly DataTable Monate = new DataTable("Monate");
		private DataTable dtUST = new DataTable("UST");
		private readonly Dictionary<int, tblDebitorenKreditorenManagement> debitorenDict = new Dictionary<int, tblDebitorenKreditorenManagement>();
		/// <summary>
		/// exportieren sets this to null before the generator runs and saves only if it is non-null
		/// afterwards, also for the short form, whose saved text is BuchungsstapelKurzForm.
		/// </summary>
		private string buchungsstapel;
		private string buchungsstapelKurzForm;
		/// <summary>
		/// Both are filled by btnGenerateStammdaten_Click as CRLF-joined CSV text and written by
		/// btnSaveStammdaten_Click; they stay null until generated.
		/// </summary>
		private string personenStammdaten;
		private string kostenstellenStammdaten;
		private string _GetFallBackKostenstelle;
		private string _GetFallBackBankKonto;

		public frmBMDSchnittstelle()
		{
			InitializeComponent();
			foreach (string spalte in new[] { "Beginn", "Ende", "Monat", "BeginnTag", "EndeTag" }) Monate.Columns.Add(spalte);
			for (int monat = 1; monat <= 12; monat++)
			{
				// The rows are built in a non-leap year, so February always ends on the 28th here:
				// month 2 gives Beginn "0201", Ende "0228", Monat "Februar", BeginnTag "01.02",
				// EndeTag "28.02".
				DateTime beginn = new DateTime(2001, monat, 1);
				DateTime ende = beginn.AddMonths(1).AddDays(-1);
				Monate.Rows.Add(beginn.ToString("MMdd"), ende.ToString("MMdd"), CultureInfo.GetCultureInfo("de-AT").DateTimeFormat.GetMonthName(monat), beginn.ToString("dd.MM"), ende.ToString("dd.MM"));
			}
			foreach (string spalte in new[] { "NettoBetrag", "UST", "USTBetrag", "BruttoBetrag" }) dtUST.Columns.Add(spalte, typeof(decimal));
		}

		private string BuchungsstapelKurzForm { get => buchungsstapelKurzForm; set => buchungsstapelKurzForm = value; }

		/// <summary>
		/// Empty when no organizer is chosen; loadProps and btnLoadProps_Click pass it to
		/// einstellungsDatei, so each organizer has its own settings files.
		/// </summary>
		private string mandant => veranstalter != null ? veranstalter.DisplayName : string.Empty;

		/// <summary>
		/// Pads only one-character text: "7" gives "07", while "" and "12" stay as they are.
		/// </summary>
		private string add0IfNeeded(string text) => text.add0IfNeeded();

		private DateTime FirstDateOfTheMonth(DateTime datum) => datum.FirstDateOfTheMonth();

		/// <summary>
		/// Debitorenkonto der Person; fehlt es, entscheidet die Regel für fehlende Debitorennummern
		/// </summary>
		private string getDebitorenKonto(tblTeilnehmer person)
		{
			// A dictionary entry counts only with a non-empty DebitorenNummer; an entry with an
			// empty number falls through to the rule just like a missing one. person must not be
			// null, since its TNID is read.
			tblDebitorenKreditorenManagement debitor;
			if (debitorenDict.TryGetValue(person.TNID, out debitor) && !string.IsNullOrEmpty(debitor.DebitorenNummer))
				return debitor.DebitorenNummer;
			// Only the StandardNummerVerwenden rule substitutes StandardDebitorenKonto; any other
			// rule value ends in the exception, which stops the export.
			if (PropertiesClass.RegelFuerFehlendeDebitorenNummer == PropertiesForBMD.fehlendeDebitorenNummer.StandardNummerVerwenden)
				return PropertiesClass.StandardDebitorenKonto;
			throw new InvalidOperationException(TLS_DebitorenNummerFehlt + person.DisplayName);
		}

		/// <summary>
		/// Lädt die Einstellungen BMD und Kontenrahmen des gewählten Mandanten
		/// </summary>
		private void loadProps()
		{
			string bmdDatei = frmPropertiesKontenrahmen.einstellungsDatei("PropertiesForBMD", mandant);
			string kontenDatei = frmPropertiesKontenrahmen.einstellungsDatei("Kontenrahmen", mandant);
			// Creates the folder of the BMD settings file before anything is loaded;
			// CreateDirectory does nothing if the folder already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(bmdDatei));
			// The flags record whether the files exist on disk, independent of what
			// ladeEinstellungen returns.
			bmdEinstellungenVorhanden = File.Exists(bmdDatei);
			kontenrahmenVorhanden = File.Exists(kontenDatei);
			PropertiesClass = frmPropertiesKontenrahmen.ladeEinstellungen<PropertiesForBMD>(bmdDatei);
			Kontenrahmen = frmPropertiesKontenrahmen.ladeEinstellungen<PropertiesKontenrahmen>(kontenDatei);
		}

		private void frmBMDSchnittstelle_VisibleChanged(object sender, EventArgs e)
		{
			// Runs on every change of visibility; hiding returns here, and each showing rebuilds
			// the organizer list from scratch.
			if (!Visible) return;
			noLoad = true;
			cbMandantenAuswahl.Properties.Items.Clear();
			// The empty first entry means no organizer: the as-cast in
			// cbMandantenAuswahl_SelectedIndexChanged turns it into null.
			cbMandantenAuswahl.Properties.Items.Add(string.Empty);
			// Organizers come from the payment dates that have one; Distinct keeps each organizer
			// once, however many payment dates carry it.
			foreach (tblTeilnehmer v in new XPCollection<tblCashTermine>(XpoDefault.Session).Select(c => c.VeranstalterAdresse).Where(v => v != null).Distinct())
				cbMandantenAuswahl.Properties.Items.Add(v);
			// mandantLaden ends with noLoad false, which re-enables the selection handler.
			mandantLaden();
		}

		private void cbMandantenAuswahl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (noLoad) return;
			veranstalter = cbMandantenAuswahl.SelectedItem as tblTeilnehmer;
			mandantLaden();
		}

		/// <summary>
		/// Einstellungen des Mandanten und die Buchungsjahre ab seiner ältesten nicht übertragenen Buchung
		/// </summary>
		private void mandantLaden()
		{
			noLoad = true;
			loadProps();
			cboBuchungsJahre.Properties.Items.Clear();
			cboBuchungsMonat.Properties.Items.Clear();
			BuchungsJahre.Clear();
			noLoad = false;
			// Open means not yet inBuchhaltungUebertragen; without an organizer, the items of all
			// organizers count.
			List<tblCashTermine> offen = new XPCollection<tblCashTermine>(XpoDefault.Session).Where(c => !c.inBuchhaltungUebertragen && (veranstalter == null || c.VeranstalterAdresse == veranstalter)).ToList();
			// The earliest dokErstelltAm among open items gives the first booking year; with no
			// open items, today's year is used.
			getMetaData((offen.Count > 0 ? offen.Min(c => c.dokErstelltAm).Year : DateTime.Today.Year).ToString());
			noLoad = true;
			foreach (string jahr in BuchungsJahre) cboBuchungsJahre.Properties.Items.Add(jahr);
			noLoad = false;
		}

		private void btnLoadProps_Click(object sender, EventArgs e)
		{
			using (var f = new frmPropertiesKontenrahmen { Text = "Einstellungen BMD" })
			{
				// The dialog gets the loaded settings object and the organizer's file path;
				// reloading after it closes refreshes the objects and the existence flags from
				// disk.
				f.bearbeiten(PropertiesClass, frmPropertiesKontenrahmen.einstellungsDatei("PropertiesForBMD", mandant));
				f.ShowDialog();
				loadProps();
			}
		}

		private bool zeitraumGewaehlt()
		{
			// Only the first missing choice is reported: without a year, the month is not checked.
			if (cboBuchungsJahre.SelectedItem == null) { MessageBox.Show(TLS_Buchungsjahrauswählen); return false; }
			if (cboBuchungsMonat.SelectedItem == null) { MessageBox.Show(TLS_Buchungsmonatauswählen); return false; }
			return true;
		}

		/// <summary>
		/// Erzeugt einen Stapel und speichert ihn; ohne gewählten Zeitraum kommt nur dessen Meldung
		/// </summary>
		private void exportieren(string art, bool kurzForm, bool mitEntwertung, bool laufenderMonat, Action<bool> erzeugen)
		{
			// The settings check comes first; if it fails, aktuellerMonat and buchungsstapel are
			// left untouched.
			if (!bmdEinstellungenVorhanden || !kontenrahmenVorhanden) { MessageBox.Show(TLS_ErstGrundlagendatenerstellen); return; }
			// Set before the generator runs, so both the generator and speichern see the
			// current-month mode.
			aktuellerMonat = laufenderMonat;
			// Cleared so that a stack from an earlier run is not saved again when this generator
			// produces nothing.
			buchungsstapel = null;
			erzeugen(mitEntwertung);
			if (buchungsstapel != null)
			{
				// Runs without mitEntwertung get the suffix "Probe", so their files end in
				// Probe.csv and their names differ from the final export's.
				speichern(art, mitEntwertung ? string.Empty : "Probe", kurzForm ? BuchungsstapelKurzForm : buchungsstapel);
				MessageBox.Show(TLS_Verarbeitungbeendet);
			}
			// Reset so later saves, such as the one in btnBuchungsstapelKurzformErzeugen, name
			// files after the selected year and month.
			aktuellerMonat = false;
		}

		/// <summary>
		/// This handler and the next pass the same arguments (long form, no mitEntwertung, current
		/// month), so both produce the same trial file.
		/// </summary>
		private void btnLaufendeDatenProbe_Click(object sender, EventArgs e) => exportieren("EXTF_Buchungsstapel", false, false, true, createBuchungsstapel);

		private void btnAktuellenMonatexportieren_Click(object sender, EventArgs e) => exportieren("EXTF_Buchungsstapel", false, false, true, createBuchungsstapel);

		/// <summary>
		/// Of the three short-form handlers here, only this one passes mitEntwertung true, and only
		/// btnLaufendeDatenProbeKurzform takes the current month.
		/// </summary>
		private void btnBuchungsstapelKurzform_Click(object sender, EventArgs e) => exportieren("EXTF_BuchungsstapelKurzform", true, true, false, createBuchungsstapel);

		private void btnBuchungsstapelKurzformProbe_Click(object sender, EventArgs e) => exportieren("EXTF_BuchungsstapelKurzform", true, false, false, createBuchungsstapel);

		private void btnLaufendeDatenProbeKurzform_Click(object sender, EventArgs e) => exportieren("EXTF_BuchungsstapelKurzform", true, false, true, createBuchungsstapel);

		/// <summary>
		/// Bank and cash reconciliation uses createBuchungsstapelKonto and saves buchungsstapel
		/// under its own prefix; this handler is the final run and the next one the trial.
		/// </summary>
		private void btnBankUndKassenabgleich_Click(object sender, EventArgs e) => exportieren("EXTF_BankUndKassenabgleich", false, true, false, createBuchungsstapelKonto);

		private void btnBankundKassenabgleichProbe_Click(object sender, EventArgs e) => exportieren("EXTF_BankUndKassenabgleich", false, false, false, createBuchungsstapelKonto);

		private void btnBuchungsstapelKurzformErzeugen_Click(object sender, EventArgs e)
		{
			if (!bmdEinstellungenVorhanden || !kontenrahmenVorhanden) { MessageBox.Show(TLS_ErstGrundlagendatenerstellen); return; }
			if (!zeitraumGewaehlt()) return;
			// This path bypasses exportieren, so the file is named after the selected period.
			aktuellerMonat = false;
			// Loads the metadata for the chosen year and month, passing the fiscal-year start from
			// the BMD settings.
			getMetaData(cboBuchungsJahre.SelectedItem.ToString(), PropertiesClass.BeginnDesGeschaeftsjahres, cboBuchungsMonat.SelectedItem.ToString());
			// Cleared so an older short form is not saved if generation yields none; the
			// completion message below appears either way.
			BuchungsstapelKurzForm = null;
			// ToList hands the generator a fixed copy of gewaehlteTermine; the tests show that
			// this run marks the credit note but not the storno.
			createBuchungsstapel(true, gewaehlteTermine.ToList());
			if (BuchungsstapelKurzForm != null) speichern("EXTF_BuchungsstapelKurzform", string.Empty, BuchungsstapelKurzForm);
			MessageBox.Show(TLS_Verarbeitungbeendet);
		}

		private void btnPreCheckData_Click(object sender, EventArgs e)
		{
			if (!zeitraumGewaehlt()) return;
			getMetaData(cboBuchungsJahre.SelectedItem.ToString(), PropertiesClass.BeginnDesGeschaeftsjahres, cboBuchungsMonat.SelectedItem.ToString());
			// Persons who own a debitor record with a non-empty number; Contains below compares
			// person objects, not IDs.
			List<tblTeilnehmer> debitoren = new XPCollection<tblDebitorenKreditorenManagement>(XpoDefault.Session).Where(d => !string.IsNullOrEmpty(d.DebitorenNummer)).Select(d => d.RefTotblTeilnehmerDeKr).ToList();
			// The recipient is the Besteller when one is set with a non-zero TNID, otherwise the
			// participant of the tariff; each missing person is listed once by DisplayName.
			List<string> fehlend = gewaehlteTermine.Select(c => c.Besteller != null && c.Besteller.TNID != 0 ? c.Besteller : c.ReferenzTeilnehmerTarif.RefToTeilnehmer)
				.Where(p => !debitoren.Contains(p)).Distinct().Select(p => p.DisplayName).ToList();
			MessageBox.Show(fehlend.Count == 0 ? TLS_KeineDebitorenFehlen : TLS_DebitorenFehlen + "\r\n" + string.Join("\r\n", fehlend));
		}

		private void btnGenerateStammdaten_Click(object sender, EventArgs e)
		{
			// The header row comes first, then one row per debitor record, including records whose
			// DebitorenNummer is empty.
			List<string> personen = new List<string> { new PersonenStammdaten().getUeberschriften() };
			foreach (tblDebitorenKreditorenManagement debitor in new XPCollection<tblDebitorenKreditorenManagement>(XpoDefault.Session))
			{
				tblTeilnehmer p = debitor.RefTotblTeilnehmerDeKr;
				// Anrede is replaced by the first matching code from MatchcodeAnrede; an Anrede
				// with no entry there is written unchanged.
				personen.Add(new PersonenStammdaten
				{
					Konto = debitor.DebitorenNummer,
					Nachname = p.Nachname,
					Vorname = p.Vorname,
					Anrede = PropertiesClass.MatchcodeAnrede.Where(a => a.Anrede == p.Anrede).Select(a => a.Code).FirstOrDefault() ?? p.Anrede,
					Matchcode = p.DisplayName,
					Strasse = p.Strasse,
					Postleitzahl = p.Postleitzahl,
					Land = p.Land,
					EMail = p.EMail,
					Telefonnummer = p.Telefonnummer
				}.getDatensatz());
			}
			List<string> kostenstellen = new List<string> { new KostenstellenStammdaten().getUeberschriften() };
			// One row per distinct CostCentre, in order of first occurrence, named after the first
			// course in that group.
			foreach (IGrouping<int, tblKursTimelineMainEntry> kurse in new XPCollection<tblKursTimelineMainEntry>(XpoDefault.Session).GroupBy(k => k.CostCentre))
				kostenstellen.Add(new KostenstellenStammdaten { Kostentyp = KostenstellenStammdaten.koTyp.Kostenstelle, Kostennummer = kurse.Key, Bezeichnung = kurse.First().DisplayedKursName }.getDatensatz());
			personenStammdaten = string.Join("\r\n", personen);
			kostenstellenStammdaten = string.Join("\r\n", kostenstellen);
		}

		private void btnSaveStammdaten_Click(object sender, EventArgs e)
		{
			// Today's short date without its dots stamps the file names; under the de-AT culture
			// set at startup, this leaves only the digits of day, month and year.
			string erstelltUm = DateTime.Today.ToShortDateString().Replace(".", "");
			dateiSpeichern("Personenstammdaten" + erstelltUm + ".csv", personenStammdaten);
			dateiSpeichern("Kostenstellenstammdaten" + erstelltUm + ".csv", kostenstellenStammdaten);
		}

		private void btnExportSachkonten_Click(object sender, EventArgs e)
		{
			// Generating must run first, because the save step writes the two strings this step
			// fills.
			btnGenerateStammdaten_Click(sender, e);
			btnSaveStammdaten_Click(sender, e);
			MessageBox.Show(TLS_Verarbeitungbeendet);
		}

		private void speichern(string art, string zusatz, string inhalt)
		{
			// With aktuellerMonat, the period is today's year followed by the month name from
			// Monate column 2, such as the year then "März" in March; otherwise the selected year
			// and month items are joined, so both must be chosen.
			string zeitraum = aktuellerMonat ? DateTime.Today.Year + Monate.Rows[DateTime.Today.Month - 1][2].ToString()
				: cboBuchungsJahre.SelectedItem.ToString() + cboBuchungsMonat.SelectedItem.ToString();
			// The name parts run together as art, period, date stamp, zusatz and ".csv"; a trial
			// long-form stack therefore matches the tests' pattern EXTF_Buchungsstapel*Probe.csv.
			dateiSpeichern(art + zeitraum + DateTime.Today.ToShortDateString().Replace(".", "") + zusatz + ".csv", inhalt);
		}

		/// <summary>
		/// Legt die Datei in BMD/ neben dem Programm ab und speichert sie dann, wohin der Benutzer will
		/// </summary>
		private void dateiSpeichern(string fileName, string inhalt)
		{
			// The first copy goes to the BMD folder under streamHelper.AssemblyDirectory and
			// overwrites a file of the same name; WriteLine adds a final line break after the
			// content.
			using (TextWriter stream = new StreamWriter(Path.Combine(streamHelper.AssemblyDirectory, "BMD", fileName), false, Encoding.Default))
				stream.WriteLine(inhalt);

			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "BMD csv (*.csv)|*.csv";
				saveFileDialog.FileName = fileName;

				// Cancel shows the message and reopens the dialog, so the loop ends only once the
				// user picks a file name.
				while (saveFileDialog.ShowDialog() == DialogResult.Cancel)
				{
					MessageBox.Show(TLS_KannFunktionnichtabbrechen);
				}

				// The second copy goes to the chosen path with the same content and encoding.
				using (TextWriter stream1 = new StreamWriter(saveFileDialog.FileName, false, Encoding.Default))
					stream1.WriteLine(inhalt);
			}
		}
	}
}

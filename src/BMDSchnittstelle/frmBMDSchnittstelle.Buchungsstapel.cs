/*
 * Builds the accounting export for one period as text. It writes a heading line, then booking
 * records for each invoice or credit-note group, added to buchungsstapel and, for the first-pass
 * records, to a short-form string as well. The period is either the row of Monate for today's
 * month or the year and month chosen in the two combo boxes. A first pass books open,
 * non-cancelled terms created in that period and gathers every member of the same group into
 * cashRech, so each group is booked once. A second pass books cancelled terms not yet transferred
 * and skips whatever cashRech already holds. With mitEntwertung set, every term in cashRech is
 * then flagged as transferred under a new batch number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using K3Daten;
using System.Globalization;
using KursOrganizer.classes;


namespace BMDSchnittstelle
{
	public partial class frmBMDSchnittstelle : XtraForm
	{
      
        /// <summary>
        /// mitEntwertung only decides whether the collected terms are flagged as transferred at the
        /// end; the export strings are built the same way either way. When the manual period
        /// selection is incomplete the method returns early, before anything is reset, so the
        /// previous output stays as it was.
        /// </summary>
        void createBuchungsstapel(Boolean mitEntwertung)
        {
            // Fixed quantity of 1, written as menge on first-pass invoice records and on discount
            // lines that are not percentage based; it is never changed in this method.
            int anzahl = 1;
            #region getDates
            // Inclusive bounds for the first pass's filter on dokErstelltAm; both branches below
            // fill them from the same start and end strings that feed d1 and d2.
            DateTime dateMinThisYear = new DateTime();
            DateTime dateMaxThisYear = new DateTime();

            // Start and end of the period as stored in Monate, without a year; the year is
            // appended before every parse.
            string von = string.Empty;
            string bis = string.Empty;
			Header h = new Header ();
			// With aktuellerMonat set the combo boxes are ignored and the row for today's month is
			// used. Rows are indexed from zero, so in March (Month 3) row 2 is read, which
			// requires Monate to hold the months in calendar order.
			if (aktuellerMonat) {
				
				DataRow row = Monate.Rows [DateTime.Today.Month-1];
                string thisYear = DateTime.Today.Year.ToString();
                // Columns 3 and 4 hold day-and-month text that becomes a full date once a dot and
                // the year are appended, for example "01.03" with 2024 gives "01.03.2024";
                // DateTime.Parse reads it with the current culture.
                d1 = DateTime.Parse(row[3].ToString() + "." + thisYear);
                d2 = DateTime.Parse(row[4].ToString() + "." + thisYear);
                von = row [3].ToString ();
                bis = row [4].ToString ();

				string jahr = DateTime.Today.Year.ToString ();
				string monat = DateTime.Today.Month.ToString ();
				if(monat.Length == 1) monat = "0" + monat;
				string tag = DateTime.Today.Day.ToString ();
				if(tag.Length == 1) tag = "0" + tag;
				string summeJJJJMMTT =jahr + monat + tag;
               
                string tagMonat = DateTime.Today.Date.ToShortDateString();
                tagMonat = tagMonat.Replace(thisYear, "").Replace(".", "");
				h.Datum_von = thisYear + row[0].ToString();
				h.Datum_bis = summeJJJJMMTT;
				h.Bezeichnung = "RE " + tagMonat + " " + thisYear;
					
                // Convert.ToInt16 only round-trips the year text, so these bounds parse to the
                // same dates as d1 and d2 above.
                dateMinThisYear = DateTime.Parse(von + "." + Convert.ToInt16(thisYear).ToString());
                dateMaxThisYear = DateTime.Parse(bis + "." + Convert.ToInt16(thisYear).ToString());
            }
			else {
				// Both a year and a month must be chosen; a missing or empty selection shows a
				// message and leaves every export string and flag untouched.
				if (cboBuchungsJahre.SelectedItem == null || cboBuchungsJahre.SelectedItem.ToString () == string.Empty) {
					MessageBox.Show (TLS_Buchungsjahrauswählen);
					return;		
				}
				
				if (cboBuchungsMonat.SelectedItem == null || cboBuchungsMonat.SelectedItem.ToString () == string.Empty) {
					MessageBox.Show (TLS_Buchungsmonatauswählen);
					return;				
				}	
				// The month is found by comparing the combo text with column 2 of Monate; each
				// match overwrites the values, so if several rows match the last one wins.
				foreach (DataRow row in Monate.Rows) {
                    if (row[2].ToString() == cboBuchungsMonat.SelectedItem.ToString())
                    {
                        d1 = DateTime.Parse(row[3].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        d2 = DateTime.Parse(row[4].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        von = row[3].ToString();
                        bis = row[4].ToString();
                        h.Datum_von = cboBuchungsJahre.SelectedItem.ToString() + row[0].ToString();
                        h.Datum_bis = cboBuchungsJahre.SelectedItem.ToString() + row[1].ToString();
                        h.Bezeichnung = "RE " + row[2].ToString()+ " " + cboBuchungsJahre.SelectedItem.ToString();
                    }
				}
					                
                // Same start and end as d1 and d2, kept as locals for the first-pass filter.
                dateMinThisYear = DateTime.Parse(von + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()).ToString());
                dateMaxThisYear = DateTime.Parse(bis + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()).ToString());
            }
            #endregion

            // Loaded once, in memory, from the default session: memberships that are discount
            // cards or have tarifDefinition 2. Discount lines are matched against this list by
            // Description, taking the first hit, so a card whose name has no entry here gets no
            // separate discount line.
            XPQuery<tblMitgliedschaft> mitgliedschaft = new XPQuery<tblMitgliedschaft>(XpoDefault.Session);
			List<tblMitgliedschaft> mitgliedschaftdefinitions = mitgliedschaft.Where(c => c.RabattkarteGet == true || (Int32)c.tarifDefinition == 2).ToList();

			// Reset only after the period is validated, so an early return keeps the previous
			// run's output.
			this.buchungsstapel = string.Empty;
			this.BuchungsstapelKurzForm = string.Empty;

            String jahr0 = DateTime.Today.Year.ToString();
            string monat0 = DateTime.Today.Month.ToString();
            if (monat0.Length == 1) monat0 = "0" + monat0;
            string tag0 = DateTime.Today.Day.ToString();
            if (tag0.Length == 1) tag0 = "0" + tag0;
            string summeJJJJMMTT0 = jahr0 + monat0 + tag0;
            string uhrzeit = DateTime.Now.ToShortTimeString();

            summeJJJJMMTT0 = summeJJJJMMTT0.Replace(".", "");

            uhrzeit = DateTime.Now.ToLongTimeString();

            uhrzeit = uhrzeit.Replace(":", "");

            string erzeugtAm = summeJJJJMMTT0 +uhrzeit+"237";

            // The column headings come first, so buchungsstapel always ends with at least that
            // line and its break before any record is added; the trim at the end relies on it.
            this.buchungsstapel = this.buchungsstapel + Buchungsstapel.getUeberschriften() + "\r\n";

            // Rebuilt on every run from the current debtor records.
            this.debitorenDict.Clear();
            // Holds every term booked in this run, keyed by AutoIDCashTermin, across both passes
            // and across invoice and credit groups. It decides which terms are skipped as already
            // booked and, with mitEntwertung, which ones are flagged at the end.
            Dictionary<Int32, tblCashTermine> cashRech = new Dictionary<int, tblCashTermine>();
            Dictionary<Int32, tblCashTermine> cashGut = new Dictionary<int, tblCashTermine>();
            Dictionary<Int32, DataRow> tblUSTLoschen = new Dictionary<int, DataRow>();
           
            // One unit of work serves the debtor load and both passes over tblCashTermine; the
            // flags at the end are set on objects fetched through dbLookUp instead.
            using (var unitOfWork = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (XPCollection<tblDebitorenKreditorenManagement> debs = new XPCollection<tblDebitorenKreditorenManagement>(unitOfWork))
                {
                    foreach (tblDebitorenKreditorenManagement deb in debs)
                    {
                        // Keyed by the participant's TNID; when several debtor records point to
                        // the same participant only the first one enumerated is kept, and later
                        // ones are ignored rather than raising a duplicate-key error.
                        if(!this.debitorenDict.ContainsKey(deb.RefTotblTeilnehmerDeKr.TNID))
                        {
                            this.debitorenDict.Add(deb.RefTotblTeilnehmerDeKr.TNID, deb);
                        }
                    }
                }

                using (XPCollection<tblCashTermine> cash = new XPCollection<tblCashTermine>(unitOfWork))
                {
                    // hier bauen wir die Buchhaltung auf
                    List<tblCashTermine> allCash = cash.Where(cash1 => cash1.dokErstelltAm >= dateMinThisYear && cash1.dokErstelltAm <= dateMaxThisYear && cash1.Mahnstufe == 0 && !cash1.entwertet).ToList();
                    
                    
                    // gewaehlteTermine is a field. When veranstalter is set, only terms whose
                    // VeranstalterAdresseID equals its TNID remain; the date, Mahnstufe and
                    // entwertet conditions were already applied to the loaded collection.
                    if (veranstalter != null) 
                        gewaehlteTermine = allCash.Where(c1 => c1.VeranstalterAdresseID == veranstalter.TNID);
                        
                    else 
                        gewaehlteTermine = allCash;

                    // Each selected term may start the booking of its whole group; terms already
                    // booked as members of an earlier group are skipped through cashRech.
                    foreach (tblCashTermine cT in gewaehlteTermine)
                    {
                        // Only a term that is not yet transferred, has processedSpecialESR set and
                        // a docID above 1 starts a booking. Members gathered by the scans below
                        // are not checked for these conditions.
                        if (!cT.inBuchhaltungUebertragen && cT.processedSpecialESR && cT.docID > 1 )
                        {
                            // dtUST is a field reused for every term; clearing it keeps one
                            // group's tax rows out of the next group's records.
                            dtUST.Rows.Clear();
                         
                            // Runs once per invoice group: the first unbooked member met here
                            // books the whole group. Because cT itself meets every scan condition
                            // below, it is added to cashRech inside this block, so the credit-note
                            // block that follows is skipped for the same term.
                            if(!cashRech.ContainsKey(cT.AutoIDCashTermin) &&  cT.GroupForSummaryInt > 0) // GroupForSummaryInt ist ein Int um die Rechnungen zu finden
                            {
                                // Scans the whole collection, not just gewaehlteTermine, so group
                                // members outside the period, outside the organiser filter or
                                // without processedSpecialESR are still included, as long as they
                                // are not cancelled and have Mahnstufe 0.
                                foreach(tblCashTermine ccT in cash)
                                {
                                    if(ccT.GroupForSummaryInt == cT.GroupForSummaryInt && !ccT.entwertet && !cashRech.ContainsKey(ccT.AutoIDCashTermin) && ccT.Mahnstufe == 0)
                                    {
                                        // Adding the member here both stops the outer loop from
                                        // booking it again and marks it for flagging at the end.
                                        cashRech.Add(ccT.AutoIDCashTermin, ccT);

                                        // Each member's tax detail string is parsed into its own
                                        // table of rows, one per entry stored for that member.
                                        DataTable tabelleUST =  Helpers.getdtUmsatzsteuerFromString(ccT.UmsatzsteuerDetailBetraege);

                                        foreach(DataRow r in tabelleUST.Rows)
                                        {
                                            // Amounts and rates may carry a comma as decimal
                                            // separator, so commas become dots before an
                                            // invariant-culture conversion; "84,03" becomes 84.03.
                                            // The dot form is also written back into the parsed
                                            // row.
                                            r["NettoBetrag"] = r["NettoBetrag"].ToString().Replace(",", ".");
                                            Decimal NettoBetrag = Convert.ToDecimal(r["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);

                                            string ustText = r["UST"].ToString().Replace(",", ".");
                                            Decimal ust = Convert.ToDecimal(ustText, CultureInfo.InvariantCulture);
                                            // The returned table replaces dtUST, so after the scan
                                            // dtUST holds whatever addRowdtUmsatzsteuer built from
                                            // all members' rows; the record loop below reads its
                                            // BruttoBetrag, USTBetrag and UST columns.
                                            dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, NettoBetrag, ust, true, null);
                                        }
                                    }
                                }

                                String RechnungsGroup = "RE" + cT.GroupForSummaryInt.ToString();
                                
                                String tarifbeschreibung = string.Empty;
                                String name = string.Empty;
                                tblKursTimelineMainEntry thiscourse = null;
								// Erloeskonto keeps this default only when the tariff is tied to a
								// course; the cost centre default is overwritten in both branches
								// below.
								String Erloeskonto = Kontenrahmen.ErloesKonto20;
                                String Kostenstelle = "110000";
                                

                                // A tariff tied to a course takes the course's CostCentre as cost
                                // centre and keeps the default revenue account; otherwise both the
                                // revenue account and the cost centre come from the tariff
                                // definition RefIDToTarif.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    tarifbeschreibung = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer + " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    tarifbeschreibung = tarifbeschreibung.Umlaute();
                                    tarifbeschreibung = tarifbeschreibung.replaceUnSupportedSigns();
                                    Kostenstelle = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
                                }
                                else
                                {
                                    String tarifbeschreibung0 = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    // These tariff values are used as they are, without a check
                                    // for empty text, as gkonto and kost of every record in this
                                    // group.
                                    Erloeskonto = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                    Kostenstelle = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
                                    tarifbeschreibung0 = tarifbeschreibung0.Umlaute();
                                    tarifbeschreibung0 = tarifbeschreibung0.replaceUnSupportedSigns();
                                    if (PropertiesClass.nutzeTarifToKursmapper)
                                    {
                                        tblTarifeTeilnehmer teil;
                                        try
                                        {
                                            teil = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                            thiscourse = dbLookUp.getTarifByVerrechnungsID(teil).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    String mapperFehlt0 = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();

                                    Int32 len0 = mapperFehlt0.Length;
                                    tarifbeschreibung0 = tarifbeschreibung0.Substring(0, Math.Max(0, Math.Min(tarifbeschreibung0.Length, 12-len0)));
                                    
                                    tarifbeschreibung = tarifbeschreibung0 + mapperFehlt0;
            
                                    if (thiscourse != null) tarifbeschreibung = tarifbeschreibung + " KNR: " + thiscourse.Kursnummer;
                                }

                                string rechnungsdatum = string.Empty;
                                string rechnungsdatumLP = string.Empty;
                                try
                                {

                                    IQueryable<tblKursTimeline> tblquery =
                                        new XPQuery<tblKursTimeline>(unitOfWork).
                                            Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                    if (tblquery.Count() > 0)
                                    {
                                        DateTime endKursDate = tblquery.Max(x => x.EndTime);
                                        DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                        String jahr = LeistungsDatum.Year.ToString().Substring(2,2);
                                  
                                        rechnungsdatum = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString())+ jahr;
                                    }
                                    else
                                    {
                                        DateTime endKursDate = cT.ReferenzTeilnehmerTarif.ToDate;
                                        DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                        String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);
                                  
                                        rechnungsdatumLP = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                    }
                                }
                                catch
                                {
                                }
                                 
                                string Datum2 = string.Empty;

                                if (!string.IsNullOrEmpty(rechnungsdatum)) Datum2 = rechnungsdatum;
                                else Datum2 = rechnungsdatumLP;

                                string datumrechnung = string.Empty;
                                if (tarifbeschreibung == null) tarifbeschreibung = string.Empty;

                                string tagRechnung = cT.dokErstelltAm.Day.ToString();
                                if (tagRechnung.Length == 1) tagRechnung = "0" + tagRechnung;
                                string monatRechnung = cT.dokErstelltAm.Month.ToString();
                                if (monatRechnung.Length == 1) monatRechnung = "0" + monatRechnung;
								datumrechnung = tagRechnung + monatRechnung;

                                tblDebitorenKreditorenManagement DeK = null;
                                Int32 TNID = 0;
                                // The debtor is the orderer (Besteller) when one with a non-zero
                                // TNID is set; otherwise it is the participant on the tariff.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    name = cT.Besteller.DisplayName;
                                    TNID = cT.Besteller.TNID;
                                }
                                else
                                {
                                    name = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    TNID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                }

                                debitorenDict.TryGetValue(TNID, out DeK);

                                String deb_standard = string.Empty;

                                // This account becomes konto on every record of the group,
                                // including the discount lines.
                                deb_standard = getDebitorenKonto(dbLookUp.getTeilnehmerByID(TNID));

                                DataTable rabattCardTable = Helpers.getDataTableFromString(cT.RabattkartenSpeicher);
                                // abzug is the total value of cT's own discount cards; other
                                // members of the group contribute no discount. For example, cards
                                // worth 15 and 5 give an abzug of 20.
                                List<rabattkartenDataTableMapper> rabattkarten = cT.rabattCardClassFromDataTable;
                                Decimal abzug = rabattkarten.Sum(x => x.Value);
                                                                
                                    // One main record is written per row of dtUST, that is per tax
                                    // row collected for the group.
                                    foreach (DataRow r in dtUST.Rows)
                                    {
                                        Buchungsstapel b1 = new Buchungsstapel();
                                        string st = r["BruttoBetrag"].ToString().Replace(",", ".");
                                        Decimal betrag = Convert.ToDecimal(st, CultureInfo.InvariantCulture);
                                        string st2 = r["USTBetrag"].ToString().Replace(",", ".");
                                        Decimal steuerBetrag = Convert.ToDecimal(st2, CultureInfo.InvariantCulture);
                                        decimal prozentsatz = Convert.ToDecimal(r["UST"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                                        // Only the row whose rate equals
                                        // cT.UmsatzSteuerHauptbetrag takes the discount back; if
                                        // no row has that rate, the discount is neither added nor
                                        // split out as separate lines.
                                        decimal zeilenAbzug = prozentsatz == cT.UmsatzSteuerHauptbetrag ? abzug : 0;
                                        // The net amount comes from
                                        // BruttoNetto.getCalculatedNettoValue on the raised gross
                                        // and the row's rate, and the tax is the difference. If
                                        // that call returns 100 for a gross of 100 + 20 = 120 at
                                        // rate 20, steuer is 20.
                                        decimal Netto = BruttoNetto.getCalculatedNettoValue(betrag + zeilenAbzug, prozentsatz,
                                            K3.classes.publicProperties.Instance().PropertiesClass);
                                        decimal steuer = (betrag + zeilenAbzug) - Netto;
                                        
                                        //satzart
                                        b1.satzart = 0;
                                        b1.konto = deb_standard;
                                        b1.gkonto = Erloeskonto;
                                        b1.buchdatum = cT.dokErstelltAm;
                                        b1.belegdatum = cT.dokErstelltAm;
                                        // All records of one group share the group number as
                                        // document number, whichever member they came from.
                                        b1.belegnr = cT.GroupForSummaryInt.ToString();

                                        // The main record carries the gross including the discount
                                        // and the tax as a negative value, for example betrag 120
                                        // and steuer -20 in the case above; the discount lines
                                        // below carry the opposite signs.
                                        b1.betrag = betrag + zeilenAbzug;
                                        b1.steuer = -1*steuer;
                                        // buchcode 1 marks invoice records here; the first-pass
                                        // credit-note records use 2.
                                        b1.buchtyp = 1;
                                        b1.buchcode = 1;
                                        // The booking symbol is derived from the starting term cT,
                                        // not from the individual group members.
                                        b1.buchsymbol = detectBuchungsCode(cT);
                                        b1.prozent = prozentsatz;
                                        b1.steuercode = 1;
                                        // Period, value date and both booking dates all follow
                                        // cT's creation date, so a group is booked in the month of
                                        // its starting term.
                                        b1.periode = cT.dokErstelltAm.Month;
                                        b1.valutadatum = cT.dokErstelltAm;
                                        // The service period is the tariff's FromDate.
                                        b1.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                        // Payment terms of 14 days and all discount percentages
                                        // and days set to zero are the same on every record this
                                        // method writes.
                                        b1.zziel = 14;
                                        b1.skontopz = 0;
                                        b1.skontotage = 0;
                                        b1.skontopz2 = 0;
                                        b1.skontopz3 = 0;
                                        b1.skontopz4 = 0;
                                        b1.skontotage2 = 0;
                                        b1.skontotage3 = 0;
                                        b1.skontotage4 = 0;
                                        b1.skontofreikz = "0";
                                        b1.gegenbuchkz = "E";
                                        b1.verbuchkz = "A";
                                        b1.menge = anzahl;
                                        b1.kost = Kostenstelle;
                                        // Cost accounting uses the net amount here, while the
                                        // second pass uses the gross.
                                        b1.kobetrag = Netto;
                                        // Cost period as year and month, for example 202403 for a
                                        // term created in March 2024.
                                        b1.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                        b1.koextart = "60";
                                        b1.verbuchstatus = 0;
                                        b1.archivnr = 1;
                                        // The document path comes from cT's docID, even when the
                                        // group has several members.
                                        String docPath = dokumentSaveToPath(cT.docID);

                                        b1.dokument = docPath;
                                        b1.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                        // The short-form fields take the BMD key figure and the
                                        // standard seminar account from PropertiesClass; discount
                                        // lines replace the account with the membership's own
                                        // number.
                                        b1.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                        b1.KurzformIDNummer = PropertiesClass.StandardKontoSeminareFuerKurzFormImport;
                                        b1.MengeAlternativ = 1;
                                        // Each main record goes to both the full export and the
                                        // short form, each followed by a CRLF break.
                                        this.buchungsstapel = buchungsstapel + b1.getDatensatz() + "\r\n";
                                        this.BuchungsstapelKurzForm = buchungsstapelKurzForm + b1.getDatensatzKurzForm() + "\r\n";

                                        // Discount lines follow only the main-rate record, one per
                                        // card of cT; the foreach is the if's single statement.
                                        if (prozentsatz == cT.UmsatzSteuerHauptbetrag)
                                        foreach (rabattkartenDataTableMapper item in rabattkarten)
                                        {
                                            // The card is matched by name against the preloaded
                                            // membership list; a card without a match adds nothing
                                            // here, though its value is already inside the main
                                            // record's betrag.
                                            tblMitgliedschaft m = mitgliedschaftdefinitions.Where(cf => cf.Description == item.Rabattkartenname).FirstOrDefault();

                                            if (m != null)
                                            {

                                                Buchungsstapel b2 = new Buchungsstapel();
                                                Decimal itemValueBrutto = item.Value;
                                                Decimal prozentsatzOfItem = cT.UmsatzSteuerHauptbetrag;
                                                Decimal itemValueNetto = BruttoNetto.getCalculatedNettoValue(itemValueBrutto, prozentsatzOfItem,
                                                    K3.classes.publicProperties.Instance().PropertiesClass);

                                                // The card's tax is its gross minus the net that
                                                // getCalculatedNettoValue returns at cT's main rate.
                                                Decimal USt = itemValueBrutto - itemValueNetto;

                                                //satzart
                                                b2.satzart = 0;
                                                b2.konto = deb_standard;
                                                // The discount is booked against the membership's
                                                // own revenue account, not the tariff's.
                                                b2.gkonto = m.ErloeskontoGrundumsatz;
                                                b2.buchdatum = cT.dokErstelltAm;
                                                b2.belegdatum = cT.dokErstelltAm;
                                                b2.belegnr = cT.GroupForSummaryInt.ToString();
                                                // betrag is the card value negated and steuer its
                                                // tax as a positive value. Together with the main
                                                // record the group nets back to the row's own gross:
                                                // 120 - 20 = 100.
                                                b2.betrag = -1 * itemValueBrutto;

                                                b2.steuer = USt;
                                                b2.buchtyp = 1;
                                                b2.buchcode = 1;
                                                b2.buchsymbol = detectBuchungsCode(cT);
                                                b2.prozent = cT.UmsatzSteuerHauptbetrag;
                                                b2.steuercode = 1;
                                                b2.periode = cT.dokErstelltAm.Month;
                                                b2.valutadatum = cT.dokErstelltAm;
                                                b2.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                                b2.zziel = 14;
                                                b2.skontopz = 0;
                                                b2.skontotage = 0;
                                                b2.skontopz2 = 0;
                                                b2.skontopz3 = 0;
                                                b2.skontopz4 = 0;
                                                b2.skontotage2 = 0;
                                                b2.skontotage3 = 0;
                                                b2.skontotage4 = 0;
                                                b2.skontofreikz = "0";
                                                b2.gegenbuchkz = "E";
                                                b2.verbuchkz = "A";
                                                // For percentage cards the rate becomes a fraction.
                                                // Values above 1 are read as percent (15 becomes
                                                // 0.15), values up to 1 are taken as already a
                                                // fraction (0.15 stays 0.15), and both quantity
                                                // fields get it.
                                                if (m.RabattkarteProzent && m.RabattInProzent > 0)
                                                {
                                                    decimal prozentwert = new decimal();
                                                    if (m.RabattInProzent > 1) prozentwert = m.RabattInProzent / 100; else prozentwert = m.RabattInProzent;
                                                    b2.menge = prozentwert;
                                                    b2.MengeAlternativ = prozentwert;
                                                }
                                                else
                                                {
                                                    // Cards that are not percentage based count as one
                                                    // unit.
                                                    b2.menge = anzahl;
                                                    b2.MengeAlternativ = 1;
                                                }
                                                // useGeneralCourseUnitCredits overrides
                                                // MengeAlternativ with the tariff's
                                                // courseUnitCredits, whatever the branch above set.
                                                if (m.useGeneralCourseUnitCredits)
                                                {
                                                    b2.MengeAlternativ = (decimal)cT.ReferenzTeilnehmerTarif.courseUnitCredits;
                                                }
                                                
                                                
                                                // The membership's cost centre wins when set;
                                                // otherwise the course or tariff cost centre is
                                                // used. The cost unit always gets the course or
                                                // tariff cost centre.
                                                if (!string.IsNullOrEmpty(m.KostenstelleGrundumsatz)) b2.kost = m.KostenstelleGrundumsatz;
                                                else b2.kost = Kostenstelle;
                                                b2.kotraeger = Kostenstelle;
                                                // Cost accounting for the discount line uses the
                                                // card's net value.
                                                b2.kobetrag = itemValueNetto;
                                                b2.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                                b2.koextart = "60";
                                                b2.verbuchstatus = 0;
                                                b2.archivnr = 1;
                                                String docPath1 = dokumentSaveToPath(cT.docID);

                                                b2.dokument = docPath1;
                                                b2.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                                b2.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                                // In the short form the discount line uses the
                                                // membership's Buchhaltungssondernummer instead of
                                                // the standard seminar account.
                                                b2.KurzformIDNummer = m.Buchhaltungssondernummer;
                                                // The discount line always enters the full export;
                                                // ExkludiereVonBuchhaltungsschnittstelle on the
                                                // membership only keeps it out of the short form.
                                                this.buchungsstapel = buchungsstapel + b2.getDatensatz() + "\r\n";
                                                if (m.ExkludiereVonBuchhaltungsschnittstelle) { }
                                                else
                                                {
                                                    this.buchungsstapelKurzForm = buchungsstapelKurzForm + b2.getDatensatzKurzForm() + "\r\n";
                                                }
                                            }

                                        }
                                    }
                            }
                            // Credit-note groups. In this pass only terms with a
                            // GroupForSummaryInt of 0 or less get here, because the block above
                            // adds cT to cashRech otherwise.
                            if (!cashRech.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForGutschrift > 0)
                            {
                                // Unlike the invoice scan, members are gathered from the whole
                                // collection whatever their entwertet flag or Mahnstufe; only the
                                // group number and cashRech are checked.
                                foreach (tblCashTermine cTT in cash)
                                {
                                    if (cTT.GroupForGutschrift == cT.GroupForGutschrift && !cashRech.ContainsKey(cTT.AutoIDCashTermin))
                                    {                               
                                        // Credit-note members also go into cashRech, so at the end
                                        // they are flagged with inBuchhaltungUebertragen just like
                                        // invoice members.
                                        cashRech.Add(cTT.AutoIDCashTermin, cTT);

                                        DataTable tabelleUST = Helpers.getdtUmsatzsteuerFromString(cTT.UmsatzsteuerDetailBetraege);

                                        foreach (DataRow r in tabelleUST.Rows)
                                        {
                                            r["NettoBetrag"] = r["NettoBetrag"].ToString().Replace(",", ".");
                                            Decimal NettoBetrag = Convert.ToDecimal(r["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);

                                            string ustText = r["UST"].ToString().Replace(",", ".");
                                            Decimal ust = Convert.ToDecimal(ustText, CultureInfo.InvariantCulture);
                                            dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, NettoBetrag, ust, true, null);
                                        }
                                    }
                                }
                                String RechnungsGroup = "GU" + cT.GroupForGutschrift.ToString();

                                String tarifbeschreibung = string.Empty;
                                String name = string.Empty;
                                tblKursTimelineMainEntry thiscourse = null;
                                String Erloeskonto = Kontenrahmen.ErloesKonto20;
                                String Kostenstelle = "110000";


                                // Revenue account and cost centre are chosen exactly as for
                                // invoices: from the course's cost centre, or from the tariff
                                // definition when no course is set.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    tarifbeschreibung = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer + " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    tarifbeschreibung = tarifbeschreibung.Umlaute();
                                    tarifbeschreibung = tarifbeschreibung.replaceUnSupportedSigns();
                                    Kostenstelle = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();

                                }
                                else
                                {
                                    String tarifbeschreibung0 = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    Erloeskonto = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                    Kostenstelle = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
                                    tarifbeschreibung0 = tarifbeschreibung0.Umlaute();
                                    tarifbeschreibung0 = tarifbeschreibung0.replaceUnSupportedSigns();
                                    if (PropertiesClass.nutzeTarifToKursmapper)
                                    {
                                        tblTarifeTeilnehmer teil;
                                        try
                                        {
                                            teil = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                            thiscourse = dbLookUp.getTarifByVerrechnungsID(teil).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    String mapperFehlt0 = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();

                                    Int32 len0 = mapperFehlt0.Length;
                                    tarifbeschreibung0 = tarifbeschreibung0.Substring(0, Math.Max(0, Math.Min(tarifbeschreibung0.Length, 12 - len0)));

                                    tarifbeschreibung = tarifbeschreibung0 + mapperFehlt0;

                                    if (thiscourse != null) tarifbeschreibung = tarifbeschreibung + " KNR: " + thiscourse.Kursnummer;
                                }

                                string rechnungsdatum = string.Empty;
                                string rechnungsdatumLP = string.Empty;
                                try
                                {

                                    IQueryable<tblKursTimeline> tblquery =
                                        new XPQuery<tblKursTimeline>(unitOfWork).
                                            Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                    if (tblquery.Count() > 0)
                                    {
                                        DateTime endKursDate = tblquery.Max(x => x.EndTime);

                                        DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                        String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);

                                        rechnungsdatum = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                    }
                                    else
                                    {
                                        DateTime endKursDate = cT.ReferenzTeilnehmerTarif.ToDate;
                                        DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                        String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);

                                        rechnungsdatumLP = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                    }
                                }
                                catch
                                {
                                }

                                string Datum2 = string.Empty;

                                if (!string.IsNullOrEmpty(rechnungsdatum)) Datum2 = rechnungsdatum;
                                else Datum2 = rechnungsdatumLP;

                                DataTable rabattCardTable = Helpers.getDataTableFromString(cT.RabattkartenSpeicher);
                                List<rabattkartenDataTableMapper> rabattkarten = cT.rabattCardClassFromDataTable;
                                // As with invoices, only cT's own cards form the discount, added
                                // back on the main-rate row.
                                Decimal abzug = rabattkarten.Sum(x => x.Value);

                                string datumrechnung = string.Empty;
                                if (tarifbeschreibung == null) tarifbeschreibung = string.Empty;

                                string tagRechnung = cT.dokErstelltAm.Day.ToString();
                                if (tagRechnung.Length == 1) tagRechnung = "0" + tagRechnung;
                                string monatRechnung = cT.dokErstelltAm.Month.ToString();
                                if (monatRechnung.Length == 1) monatRechnung = "0" + monatRechnung;
                                datumrechnung = tagRechnung + monatRechnung;

                                tblDebitorenKreditorenManagement DeK = null;
                                Int32 TNID = 0;
                                // The debtor is chosen the same way: the orderer when set with a
                                // non-zero TNID, otherwise the tariff's participant.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    name = cT.Besteller.DisplayName;
                                    TNID = cT.Besteller.TNID;
                                }
                                else
                                {
                                    name = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    TNID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                }

                                String deb_standard = string.Empty;

                                deb_standard = getDebitorenKonto(dbLookUp.getTeilnehmerByID(TNID));

                                // One credit-note record is written per row of dtUST collected
                                // from the credit group.
                                foreach (DataRow r in dtUST.Rows)
                                {
                                    Buchungsstapel b1 = new Buchungsstapel();
                                    string st = r["BruttoBetrag"].ToString().Replace(",", ".");
                                    Decimal betrag = Convert.ToDecimal(st, CultureInfo.InvariantCulture);
                                    // Here the rate is read from the UST column; it decides
                                    // whether the discount applies and is written as prozent.
                                    string st2 = r["UST"].ToString().Replace(",", ".");
                                    Decimal prozentsatz = Convert.ToDecimal(st2, CultureInfo.InvariantCulture);
                                    // Gross, net and tax follow the invoice calculation, so betrag
                                    // again includes the discount on the main-rate row and steuer
                                    // is negative.
                                    Decimal zeilenAbzug = prozentsatz == cT.UmsatzSteuerHauptbetrag ? abzug : 0;
                                    Decimal Netto = BruttoNetto.getCalculatedNettoValue(betrag + zeilenAbzug, prozentsatz,
                                        K3.classes.publicProperties.Instance().PropertiesClass);
                                    Decimal steuer = (betrag + zeilenAbzug) - Netto;

                                    //satzart
                                    b1.satzart = 0;
                                    b1.konto = deb_standard;
                                    b1.gkonto = Erloeskonto;
                                    b1.buchdatum = cT.dokErstelltAm;
                                    b1.belegdatum = cT.dokErstelltAm;
                                    // The credit group number serves as document number for every
                                    // record of the group.
                                    b1.belegnr = cT.GroupForGutschrift.ToString();

                                    b1.betrag = betrag + zeilenAbzug;
                                    b1.steuer = -1 * steuer;
                                    b1.buchtyp = 1;
                                    // buchcode 2 and gustokz 1 set this record apart from the
                                    // invoice record, while betrag and steuer keep the same signs.
                                    b1.buchcode = 2;
                                    b1.buchsymbol = detectBuchungsCode(cT);
                                    b1.prozent = prozentsatz;
                                    b1.steuercode = 1;
                                    b1.periode = cT.dokErstelltAm.Month;
                                    b1.valutadatum = cT.dokErstelltAm;
                                    b1.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                    b1.zziel = 14;
                                    b1.skontopz = 0;
                                    b1.skontotage = 0;
                                    b1.skontopz2 = 0;
                                    b1.skontopz3 = 0;
                                    b1.skontopz4 = 0;
                                    b1.skontotage2 = 0;
                                    b1.skontotage3 = 0;
                                    b1.skontotage4 = 0;
                                    b1.skontofreikz = "0";
                                    b1.gegenbuchkz = "E";
                                    b1.verbuchkz = "A";
                                    // extart "60" and an empty extid are set on credit-note
                                    // records; the first-pass invoice records set menge instead.
                                    b1.extart = "60";
                                    b1.extid = "";
                                    b1.kost = Kostenstelle;
                                    b1.kobetrag = Netto;
                                    b1.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                    b1.koextart = "60";
                                    b1.verbuchstatus = 0;
                                    b1.archivnr = 1;
                                    // gustokz is 1 for first-pass credit notes and 2 for every
                                    // second-pass record.
                                    b1.gustokz = 1;
                                    String docPath = dokumentSaveToPath(cT.docID);

                                    b1.dokument = docPath;
                                    b1.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                    b1.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                    b1.KurzformIDNummer = PropertiesClass.StandardKontoSeminareFuerKurzFormImport;
                                    b1.MengeAlternativ = 1;
                                    // Like invoice records, credit-note records go to both the
                                    // full export and the short form.
                                    this.buchungsstapel = buchungsstapel + b1.getDatensatz() + "\r\n";
                                    this.buchungsstapelKurzForm = buchungsstapelKurzForm + b1.getDatensatzKurzForm() + "\r\n";

                                    // Discount lines follow the main-rate record as for invoices,
                                    // with the credit group number as document number.
                                    if (prozentsatz == cT.UmsatzSteuerHauptbetrag)
                                    foreach (rabattkartenDataTableMapper item in rabattkarten)
                                    {
                                        tblMitgliedschaft m = mitgliedschaftdefinitions.Where(cf => cf.Description == item.Rabattkartenname).FirstOrDefault();

                                        if (m != null)
                                        {

                                            Buchungsstapel b2 = new Buchungsstapel();
                                            decimal itemValueBrutto = item.Value;
                                            decimal prozentsatzOfItem = cT.UmsatzSteuerHauptbetrag;
                                            Decimal itemValueNetto = BruttoNetto.getCalculatedNettoValue(itemValueBrutto, prozentsatzOfItem,
                                                K3.classes.publicProperties.Instance().PropertiesClass);
                                            decimal USt = itemValueBrutto - itemValueNetto;

                                            //satzart
                                            b2.satzart = 0;
                                            b2.konto = deb_standard;
                                            b2.gkonto = m.ErloeskontoGrundumsatz;
                                            b2.buchdatum = cT.dokErstelltAm;
                                            b2.belegdatum = cT.dokErstelltAm;
                                            b2.belegnr = cT.GroupForGutschrift.ToString();
                                            b2.betrag = -1 * itemValueBrutto;

                                            b2.steuer = USt;
                                            b2.buchtyp = 1;
                                            b2.buchcode = 1;
                                            b2.buchsymbol = detectBuchungsCode(cT);
                                            b2.prozent = cT.UmsatzSteuerHauptbetrag;
                                            b2.steuercode = 1;
                                            b2.periode = cT.dokErstelltAm.Month;
                                            b2.valutadatum = cT.dokErstelltAm;
                                            b2.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                            b2.zziel = 14;
                                            b2.skontopz = 0;
                                            b2.skontotage = 0;
                                            b2.skontopz2 = 0;
                                            b2.skontopz3 = 0;
                                            b2.skontopz4 = 0;
                                            b2.skontotage2 = 0;
                                            b2.skontotage3 = 0;
                                            b2.skontotage4 = 0;
                                            b2.skontofreikz = "0";
                                            b2.gegenbuchkz = "E";
                                            b2.verbuchkz = "A";
                                            // Percentage cards are converted to a fraction by the
                                            // same rule as for invoices, for example 15 to 0.15.
                                            if (m.RabattkarteProzent && m.RabattInProzent > 0)
                                            {
                                                decimal prozentwert = new decimal();
                                                if (m.RabattInProzent > 1) prozentwert = m.RabattInProzent / 100; else prozentwert = m.RabattInProzent;
                                                b2.menge = prozentwert;
                                                b2.MengeAlternativ = prozentwert;
                                            }
                                            else b2.menge = anzahl;
                                            if (m.useGeneralCourseUnitCredits)
                                            {
                                                b2.MengeAlternativ = (decimal)cT.ReferenzTeilnehmerTarif.courseUnitCredits;
                                            }

                                            if (!string.IsNullOrEmpty(m.KostenstelleGrundumsatz))
                                                b2.kost = m.KostenstelleGrundumsatz;
                                            else b2.kost = Kostenstelle;

                                            b2.kobetrag = itemValueNetto;
                                            b2.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                            b2.koextart = "60";
                                            b2.verbuchstatus = 0;
                                            b2.archivnr = 1;
                                            String docPath1 = dokumentSaveToPath(cT.docID);

                                            b2.dokument = docPath1;
                                            b2.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                            b2.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                            b2.KurzformIDNummer = m.Buchhaltungssondernummer;
                                            this.buchungsstapel = buchungsstapel + b2.getDatensatz() + "\r\n";
                                            // Again, the membership flag only keeps the discount
                                            // line out of the short form.
                                            if (m.ExkludiereVonBuchhaltungsschnittstelle) { }
                                            else
                                            {
                                                this.buchungsstapelKurzForm = buchungsstapelKurzForm + b2.getDatensatzKurzForm() + "\r\n";
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // Second pass over a freshly loaded collection: cancelled terms not yet
                // transferred. No date or Mahnstufe filter is applied, so cancellations from any
                // period are booked, and terms booked in the first pass are skipped through
                // cashRech.
                using (XPCollection<tblCashTermine> cash = new XPCollection<tblCashTermine>(unitOfWork))
                {

                    if (veranstalter == null) gewaehlteTermine = cash.Where(cash1 => cash1.entwertet && !cash1.inBuchhaltungUebertragen);
                    else  gewaehlteTermine = cash.Where(cash1 => cash1.entwertet && !cash1.inBuchhaltungUebertragen && cash1.VeranstalterAdresse == veranstalter);

                    if (veranstalter != null) gewaehlteTermine = gewaehlteTermine.Where(c1 => c1.VeranstalterAdresse == veranstalter);

                    // With AusschlussVonDatensätzenOhneDokument set in Kontenrahmen, terms without
                    // a docID above 0 are left out.
                    if (Kontenrahmen.AusschlussVonDatensätzenOhneDokument) gewaehlteTermine = gewaehlteTermine.Where(c1 => c1.docID > 0);

                    foreach (tblCashTermine cT in gewaehlteTermine)
                    {
                        if (!cT.inBuchhaltungUebertragen)
                        {
                            // Cleared per term so one cancellation's rows do not spill into the
                            // next.
                            dtUST.Rows.Clear();

                            // Cancelled invoices are booked term by term: only cT itself is added
                            // to cashRech and parsed, with no scan for other members of its group.
                            if (!cashRech.ContainsKey(cT.AutoIDCashTermin) &&  cT.GroupForSummaryInt > 0) // GroupForSummaryInt ist ein Int um die Rechnungen zu finden
                            {
                                    cashRech.Add(cT.AutoIDCashTermin, cT);

                                    DataTable tabelleUST = Helpers.getdtUmsatzsteuerFromString(cT.UmsatzsteuerDetailBetraege);

                                    foreach (DataRow r in tabelleUST.Rows)
                                    {
                                        r["NettoBetrag"] = r["NettoBetrag"].ToString().Replace(",", ".");
                                        Decimal NettoBetrag = Convert.ToDecimal(r["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                        dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, NettoBetrag, Convert.ToDecimal(r["UST"].ToString()), true, null);
                                    }

                                    String RechnungsGroup = "RE" + cT.GroupForSummaryInt.ToString();
                                    String tarifbeschreibung = string.Empty;
                                    String name = string.Empty;
                                    tblKursTimelineMainEntry thiscourse = null;
                                    String Erloeskonto = Kontenrahmen.ErloesKonto20;
                                    String Kostenstelle = "110000";
                                    // Revenue account and cost centre are chosen as in the first
                                    // pass.
                                    if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                    {
                                        tarifbeschreibung = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer + " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                        tarifbeschreibung = tarifbeschreibung.Umlaute();
                                        tarifbeschreibung = tarifbeschreibung.replaceUnSupportedSigns();
                                        
                                        Kostenstelle = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
                                    }
                                    else
                                    {
                                        String tarifbeschreibung0 = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                        Erloeskonto = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                        Kostenstelle = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
                                        tarifbeschreibung0 = tarifbeschreibung0.Umlaute();
                                        tarifbeschreibung0 = tarifbeschreibung0.replaceUnSupportedSigns();
                                        if (PropertiesClass.nutzeTarifToKursmapper)
                                        {
                                            tblTarifeTeilnehmer teil;
                                            try
                                            {
                                                teil = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                                thiscourse = dbLookUp.getTarifByVerrechnungsID(teil).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        String mapperFehlt0 = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();

                                        Int32 len0 = mapperFehlt0.Length;
                                        tarifbeschreibung0 = tarifbeschreibung0.Substring(0, Math.Max(0, Math.Min(tarifbeschreibung0.Length, 12-len0)));
                                    
                                        tarifbeschreibung = tarifbeschreibung0 + mapperFehlt0;
            
                                        if (thiscourse != null) tarifbeschreibung = tarifbeschreibung + " KNR: " + thiscourse.Kursnummer;
                                    }

                                    string rechnungsdatum = string.Empty;
                                    string rechnungsdatumLP = string.Empty;
                                    try
                                    {

                                        IQueryable<tblKursTimeline> tblquery =
                                            new XPQuery<tblKursTimeline>(unitOfWork).
                                                Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                        if (tblquery.Count() > 0)
                                        {
                                            DateTime endKursDate = tblquery.Max(x => x.EndTime);
                                            DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                            String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);

                                            rechnungsdatum = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                        }
                                        else
                                        {
                                            DateTime endKursDate = cT.ReferenzTeilnehmerTarif.ToDate;
                                            DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                            String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);
                                  
                                            rechnungsdatumLP = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                 
                                    string Datum2 = string.Empty;

                                    if (!string.IsNullOrEmpty(rechnungsdatum)) Datum2 = rechnungsdatum;
                                    else Datum2 = rechnungsdatumLP;
						
                                    string datumrechnung = string.Empty;
                                    if (tarifbeschreibung == null) tarifbeschreibung = string.Empty;

                                    string tagRechnung = cT.dokErstelltAm.Day.ToString();
                                    if (tagRechnung.Length == 1) tagRechnung = "0" + tagRechnung;
                                    string monatRechnung = cT.dokErstelltAm.Month.ToString();
                                    if (monatRechnung.Length == 1) monatRechnung = "0" + monatRechnung;
                                    datumrechnung = tagRechnung + monatRechnung;

                                    tblDebitorenKreditorenManagement DeK = null;
                                    Int32 TNID = 0;
                                    // The debtor is chosen as in the first pass.
                                    if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                    {
                                        name = cT.Besteller.DisplayName;
                                        TNID = cT.Besteller.TNID;
                                    }
                                    else
                                    {
                                        name = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                        TNID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    }

                                    debitorenDict.TryGetValue(TNID, out DeK);

                                    String deb_standard = string.Empty;
				
				                    deb_standard = getDebitorenKonto(dbLookUp.getTeilnehmerByID(TNID));
                                    
                                    // Gross and tax are taken straight from the dtUST row, with no
                                    // discount added and no net recalculated.
                                    foreach (DataRow r in dtUST.Rows)
                                    {
                                        Buchungsstapel b1 = new Buchungsstapel();
                                        string st = r["BruttoBetrag"].ToString().Replace(",", ".");
                                        Decimal betrag = Convert.ToDecimal(st, CultureInfo.InvariantCulture);
                                        string st2 = r["USTBetrag"].ToString().Replace(",", ".");
                                        Decimal steuerBetrag = Convert.ToDecimal(st2, CultureInfo.InvariantCulture);

                                        //satzart
										b1.satzart = 0;
										b1.konto = deb_standard;
										b1.gkonto = Erloeskonto;
                                        // .Date strips the time of day from the booking, document
                                        // and value dates on second-pass records.
                                        b1.buchdatum = cT.dokErstelltAm.Date;
                                        b1.belegdatum = cT.dokErstelltAm.Date;
										b1.belegnr = cT.GroupForSummaryInt.ToString();
										b1.betrag = betrag;
                                        // steuer stays positive here, the opposite sign of the
                                        // first pass's records, and prozent takes cT's main rate
                                        // rather than the row's.
                                        b1.steuer = steuerBetrag;
                                        b1.buchtyp = 1;
										b1.buchcode = 1;
                                        b1.buchsymbol = detectBuchungsCode(cT);
                                        b1.prozent = cT.UmsatzSteuerHauptbetrag;
										b1.steuercode = 1;
										b1.periode = cT.dokErstelltAm.Month;
                                        b1.valutadatum = cT.dokErstelltAm.Date;
                                        b1.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate.Date;
										b1.zziel = 14;
										b1.skontopz = 0;
										b1.skontotage = 0;
										b1.skontopz2 = 0;
										b1.skontopz3 = 0;
										b1.skontopz4 = 0;
										b1.skontotage2 = 0;
										b1.skontotage3 = 0;
										b1.skontotage4 = 0;
										b1.skontofreikz = "0";
										b1.gegenbuchkz = "E";
										b1.verbuchkz = "A";
										b1.extart = "60";
										b1.extid = "";
										b1.kost = Kostenstelle;
										// Cost accounting uses the gross amount on second-pass
										// records.
										b1.kobetrag = betrag;
										b1.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
										b1.koextart = "60";
										b1.verbuchstatus = 0;
										b1.archivnr = 1;
                                        b1.gustokz = 2;
										String docPath = dokumentSaveToPath(cT.docID);

										b1.dokument = docPath;
										// Second-pass records go to the full export only; no
										// short-form line and no discount lines are written for
										// cancellations.
										this.buchungsstapel = buchungsstapel + b1.getDatensatz() + "\r\n";
                                    }
                            }
                            
                            // Cancelled credit notes. Only terms without a positive
                            // GroupForSummaryInt get here, because the block above adds cT
                            // otherwise.
                            if (!cashRech.ContainsKey(cT.AutoIDCashTermin) &&  cT.GroupForGutschrift > 0)
                            {
                                // The scan over the whole collection gathers every member of the
                                // credit group not yet in cashRech, whatever its entwertet or
                                // transfer flags.
                                foreach (tblCashTermine ccT in cash)
                                {
                                    if (ccT.GroupForGutschrift == cT.GroupForGutschrift && !cashRech.ContainsKey(ccT.AutoIDCashTermin))
                                    {
                                        cashRech.Add(ccT.AutoIDCashTermin, ccT);

                                        DataTable tabelleUST = Helpers.getdtUmsatzsteuerFromString(ccT.UmsatzsteuerDetailBetraege);

                                        foreach (DataRow r in tabelleUST.Rows)
                                        {
                                            r["NettoBetrag"] = r["NettoBetrag"].ToString().Replace(",", ".");
                                            Decimal NettoBetrag = Convert.ToDecimal(r["NettoBetrag"].ToString(), CultureInfo.InvariantCulture);
                                            dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, NettoBetrag, Convert.ToDecimal(r["UST"].ToString()), true, null);
                                        }
                                    }
                                }

                                    String RechnungsGroup = "RE" + cT.GroupForSummaryInt.ToString();
                                    String tarifbeschreibung = string.Empty;
                                    String name = string.Empty;
                                    tblKursTimelineMainEntry thiscourse = null;
                                    String Erloeskonto = Kontenrahmen.ErloesKonto20;
                                    String Kostenstelle = "110000";
                                    // Revenue account and cost centre are chosen as in the first
                                    // pass.
                                    if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                    {
                                        tarifbeschreibung = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer + " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                        tarifbeschreibung = tarifbeschreibung.Umlaute();
                                        tarifbeschreibung = tarifbeschreibung.replaceUnSupportedSigns();
                                        
                                        Kostenstelle = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
                                    }
                                    else
                                    {
                                        String tarifbeschreibung0 = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description + " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                        Erloeskonto = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                        Kostenstelle = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;
                                        tarifbeschreibung0 = tarifbeschreibung0.Umlaute();
                                        tarifbeschreibung0 = tarifbeschreibung0.replaceUnSupportedSigns();
                                        if (PropertiesClass.nutzeTarifToKursmapper)
                                        {
                                            tblTarifeTeilnehmer teil;
                                            try
                                            {
                                                teil = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                                thiscourse = dbLookUp.getTarifByVerrechnungsID(teil).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        String mapperFehlt0 = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();

                                        Int32 len0 = mapperFehlt0.Length;
                                        tarifbeschreibung0 = tarifbeschreibung0.Substring(0, Math.Max(0, Math.Min(tarifbeschreibung0.Length, 12-len0)));
                                    
                                        tarifbeschreibung = tarifbeschreibung0 + mapperFehlt0;
            
                                        if (thiscourse != null) tarifbeschreibung = tarifbeschreibung + " KNR: " + thiscourse.Kursnummer;
                                    }

                                    string rechnungsdatum = string.Empty;
                                    string rechnungsdatumLP = string.Empty;
                                    try
                                    {

                                        IQueryable<tblKursTimeline> tblquery =
                                            new XPQuery<tblKursTimeline>(unitOfWork).
                                                Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                        if (tblquery.Count() > 0)
                                        {
                                            DateTime endKursDate = tblquery.Max(x => x.EndTime);
                                            DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                            String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);

                                            rechnungsdatum = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                        }
                                        else
                                        {
                                            DateTime endKursDate = cT.ReferenzTeilnehmerTarif.ToDate;
                                            DateTime LeistungsDatum = FirstDateOfTheMonth(endKursDate.AddMonths(1)).AddDays(-1);

                                            String jahr = LeistungsDatum.Year.ToString().Substring(2, 2);
                                  
                                            rechnungsdatumLP = add0IfNeeded(LeistungsDatum.Day.ToString()) + add0IfNeeded(LeistungsDatum.Month.ToString()) + jahr;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                 
                                    string Datum2 = string.Empty;

                                    if (!string.IsNullOrEmpty(rechnungsdatum)) Datum2 = rechnungsdatum;
                                    else Datum2 = rechnungsdatumLP;
						
                                    string datumrechnung = string.Empty;
                                    if (tarifbeschreibung == null) tarifbeschreibung = string.Empty;

                                    string tagRechnung = cT.dokErstelltAm.Day.ToString();
                                    if (tagRechnung.Length == 1) tagRechnung = "0" + tagRechnung;
                                    string monatRechnung = cT.dokErstelltAm.Month.ToString();
                                    if (monatRechnung.Length == 1) monatRechnung = "0" + monatRechnung;
                                    datumrechnung = tagRechnung + monatRechnung;

                                    tblDebitorenKreditorenManagement DeK = null;
                                    Int32 TNID = 0;
                                    if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                    {
                                        name = cT.Besteller.DisplayName;
                                        TNID = cT.Besteller.TNID;
                                    }
                                    else
                                    {
                                        name = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                        TNID = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    }

                                    debitorenDict.TryGetValue(TNID, out DeK);

                                    String deb_standard = string.Empty;
				
				                    deb_standard = getDebitorenKonto(dbLookUp.getTeilnehmerByID(TNID));
                                    
                                    // One record is written per row of the credit group's
                                    // collected tax table.
                                    foreach (DataRow r in dtUST.Rows)
                                    {
                                        Buchungsstapel b1 = new Buchungsstapel();
                                        string st = r["BruttoBetrag"].ToString().Replace(",", ".");
                                        Decimal betrag = Convert.ToDecimal(st, CultureInfo.InvariantCulture);
                                        string st2 = r["USTBetrag"].ToString().Replace(",", ".");
                                        Decimal steuerBetrag = Convert.ToDecimal(st2, CultureInfo.InvariantCulture);
                                        
                                        //satzart
										b1.satzart = 0;
										b1.konto = deb_standard;
										b1.gkonto = Erloeskonto;
                                        b1.buchdatum = cT.dokErstelltAm.Date;
                                        b1.belegdatum = cT.dokErstelltAm.Date;
										// The credit group number is the document number for these
										// records.
										b1.belegnr = cT.GroupForGutschrift.ToString();
                                        b1.betrag = betrag;
                                        // Unlike the cancelled-invoice records above, the tax is
                                        // negative here, and buchcode 2 marks the record as a
                                        // credit note.
                                        b1.steuer = steuerBetrag * -1;
                                        b1.buchtyp = 1;
										b1.buchcode = 2;
                                        b1.buchsymbol = detectBuchungsCode(cT);
                                        b1.prozent = cT.UmsatzSteuerHauptbetrag;
										b1.steuercode = 1;
										b1.periode = cT.dokErstelltAm.Month;
                                        b1.valutadatum = cT.dokErstelltAm.Date;
                                        b1.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate.Date;
										b1.zziel = 14;
										b1.skontopz = 0;
										b1.skontotage = 0;
										b1.skontopz2 = 0;
										b1.skontopz3 = 0;
										b1.skontopz4 = 0;
										b1.skontotage2 = 0;
										b1.skontotage3 = 0;
										b1.skontotage4 = 0;
										b1.skontofreikz = "0";
										b1.gegenbuchkz = "E";
										b1.verbuchkz = "A";
										b1.extart = "60";
										b1.extid = "";
										b1.kost = Kostenstelle;
										b1.kobetrag = betrag;
										b1.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
										b1.koextart = "60";
										b1.verbuchstatus = 0;
										b1.archivnr = 1;
                                        b1.gustokz = 2;
										String docPath = dokumentSaveToPath(cT.docID);

										b1.dokument = docPath;
										// As with cancelled invoices, only the full export
										// receives these records.
										this.buchungsstapel = buchungsstapel + b1.getDatensatz() + "\r\n";
                                    }
                            }
                        }
                    }
                }

            }
            // Drops the final CRLF break; the heading line guarantees at least two characters. The
            // short-form string keeps its trailing break.
            this.buchungsstapel = buchungsstapel.Substring(0, buchungsstapel.Length - 2);

            // Flagging happens only after both passes have finished, so an exception while
            // building the export leaves every term unflagged.
            if (mitEntwertung)
            {
                // One batch number is fetched and shared by every term flagged in this run.
                int nr = Helpers.getBuchhaltungsstapelNummer(XpoDefault.Session);
                // Each id in cashRech is reloaded through dbLookUp using its text form, marked as
                // transferred with the batch number and today's date, and saved one by one. This
                // includes group members that never passed the starting-term filters.
                foreach (Int32 a in cashRech.Keys)
                {
                    tblCashTermine cT2 = dbLookUp.getCashTerminByID(a.ToString());
                    cT2.inBuchhaltungUebertragen = true;
                    cT2.BuchhaltungsstapelNummer = nr;
                    cT2.BuchhaltungsstapelDatum = DateTime.Today;
                    // When replication is enabled, an update entry is recorded for the term's
                    // repGuid before it is saved.
                    if (globaleWerte.Instance().nutzeReplikation) streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, cT2.repGuid);
                    cT2.Save();
                }
                foreach (Int32 a in cashGut.Keys)
                {
                    tblCashTermine cT2 = dbLookUp.getCashTerminByID(a.ToString());
                    cT2.inBuchhaltungUebertragenKasse = true;
                    cT2.BuchhaltungsstapelNummer = nr;
                    cT2.BuchhaltungsstapelDatum = DateTime.Today;
                    if (globaleWerte.Instance().nutzeReplikation) streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, cT2.repGuid);
                    cT2.Save();
                }
            }

        }
    }
}

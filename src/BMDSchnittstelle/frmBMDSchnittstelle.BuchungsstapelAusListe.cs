/*
 * Turns a list of cash-appointment records into a booking batch as two text exports, a full record
 * stream and a short form, and can then mark the exported records as transferred.
 * createBuchungsstapel first finds the booking period from the Monate table and the header fields,
 * then loads membership definitions and rebuilds the form-level debitorenDict. It then walks the
 * records. Records that share GroupForSummaryInt become invoice lines (buchcode 1), and records
 * that share GroupForGutschrift become credit lines (buchcode 2). Each kind is built per tax row
 * collected in the form-level dtUST and is followed by negative discount-card lines.
 * processedCashTerminsDictionary lets each record join at most one group, and its keys decide
 * which records are stamped with a batch number when mitEntwertung is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;

using BMDSchnittstelle;
using K3Daten;
using K3.classes;


namespace BMDSchnittstelle
{
    public partial class frmBMDSchnittstelle : DevExpress.XtraEditors.XtraForm
    {

        /// <summary>
        /// Builds the batch text into the form fields buchungsstapel, BuchungsstapelKurzForm and
        /// buchungsstapelKurzForm. The method returns early, without touching those fields, when
        /// the list is empty or when a year or month is missing in manual period mode. With
        /// mitEntwertung false, nothing is written to the database, so the export can be previewed
        /// and repeated.
        /// </summary>
        public void createBuchungsstapel(bool mitEntwertung, List<K3Daten.tblCashTermine> ListToProcess)
		{

            // Default quantity for every invoice and credit line, and for discount lines whose
            // card is not a percentage card.
            int menge = 1;
            #region datum

            DateTime date1 = new DateTime();
            DateTime date2 = new DateTime();

            // The check comes before buchungsstapel is cleared, so an empty list leaves the
            // previous export text in place.
            if (ListToProcess.Count == 0)
                return;

            string s = string.Empty;
            string e = string.Empty;
            Header header = new Header();

            // Current-month mode takes the period from the Monate row of today's month. Manual
            // mode takes it from the year and month combo boxes. Both modes read the same columns:
            // r[0] and r[1] are suffixes appended to the year for the header range, r[2] is the
            // month label matched against the combo box, and r[3] and r[4] are day.month texts
            // that get the year appended and are parsed as dates.
            if (aktuellerMonat)
            {
                // Rows are picked by position, so Monate must hold the months in calendar order
                // starting at row 0. Month 1 reads row 0 and month 12 reads row 11. A table with
                // fewer rows throws here.
                DataRow r = Monate.Rows[DateTime.Today.Date.Month - 1];
                string jahr = DateTime.Today.Date.Year.ToString();
                // The text is built as the column value, a dot and the four-digit year, and
                // DateTime.Parse reads it with the current culture's date rules. A culture that
                // does not accept day.month.year would throw here.
                d1 = DateTime.Parse(r[3].ToString() + "." + jahr);
                d2 = DateTime.Parse(r[4].ToString() + "." + jahr);
                s = r[3].ToString();
                e = r[4].ToString();
                string monat = DateTime.Today.Date.Month.ToString();
                if (monat.Length == 1)
                    monat = "0" + monat;
                string tag = DateTime.Today.Day.ToString();
                if (tag.Length == 1)
                    tag = "0" + tag;
                // Zero-padded yyyyMMdd text for today. For example, month 3 and day 7 give the
                // year followed by "0307".
                string heute = jahr + monat + tag;
                string dtZ = DateTime.Today.Date.ToShortDateString();
                // Removes the year and the dots from the culture's short date. With a
                // day.month.year format this leaves only the day and month digits, which go into
                // the header label after "RE".
                dtZ = dtZ.Replace(jahr, "").Replace(".", "");
                header.Datum_von = (jahr + r[0].ToString());
                // In current-month mode, the header range ends today rather than at the month's
                // end column r[1], which is what manual mode uses.
                header.Datum_bis = (heute);
                header.Bezeichnung = "RE " + dtZ + " " + jahr;

                // Convert.ToInt16 on the year text, then back to a string, gives the same four
                // digits. It throws if the text is not numeric.
                date1 = DateTime.Parse(s + "." + Convert.ToInt16(jahr).ToString());
                date2 = DateTime.Parse(e + "." + Convert.ToInt16(jahr).ToString());

            }
            else
            {
                // Manual mode needs both a year and a month. A missing choice shows the localized
                // prompt and stops before any export state is reset.
                if (cboBuchungsJahre.SelectedItem == null || cboBuchungsJahre.SelectedItem.ToString() == String.Empty)
                {
                    System.Windows.Forms.MessageBox.Show(TLS_Buchungsjahrauswählen);
                    return;
                }

                if (cboBuchungsMonat.SelectedItem == null || cboBuchungsMonat.SelectedItem.ToString() == String.Empty)
                {
                    System.Windows.Forms.MessageBox.Show(TLS_Buchungsmonatauswählen);
                    return;
                }

                // Every row is compared and nothing breaks the loop, so if several rows carry the
                // same label, the last one sets the period. If no row matches, s and e stay empty
                // and the DateTime.Parse calls after the loop throw a FormatException.
                foreach (DataRow r in Monate.Rows)
                {
                    if (r[2].ToString() == cboBuchungsMonat.SelectedItem.ToString())
                    {
                        d1 = DateTime.Parse(r[3].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        d2 = DateTime.Parse(r[4].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        s = r[3].ToString();
                        e = r[4].ToString();
                        header.Datum_von = (cboBuchungsJahre.SelectedItem.ToString() + r[0].ToString());
                        header.Datum_bis = (cboBuchungsJahre.SelectedItem.ToString() + r[1].ToString());
                        header.Bezeichnung = "RE " + r[2].ToString() + " " + cboBuchungsJahre.SelectedItem.ToString();

                    }
                }

                date1 = DateTime.Parse(s + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()).ToString());
                date2 = DateTime.Parse(e + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()).ToString());
            }
            #endregion

            // Membership definitions are read once through the default session and held as a list.
            // Each discount card on each line is later matched against this list in memory. Only
            // memberships with a discount card, or whose tarifDefinition casts to 2, can be
            // matched.
            XPQuery<tblMitgliedschaft> query = new XPQuery<tblMitgliedschaft>(DevExpress.Xpo.XpoDefault.Session);
            List<tblMitgliedschaft> tblMitgliedschaftCollection = query.Where(c => c.RabattkarteGet == true || (int)c.tarifDefinition == 2).ToList();

            // Both exports start empty on each successful call. Everything after this point
            // appends to them.
            buchungsstapel = string.Empty;
            BuchungsstapelKurzForm = string.Empty;

            string jahr1 = DateTime.Today.Date.Year.ToString();
            string monat1 = DateTime.Today.Date.Month.ToString();
            if (monat1.Length == 1)
                monat1 = "0" + monat1;
            string tag1 = DateTime.Today.Day.ToString();
            if (tag1.Length == 1)
                tag1 = "0" + tag1;
            // Today as zero-padded yyyyMMdd, built the same way as heute above.
            string tagesdatum = jahr1 + monat1 + tag1;
            string time = DateTime.Now.ToShortTimeString();
            tagesdatum = tagesdatum.Replace(".", "");
            // ToLongTimeString depends on the culture. Removing the colons gives digits such as
            // HHmmss only when the culture uses colons as separators and no AM/PM text.
            time = DateTime.Now.ToLongTimeString();
            time = time.Replace(":", "");
            string statementCreatedDate = tagesdatum + time + "237";
            // The full export always starts with the column headings line, so it is never shorter
            // than that line plus its line break. The trim at the end of the method relies on
            // this.
            buchungsstapel += Buchungsstapel.getUeberschriften() + "\r\n";

            // Cleared and refilled on every call, so lookups reflect the debtor/creditor records
            // as stored at export time and not those of an earlier run.
            debitorenDict.Clear();

            // Keyed by AutoIDCashTermin. A record goes into this dictionary as soon as it is
            // summed into a group. This stops a later outer iteration from booking it again, and
            // the keys are the records marked as transferred at the end.
            Dictionary<int, K3Daten.tblCashTermine> processedCashTerminsDictionary = new Dictionary<int, tblCashTermine>();
            // Its keys drive the second marking loop, which sets the cash-desk transfer flag
            // instead of the normal one.
            Dictionary<int, K3Daten.tblCashTermine> processedCashTerminsDictionaryKassa = new Dictionary<int, tblCashTermine>();
            Dictionary<int, DataRow> processedKassenBuchRowsDictionary = new Dictionary<int, DataRow>();
            // The current user's abbreviation is stamped on invoice lines and their discount
            // lines. Credit lines do not set it.
            string currentUserKuerzel = K3.classes.Benutzerrechte.Instance().UserPropertiesFile.UserKuerzel;

                // The unit of work serves the debtor collection and the course timeline queries.
                // It is disposed before the marking step, which loads records through dbLookUp
                // instead.
                using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
                {
                    using (XPCollection<tblDebitorenKreditorenManagement> col = new XPCollection<tblDebitorenKreditorenManagement>(uow))
                    {
                        foreach (tblDebitorenKreditorenManagement d in col)
                        {
                            // Only the first management entry per participant TNID is kept, and
                            // later duplicates are ignored. An entry without a participant
                            // reference would throw on the TNID access.
                            if (!debitorenDict.ContainsKey(d.RefTotblTeilnehmerDeKr.TNID))
                            {
                                debitorenDict.Add(d.RefTotblTeilnehmerDeKr.TNID, d);
                            }
                        }
                    }

                    // When an organizer is chosen, only its records start groups. gewaehlteTermine
                    // is a form field holding a deferred LINQ filter over ListToProcess.
                    if (veranstalter != null)
                        gewaehlteTermine = ListToProcess.Where(c1 => c1.VeranstalterAdresseID == veranstalter.TNID);
                    else
                        gewaehlteTermine = ListToProcess;

                    foreach (tblCashTermine cT in gewaehlteTermine)
                    {
                        // Records already flagged as transferred never start a group. They can
                        // still be pulled into another record's group, because the inner scans do
                        // not check this flag.
                        if (!cT.inBuchhaltungUebertragen)
                        {
                            // dtUST collects the tax rows of one group at a time, so it must be
                            // emptied before each outer record.
                            dtUST.Rows.Clear();

                            // Invoice branch. It runs only for a record that is not yet booked and
                            // has a positive summary group number. A group number of 0 means the
                            // record belongs to no invoice group.
                            if (!processedCashTerminsDictionary.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForSummaryInt > 0)
                            {
                               
                                // Group members are searched in the whole ListToProcess, not in
                                // the organizer-filtered sequence, so members of the same group
                                // are summed in whatever organizer they belong to.
                                foreach (tblCashTermine c in ListToProcess)
                                {
                                    // A record joins the invoice group only if it has the same
                                    // group number, is not cancelled (entwertet), is not yet
                                    // booked and has dunning level 0. The outer record itself can
                                    // fail this test. It then stays out of the dictionary and can
                                    // still reach the credit branch below.
                                    if (c.GroupForSummaryInt == cT.GroupForSummaryInt && !c.entwertet && !processedCashTerminsDictionary.ContainsKey(c.AutoIDCashTermin) && c.Mahnstufe == 0)
                                    {
                                        processedCashTerminsDictionary.Add(c.AutoIDCashTermin, c);

                                        // Each record stores its tax breakdown as text, which the
                                        // helper turns into a table with at least NettoBetrag and
                                        // UST columns.
                                        DataTable dtUSTCopy = K3Daten.Helpers.getdtUmsatzsteuerFromString(c.UmsatzsteuerDetailBetraege);

                                        foreach (DataRow dr in dtUSTCopy.Rows)
                                        {

                                            // Amounts may be stored with a decimal comma.
                                            // Replacing it with a dot and parsing with the
                                            // invariant culture turns "12,50" into 12.50 whatever
                                            // the machine's culture.
                                            dr["NettoBetrag"] = dr["NettoBetrag"].ToString().Replace(",", ".");
                                            decimal nettoBetrag = Convert.ToDecimal(dr["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);

                                            string ustText = dr["UST"].ToString().Replace(",", ".");
                                            decimal ust = Convert.ToDecimal(ustText, System.Globalization.CultureInfo.InvariantCulture);

                                            // dtUST is replaced by the helper's return value. The
                                            // emission loop below reads BruttoBetrag, USTBetrag
                                            // and UST from it, so the helper has to derive those
                                            // from the net amount and rate passed here.
                                            dtUST = K3Daten.Helpers.addRowdtUmsatzsteuer(dtUST, nettoBetrag, ust, true, null);
                                        }
                                    }
                                }

                                string repDok = "RE" + cT.GroupForSummaryInt.ToString();
                                string claimingText = string.Empty;
                                string invoiceReceiverLookUpKey = string.Empty;
                                tblKursTimelineMainEntry kursTarif = null;
                                // The revenue account keeps this default for course-linked
                                // records. Only the tariff branch below replaces it with the
                                // tariff's own revenue account.
                                string gKontoFallBack = Kontenrahmen.ErloesKonto20;
                                // Default cost centre, replaced in both branches by the course or
                                // tariff value.
                                string kostenstelleFallback = "110000";
                                string kursCostCentreNumber = string.Empty;

                                // Course-linked record. The posting text is the course number,
                                // course name and orderer name, with umlauts and unsupported
                                // characters replaced. When there is no orderer, the ?. yields
                                // null and the text ends with a space.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string preCT = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;

                                    // Course number without spaces. It becomes the short-form ID
                                    // number of the invoice lines, while tariff-only records leave
                                    // it empty.
                                    kursCostCentreNumber = preCT.Replace(" ", "");

                                    preCT += " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName;
                                    preCT += " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    preCT = StringAndMiscExtensions.Umlaute(preCT);
                                    preCT = StringAndMiscExtensions.replaceUnSupportedSigns(preCT);
                                    claimingText = preCT;

                                    // A course-linked record takes its cost centre from the
                                    // course's CostCentre value.
                                    kostenstelleFallback = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.CostCentre.ToString();
                                }
                                else
                                {
                                    // Tariff-only record. The tariff supplies the description,
                                    // revenue account and cost centre, and the text is shortened
                                    // so that the tariff ID still fits.
                                    string preCT = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    preCT += " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    gKontoFallBack = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                    kostenstelleFallback = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;

                                    preCT = StringAndMiscExtensions.Umlaute(preCT);
                                    preCT = StringAndMiscExtensions.replaceUnSupportedSigns(preCT);

                                    // The tariff-to-course mapping is optional. It takes the last
                                    // entry by AutoIDNMTeilnehmerTarife for the billing ID and
                                    // uses its course. Any exception, including a null from
                                    // LastOrDefault, is caught and leaves kursTarif null.
                                    if (PropertiesClass.nutzeTarifToKursmapper)
                                    {
                                        try
                                        {
                                            tblTarifeTeilnehmer tarifTeilnehmerId = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                            kursTarif = dbLookUp.getTarifByVerrechnungsID(tarifTeilnehmerId).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                        }

                                        catch
                                        {
                                        }
                                    }

                                    // The text is cut so that prefix plus ID stays at most 12
                                    // characters. For example, ID 345 gives "V345" (4 characters),
                                    // so 8 description characters remain and "Jahreskarte" becomes
                                    // "JahreskaV345". An ID of 12 or more characters leaves no
                                    // prefix, because Math.Max clamps the length to 0.
                                    string tarifIDString = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    int stringCollect = tarifIDString.Length;
                                    preCT = preCT.Substring(0, Math.Max(0, Math.Min(preCT.Length, 12 - stringCollect)));

                                    claimingText = preCT + tarifIDString;

                                    // The course number suffix is added after the cut, so a mapped
                                    // text can be longer than 12 characters.
                                    if (kursTarif != null)
                                        claimingText = claimingText + " KNR: " + kursTarif.Kursnummer;
                                }

                                string dateOflastDayOfCourse = string.Empty;
                                string dateOfProposedEnd = string.Empty;

                                #region finde Enddatum heraus
                                // The end date is the last day of the month in which the course's
                                // latest timeline entry ends. Without timeline entries, the
                                // tariff's ToDate is used instead. Any exception is caught and
                                // leaves both end texts empty.
                                try
                                {
                                    XPQuery<tblKursTimeline> xpQ = new XPQuery<tblKursTimeline>(uow);
                                    IQueryable<tblKursTimeline> kursTermine = xpQ.Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);

                                    if (kursTermine.Count() > 0)
                                    {
                                        DateTime dE = kursTermine.Max(x => x.EndTime);
                                        // One month is added, FirstDateOfTheMonth is taken and one
                                        // day is subtracted. Assuming that extension returns the
                                        // first day of its month, an end on day 12 of month 7
                                        // gives day 31 of month 7, written "3107" plus the
                                        // two-digit year.
                                        DateTime tE = dE.AddMonths(1).FirstDateOfTheMonth();
                                        DateTime tE1;
                                        tE1 = tE.AddDays(-1);
                                        // Characters 3 and 4 of the four-digit year give its last
                                        // two digits, completing the ddMMyy text.
                                        string yearold = tE1.Year.ToString().Substring(2, 2);
                                        dateOflastDayOfCourse = tE1.Day.ToString().add0IfNeeded() + tE1.Month.ToString().add0IfNeeded() + yearold;
                                    }
                                    else
                                    {
                                        DateTime dE = cT.ReferenzTeilnehmerTarif.ToDate;
                                        DateTime tE = dE.AddMonths(1).FirstDateOfTheMonth();
                                        DateTime tE1;
                                        tE1 = tE.AddDays(-1);
                                        string yearold = tE1.Year.ToString().Substring(2, 2);
                                        dateOfProposedEnd = tE1.Day.ToString().add0IfNeeded() + tE1.Month.ToString().add0IfNeeded() + yearold;
                                    }
                                }
                                catch
                                {

                                }
                                #endregion
                                // The course-derived end date wins, and the tariff end date is
                                // used only when the course one is empty.
                                string dateOfEndElement = string.Empty;
                                if (!string.IsNullOrEmpty(dateOflastDayOfCourse))
                                    dateOfEndElement = dateOflastDayOfCourse;
                                else
                                    dateOfEndElement = dateOfProposedEnd;



                                string invoiceMatchCode = string.Empty;
                                if (claimingText == null)
                                    claimingText = string.Empty;

                                // Day and month of the document creation date, zero-padded into
                                // ddMM. Day 5 of month 9 gives "0509".
                                string tagI = cT.dokErstelltAm.Day.ToString();
                                if (tagI.Length == 1)
                                    tagI = "0" + tagI;
                                string monatI = cT.dokErstelltAm.Month.ToString();
                                if (monatI.Length == 1)
                                    monatI = "0" + monatI;
                                invoiceMatchCode = tagI + monatI;

                                tblDebitorenKreditorenManagement debiKred = null;
                                int tnIDforDeK = 0;

                                // The orderer is used when it exists with a non-zero TNID,
                                // otherwise the participant. debiKred is then looked up under that
                                // ID in debitorenDict and stays null if it is missing.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    invoiceReceiverLookUpKey = cT.Besteller.DisplayName;
                                    tnIDforDeK = cT.Besteller.TNID;
                                }
                                else
                                {
                                    invoiceReceiverLookUpKey = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                }

                                debitorenDict.TryGetValue(tnIDforDeK, out debiKred);
                                string debiKredKonto = string.Empty;

                                debiKredKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));


                                string debiKredKontoTeilnehmer = string.Empty;
                                // The participant's own debtor account. It goes into konto of
                                // every invoice line and into KontoPerson of its discount lines.
                                debiKredKontoTeilnehmer = getDebitorenKonto(dbLookUp.getTeilnehmerByID(cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID));

                                // The lookup key is reset to the participant's name whoever was
                                // chosen above.
                                invoiceReceiverLookUpKey = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;

                                string debitorenKonto = string.Empty;

                                // No orderer, or an orderer who is the participant, means both
                                // accounts come from the participant. Otherwise debiKredKonto is
                                // the orderer's account and debitorenKonto the participant's. An
                                // orderer with TNID 0 takes the else path and is looked up with ID
                                // 0.
                                if (cT.Besteller == null || cT.Besteller.TNID == cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID)
                                {
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    debiKredKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                    debitorenKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                }
                                else
                                {
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    int BestellerId = cT.Besteller.TNID;
                                    debiKredKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(BestellerId));
                                    debitorenKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                }

                                // The discount total is the sum of the card values stored on the
                                // outer record. For example, cards worth 10 and 5 give 15. Only
                                // the outer record's cards are used, not those of the other group
                                // members.
                                DataTable rabattCardTable = Helpers.getDataTableFromString(cT.RabattkartenSpeicher);
                                List<rabattkartenDataTableMapper> rabattkarten = cT.rabattCardClassFromDataTable;
                                decimal totalRabatt = rabattkarten.Sum(x => x.Value);

                                // One booking line per tax row of the group, each with its own
                                // rate.
                                foreach (DataRow r in dtUST.Rows)
                                {
                                    Buchungsstapel rr = new Buchungsstapel();
                                    string b = r["BruttoBetrag"].ToString().Replace(",", ".");
                                    decimal tbrutto = Convert.ToDecimal(b, System.Globalization.CultureInfo.InvariantCulture);

                                    string u = r["USTBetrag"].ToString().Replace(",", ".");
                                    decimal tust = Convert.ToDecimal(u, System.Globalization.CultureInfo.InvariantCulture);

                                    decimal tprozent = Convert.ToDecimal(r["UST"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                                    // The discount is added back only on the row at the record's
                                    // main tax rate. That line then carries the gross amount
                                    // before the discount, and the discount lines subtract it
                                    // again. For example, 100 gross at the main rate 20 with cards
                                    // worth 15 books 115. If the helper divides by 1 plus
                                    // rate/100, the net is 95.83 and the tax 19.17.
                                    decimal zeilenRabatt = tprozent == cT.UmsatzSteuerHauptbetrag ? totalRabatt : 0;
                                    decimal tNetto = KursOrganizer.classes.BruttoNetto.getCalculatedNettoValue(tbrutto + zeilenRabatt, tprozent, publicProperties.Instance().PropertiesClass);
                                    decimal tSteuer = (tbrutto + zeilenRabatt) - tNetto;

                                    rr.UserKuerzel = currentUserKuerzel;
                                    rr.satzart = 0;
                                    // konto is the participant's account and KontoPerson the
                                    // payer's, which is the orderer's when the orderer differs.
                                    // The discount lines swap the two.
                                    rr.konto = debiKredKontoTeilnehmer;
                                    rr.KontoPerson = debiKredKonto;
                                    rr.gkonto = gKontoFallBack;
                                    rr.buchdatum = cT.dokErstelltAm;
                                    rr.belegdatum = cT.dokErstelltAm;
                                    rr.belegnr = cT.GroupForSummaryInt.ToString();
                                    rr.betrag = tbrutto + zeilenRabatt;
                                    // Tax is written with the opposite sign to the gross amount on
                                    // invoice and credit lines.
                                    rr.steuer = tSteuer * -1;
                                    rr.buchtyp = 1;
                                    rr.buchcode = 1;
                                    // The booking symbol is decided per record by
                                    // detectBuchungsCode and is the same for its discount lines.
                                    rr.buchsymbol = detectBuchungsCode(cT);
                                    rr.prozent = tprozent;
                                    rr.steuercode = 1;
                                    rr.periode = cT.dokErstelltAm.Month;
                                    rr.valutadatum = cT.dokErstelltAm;
                                    rr.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                    // Fixed payment term of 14 days with no cash discount levels.
                                    rr.zziel = 14;
                                    rr.skontopz = 0;
                                    rr.skontotage = 0;
                                    rr.skontopz2 = 0;
                                    rr.skontopz3 = 0;
                                    rr.skontopz4 = 0;
                                    rr.skontotage2 = 0;
                                    rr.skontotage3 = 0;
                                    rr.skontotage4 = 0;
                                    rr.skontofreikz = "0";
                                    rr.gegenbuchkz = "E";
                                    rr.verbuchkz = "A";
                                    rr.menge = menge;
                                    rr.kost = kostenstelleFallback;
                                    // Cost accounting takes the net amount. koperiode is yyyyMM of
                                    // the document date, so month 3 ends in "03".
                                    rr.kobetrag = tNetto;
                                    rr.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                    rr.koextart = "60";
                                    rr.verbuchstatus = 0;
                                    rr.archivnr = 1;
                                    // The document path is computed again for every line, each
                                    // time from the outer record's docID.
                                    string repDokPath = dokumentSaveToPath(cT.docID);
                                    rr.dokument = repDokPath;
                                    rr.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                    rr.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                    // For tariff-only records this is empty, because
                                    // kursCostCentreNumber is set only in the course branch.
                                    rr.KurzformIDNummer = kursCostCentreNumber;
                                    rr.MengeAlternativ = 1m;

                                    buchungsstapel += rr.getDatensatz() + "\r\n";

                                    // Assigns through the BuchungsstapelKurzForm member, reading
                                    // buchungsstapelKurzForm. The discount lines and the credit
                                    // branch append directly to buchungsstapelKurzForm.
                                    BuchungsstapelKurzForm = buchungsstapelKurzForm + rr.getDatensatzKurzForm() + "\r\n";

                                    #region rabattkarten
                                    
                                        // Discount lines follow only the row at the main tax rate.
                                        // If dtUST holds several rows at that rate, each of them
                                        // repeats every discount line.
                                        if (tprozent == cT.UmsatzSteuerHauptbetrag)
                                        foreach (rabattkartenDataTableMapper item in rabattkarten)
                                        {
                                            // Cards are matched to memberships by Description
                                            // equal to the card name, and the first match wins. A
                                            // card with no match gets no line, but its value was
                                            // still added to the invoice line through totalRabatt.
                                            tblMitgliedschaft mitgliedschaftModel = tblMitgliedschaftCollection.Where(cf => cf.Description == item.Rabattkartenname).FirstOrDefault();
                                            if (mitgliedschaftModel != null)
                                            {
                                                Buchungsstapel rcopy = new Buchungsstapel();
                                                // The discount is treated as gross at the main rate.
                                                // For example, 15 at 20 gives a net of 12.50 if the
                                                // helper divides by 1.2, so the tax is 2.50. The
                                                // line books -15 with tax +2.50, the reverse signs
                                                // of the invoice line.
                                                decimal rabattustBetrag = item.Value;
                                                decimal umsatzsteuer = cT.UmsatzSteuerHauptbetrag;

                                                decimal rabattNetto = KursOrganizer.classes.BruttoNetto.getCalculatedNettoValue(rabattustBetrag, umsatzsteuer, publicProperties.Instance().PropertiesClass);
                                                decimal rabattTaxAmount = rabattustBetrag - rabattNetto;

                                                rcopy.UserKuerzel = currentUserKuerzel;
                                                rcopy.satzart = 0;
                                                // Accounts are swapped against the invoice line:
                                                // konto is the payer and KontoPerson the
                                                // participant.
                                                rcopy.konto = debiKredKonto;
                                                rcopy.KontoPerson = debiKredKontoTeilnehmer;
                                                // The revenue contra account comes from the
                                                // membership, not from the course or tariff.
                                                rcopy.gkonto = mitgliedschaftModel.ErloeskontoGrundumsatz;
                                                rcopy.buchdatum = cT.dokErstelltAm;
                                                rcopy.belegdatum = cT.dokErstelltAm;
                                                rcopy.belegnr = cT.GroupForSummaryInt.ToString();
                                                rcopy.betrag = -1 * rabattustBetrag;
                                                rcopy.steuer = rabattTaxAmount;
                                                rcopy.buchtyp = 1;
                                                rcopy.buchcode = 1;
                                                rcopy.buchsymbol = detectBuchungsCode(cT);
                                                rcopy.prozent = cT.UmsatzSteuerHauptbetrag;
                                                rcopy.steuercode = 1;
                                                rcopy.periode = cT.dokErstelltAm.Month;
                                                rcopy.valutadatum = cT.dokErstelltAm;
                                                rcopy.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                                rcopy.zziel = 14;
                                                rcopy.skontopz = 0;
                                                rcopy.skontotage = 0;
                                                rcopy.skontopz2 = 0;
                                                rcopy.skontopz3 = 0;
                                                rcopy.skontopz4 = 0;
                                                rcopy.skontotage2 = 0;
                                                rcopy.skontotage3 = 0;
                                                rcopy.skontotage4 = 0;
                                                rcopy.skontofreikz = "0";
                                                rcopy.gegenbuchkz = "E";
                                                rcopy.verbuchkz = "A";
                                                // A percentage card sets the quantity to the
                                                // percentage as a fraction. Values above 1 are read
                                                // as whole percent, so 25 becomes 0.25, while 0.25
                                                // is kept as is. A RabattInProzent of exactly 1
                                                // stays 1.
                                                if (mitgliedschaftModel.RabattkarteProzent && mitgliedschaftModel.RabattInProzent > 0)
                                                {
                                                    decimal rabattMenge = 0;
                                                    if (mitgliedschaftModel.RabattInProzent > 1)
                                                        rabattMenge = mitgliedschaftModel.RabattInProzent / 100;
                                                    else
                                                        rabattMenge = mitgliedschaftModel.RabattInProzent;

                                                    rcopy.menge = rabattMenge;
                                                    rcopy.MengeAlternativ = rabattMenge;
                                                }
                                                else
                                                {
                                                    rcopy.menge = menge;
                                                    rcopy.MengeAlternativ = 1;
                                                }

                                            // This runs after the percentage step, so a membership
                                            // with general course unit credits has its alternative
                                            // quantity replaced by the tariff's credits even for
                                            // percentage cards.
                                            if (mitgliedschaftModel.useGeneralCourseUnitCredits)
                                            {
                                                rcopy.MengeAlternativ = (decimal)cT.ReferenzTeilnehmerTarif.courseUnitCredits;

                                            }

                                            // The membership's own cost centre wins when set,
                                            // otherwise the course or tariff cost centre is used.
                                            // The cost object always takes the course or tariff
                                            // value.
                                            if (!string.IsNullOrEmpty(mitgliedschaftModel.KostenstelleGrundumsatz))
                                                rcopy.kost = mitgliedschaftModel.KostenstelleGrundumsatz;
                                            else
                                                rcopy.kost = kostenstelleFallback;

                                                rcopy.kotraeger = kostenstelleFallback;
                                                rcopy.kobetrag = rabattNetto;
                                                rcopy.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                                rcopy.koextart = "60";
                                                rcopy.verbuchstatus = 0;
                                                rcopy.archivnr = 1;
                                                string repDokPathRabatt = dokumentSaveToPath(cT.docID);
                                                rcopy.dokument = repDokPathRabatt;
                                                rcopy.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                                rcopy.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                                // The short-form ID is the membership's special
                                                // accounting number rather than the course number.
                                                rcopy.KurzformIDNummer = mitgliedschaftModel.Buchhaltungssondernummer;
                                                
                                                // The full export always gets the discount line. The
                                                // exclusion flag below only drops it from the short
                                                // form, and continue moves on to the next card.
                                                buchungsstapel += rcopy.getDatensatz() + "\r\n";

                                                if (mitgliedschaftModel.ExkludiereVonBuchhaltungsschnittstelle)
                                                    continue;
                                                buchungsstapelKurzForm += rcopy.getDatensatzKurzForm() + "\r\n";
                                            }


                                        }
                                    #endregion
                                }
                            }

                            // Credit branch. It runs for a record with a positive credit group
                            // that the invoice branch did not book, either in this iteration or in
                            // an earlier one.
                            if (!processedCashTerminsDictionary.ContainsKey(cT.AutoIDCashTermin) && cT.GroupForGutschrift > 0)
                            {
                                // The invoice branch may have filled dtUST in this same iteration,
                                // so it is emptied again before the credit rows are collected.
                                dtUST.Rows.Clear();
                                foreach (tblCashTermine c in ListToProcess)
                                {
                                    // Unlike the invoice scan, credit members are taken regardless
                                    // of cancellation or dunning level. Only the group number and
                                    // the not-yet-booked check apply.
                                    if (c.GroupForGutschrift == cT.GroupForGutschrift && !processedCashTerminsDictionary.ContainsKey(c.AutoIDCashTermin))
                                    {
                                        processedCashTerminsDictionary.Add(c.AutoIDCashTermin, c);

                                        DataTable dtUSTCopy = Helpers.getdtUmsatzsteuerFromString(c.UmsatzsteuerDetailBetraege);

                                        foreach (DataRow dr in dtUSTCopy.Rows)
                                        {
                                            dr["NettoBetrag"] = dr["NettoBetrag"].ToString().Replace(",", ".");
                                            decimal nettoBetrag = Convert.ToDecimal(dr["NettoBetrag"].ToString(), System.Globalization.CultureInfo.InvariantCulture);

                                            string ustText = dr["UST"].ToString().Replace(",", ".");
                                            decimal ust = Convert.ToDecimal(ustText, System.Globalization.CultureInfo.InvariantCulture);

                                            dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, nettoBetrag, ust, true, null);
                                        }
                                    }
                                }
                                string repDok = "GU" + cT.GroupForGutschrift.ToString();
                                string claimingText = string.Empty;
                                string invoiceReceiverLookUpKey = string.Empty;

                                tblKursTimelineMainEntry kursTarif = null;
                                string gKontoFallBack = Kontenrahmen.ErloesKonto20;
                                string kostenstelleFallback = "110000";

                                // Same text rules as in the invoice branch. The course case here
                                // takes its cost centre from the course pool entry's
                                // KostenstelleGrundumsatz rather than from the course's
                                // CostCentre, and keeps no course number for the short form.
                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    string preCT = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    preCT += " " + cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.DisplayedKursName;
                                    preCT += " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    preCT = StringAndMiscExtensions.Umlaute(preCT);
                                    preCT = StringAndMiscExtensions.replaceUnSupportedSigns(preCT);
                                    claimingText = preCT;

                                    kostenstelleFallback = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.KursIDReftblKursPool.KostenstelleGrundumsatz.ToString();
                                }
                                else
                                {
                                    string preCT = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    preCT += " " + cT.Besteller?.DisplayNameFullTitelsReverse;
                                    gKontoFallBack = cT.ReferenzTeilnehmerTarif.RefIDToTarif.ErloeskontoGrundumsatz;
                                    kostenstelleFallback = cT.ReferenzTeilnehmerTarif.RefIDToTarif.KostenstelleGrundumsatz;

                                    preCT = StringAndMiscExtensions.Umlaute(preCT);
                                    preCT = StringAndMiscExtensions.replaceUnSupportedSigns(preCT);

                                    if (PropertiesClass.nutzeTarifToKursmapper)
                                    {
                                        try
                                        {
                                            tblTarifeTeilnehmer tarifTeilnehmerId = cT.ReferenzTeilnehmerTarif.VerrechnungsID;
                                            kursTarif = dbLookUp.getTarifByVerrechnungsID(tarifTeilnehmerId).OrderBy(x => x.AutoIDNMTeilnehmerTarife).LastOrDefault().GuidIDFromCourse;
                                        }

                                        catch
                                        {
                                        }
                                    }

                                    string tarifIDString = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    int stringCollect = tarifIDString.Length;
                                    preCT = preCT.Substring(0, Math.Max(0, Math.Min(preCT.Length, 12 - stringCollect)));

                                    claimingText = preCT + tarifIDString;

                                    if (kursTarif != null)
                                        claimingText = claimingText + " KNR: " + kursTarif.Kursnummer;
                                }

                                // ddMM match code of the document date, built as in the invoice
                                // branch.
                                string invoiceMatchCode = string.Empty;

                                if (claimingText == null)
                                    claimingText = string.Empty;

                                invoiceMatchCode = string.Empty;

                                string tagI = cT.dokErstelltAm.Day.ToString();
                                if (tagI.Length == 1)
                                    tagI = "0" + tagI;
                                string monatI = cT.dokErstelltAm.Month.ToString();
                                if (monatI.Length == 1)
                                    monatI = "0" + monatI;
                                invoiceMatchCode = tagI + monatI;

                                tblDebitorenKreditorenManagement debiKred = null;
                                int tnIDforDeK = 0;

                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    invoiceReceiverLookUpKey = cT.Besteller.DisplayName;
                                    tnIDforDeK = cT.Besteller.TNID;
                                }
                                else
                                {
                                    invoiceReceiverLookUpKey = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                }


                                string debiKredKonto = string.Empty;
                                string debiKredKontoTeilnehmer = string.Empty;
                                // Same account rule as for invoices: payer account in
                                // debiKredKonto and participant account in
                                // debiKredKontoTeilnehmer.
                                if (cT.Besteller == null || cT.Besteller.TNID == cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID)
                                {
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;

                                    debiKredKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                    debiKredKontoTeilnehmer = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                }
                                else
                                {
                                    tnIDforDeK = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    int BestellerId = cT.Besteller.TNID;
                                    debiKredKonto = getDebitorenKonto(dbLookUp.getTeilnehmerByID(BestellerId));
                                    debiKredKontoTeilnehmer = getDebitorenKonto(dbLookUp.getTeilnehmerByID(tnIDforDeK));
                                }

                                string dateOflastDayOfCourse = string.Empty;
                                string dateOfProposedEnd = string.Empty;

                                #region finde Enddatum heraus
                                try
                                {
                                    XPQuery<tblKursTimeline> xpQ = new XPQuery<tblKursTimeline>(uow);
                                    IQueryable<tblKursTimeline> kursTermine = xpQ.Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);

                                    if (kursTermine.Count() > 0)
                                    {
                                        DateTime dE = kursTermine.Max(x => x.EndTime);
                                        DateTime tE = dE.AddMonths(1).FirstDateOfTheMonth();
                                        DateTime tE1;
                                        tE1 = tE.AddDays(-1);
                                        string yearold = tE1.Year.ToString().Substring(2, 2);
                                        dateOflastDayOfCourse = tE1.Day.ToString().add0IfNeeded() + tE1.Month.ToString().add0IfNeeded() + yearold;
                                    }
                                    else
                                    {
                                        DateTime dE = cT.ReferenzTeilnehmerTarif.ToDate;
                                        DateTime tE = dE.AddMonths(1).FirstDateOfTheMonth();
                                        DateTime tE1;
                                        tE1 = tE.AddDays(-1);
                                        string yearold = tE1.Year.ToString().Substring(2, 2);
                                        dateOfProposedEnd = tE1.Day.ToString().add0IfNeeded() + tE1.Month.ToString().add0IfNeeded() + yearold;
                                    }
                                }
                                catch
                                {

                                }
                                #endregion
                                // The course-derived end date wins over the tariff end date, as in
                                // the invoice branch.
                                string dateOfEndElement = string.Empty;
                                if (!string.IsNullOrEmpty(dateOflastDayOfCourse))
                                    dateOfEndElement = dateOflastDayOfCourse;
                                else
                                    dateOfEndElement = dateOfProposedEnd;




                                // Discount total from the outer record's cards, added back on the
                                // main-rate row as for invoices.
                                DataTable rabattCardTable = Helpers.getDataTableFromString(cT.RabattkartenSpeicher);
                                List<rabattkartenDataTableMapper> rabattkarten = cT.rabattCardClassFromDataTable;
                                decimal totalRabatt = rabattkarten.Sum(x => x.Value);

                                // Credit lines read only BruttoBetrag and the rate. The tax is
                                // again derived from the gross plus the row's share of the
                                // discount.
                                foreach (DataRow r in dtUST.Rows)
                                {
                                    Buchungsstapel rr = new Buchungsstapel();
                                    string b = r["BruttoBetrag"].ToString().Replace(",", ".");
                                    decimal tbrutto = Convert.ToDecimal(b, System.Globalization.CultureInfo.InvariantCulture);

                                    string u = r["UST"].ToString().Replace(",", ".");
                                    decimal tprozent = Convert.ToDecimal(u, System.Globalization.CultureInfo.InvariantCulture);

                                    decimal zeilenRabatt = tprozent == cT.UmsatzSteuerHauptbetrag ? totalRabatt : 0;
                                    decimal tNetto = KursOrganizer.classes.BruttoNetto.getCalculatedNettoValue(tbrutto + zeilenRabatt, tprozent, publicProperties.Instance().PropertiesClass);
                                    decimal tSteuer = (tbrutto + zeilenRabatt) - tNetto;

                                    // Compared with invoice lines: buchcode is 2, gustokz is 1,
                                    // extart "60" and an empty extid are set, no user abbreviation
                                    // or KontoPerson is written, and menge keeps the
                                    // Buchungsstapel default.
                                    rr.satzart = 0;
                                    rr.konto = debiKredKontoTeilnehmer;
                                    rr.gkonto = gKontoFallBack;
                                    rr.buchdatum = cT.dokErstelltAm;
                                    rr.belegdatum = cT.dokErstelltAm;
                                    rr.belegnr = cT.GroupForGutschrift.ToString();
                                    rr.betrag = tbrutto + zeilenRabatt;
                                    rr.steuer = tSteuer * -1;
                                    rr.buchtyp = 1;
                                    rr.buchcode = 2;
                                    rr.buchsymbol = detectBuchungsCode(cT);
                                    rr.prozent = tprozent;
                                    rr.steuercode = 1;
                                    rr.periode = cT.dokErstelltAm.Month;
                                    rr.valutadatum = cT.dokErstelltAm;
                                    rr.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                    rr.zziel = 14;
                                    rr.skontopz = 0;
                                    rr.skontotage = 0;
                                    rr.skontopz2 = 0;
                                    rr.skontopz3 = 0;
                                    rr.skontopz4 = 0;
                                    rr.skontotage2 = 0;
                                    rr.skontotage3 = 0;
                                    rr.skontotage4 = 0;
                                    rr.skontofreikz = "0";
                                    rr.gegenbuchkz = "E";
                                    rr.verbuchkz = "A";
                                    rr.extart = "60";
                                    rr.extid = "";
                                    rr.kost = kostenstelleFallback;
                                    rr.kobetrag = tNetto;
                                    rr.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                    rr.koextart = "60";
                                    rr.verbuchstatus = 0;
                                    rr.archivnr = 1;
                                    rr.gustokz = 1;
                                    string repDokPath = dokumentSaveToPath(cT.docID);
                                    rr.dokument = repDokPath;
                                    rr.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                    rr.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                    // The short-form ID here is the cost centre, whereas invoice
                                    // lines use the course number.
                                    rr.KurzformIDNummer = kostenstelleFallback;
                                    rr.MengeAlternativ = 1m;

                                    buchungsstapel += rr.getDatensatz() + "\r\n";
                                    buchungsstapelKurzForm += rr.getDatensatzKurzForm() + "\r\n";

                                    #region rabattkarten


                                    // Discount lines of a credit follow the same pattern as for
                                    // invoices, with buchcode 1. They set konto to the payer
                                    // account, set no KontoPerson, user abbreviation or cost
                                    // object, and leave MengeAlternativ at its default when the
                                    // card is not a percentage card.
                                    if (tprozent == cT.UmsatzSteuerHauptbetrag)
                                    foreach (rabattkartenDataTableMapper item in rabattkarten)
                                        {
                                            tblMitgliedschaft mitgliedschaftModel = tblMitgliedschaftCollection.Where(cf => cf.Description == item.Rabattkartenname).FirstOrDefault();
                                            if (mitgliedschaftModel != null)
                                            {
                                                Buchungsstapel rcopy = new Buchungsstapel();
                                                decimal rabattustBetrag = item.Value;
                                                decimal umsatzsteuer = cT.UmsatzSteuerHauptbetrag;

                                                decimal rabattNetto = KursOrganizer.classes.BruttoNetto.getCalculatedNettoValue(rabattustBetrag, umsatzsteuer, publicProperties.Instance().PropertiesClass);
                                                decimal rabattTaxAmount = rabattustBetrag - rabattNetto;

                                                rcopy.satzart = 0;
                                                rcopy.konto = debiKredKonto;
                                                rcopy.gkonto = mitgliedschaftModel.ErloeskontoGrundumsatz;
                                                rcopy.buchdatum = cT.dokErstelltAm;
                                                rcopy.belegdatum = cT.dokErstelltAm;
                                                rcopy.belegnr = cT.GroupForGutschrift.ToString();
                                                rcopy.betrag = rabattustBetrag * -1;
                                                rcopy.steuer = rabattTaxAmount;
                                                rcopy.buchtyp = 1;
                                                rcopy.buchcode = 1;
                                                rcopy.buchsymbol = detectBuchungsCode(cT);
                                                rcopy.prozent = cT.UmsatzSteuerHauptbetrag;
                                                rcopy.steuercode = 1;
                                                rcopy.periode = cT.dokErstelltAm.Month;
                                                rcopy.valutadatum = cT.dokErstelltAm;
                                                rcopy.leistungszeitraum = cT.ReferenzTeilnehmerTarif.FromDate;
                                                rcopy.zziel = 14;
                                                rcopy.skontopz = 0;
                                                rcopy.skontotage = 0;
                                                rcopy.skontopz2 = 0;
                                                rcopy.skontopz3 = 0;
                                                rcopy.skontopz4 = 0;
                                                rcopy.skontotage2 = 0;
                                                rcopy.skontotage3 = 0;
                                                rcopy.skontotage4 = 0;
                                                rcopy.skontofreikz = "0";
                                                rcopy.gegenbuchkz = "E";
                                                rcopy.verbuchkz = "A";

                                                // Percentage handling as for invoices: values above
                                                // 1 are divided by 100, smaller values are used as
                                                // the fraction.
                                                if (mitgliedschaftModel.RabattkarteProzent && mitgliedschaftModel.RabattInProzent > 0)
                                                {
                                                    decimal rabattMenge = 0;
                                                    if (mitgliedschaftModel.RabattInProzent > 1)
                                                        rabattMenge = mitgliedschaftModel.RabattInProzent / 100;
                                                    else
                                                        rabattMenge = mitgliedschaftModel.RabattInProzent;

                                                    rcopy.menge = rabattMenge;
                                                    rcopy.MengeAlternativ = rabattMenge;
                                                }
                                                else
                                                    rcopy.menge = menge;

                                            // The tariff's course unit credits override the
                                            // alternative quantity set just above.
                                            if (mitgliedschaftModel.useGeneralCourseUnitCredits)
                                            {
                                                rcopy.MengeAlternativ = (decimal)cT.ReferenzTeilnehmerTarif.courseUnitCredits;

                                            }

                                            // The membership's cost centre is preferred, otherwise
                                            // the course pool or tariff cost centre is used.
                                            if (!string.IsNullOrEmpty(mitgliedschaftModel.KostenstelleGrundumsatz))
                                                rcopy.kost = mitgliedschaftModel.KostenstelleGrundumsatz;
                                            else
                                                rcopy.kost = kostenstelleFallback;



                                            rcopy.kobetrag = rabattNetto;
                                                rcopy.koperiode = cT.dokErstelltAm.ToString("yyyyMM");
                                                rcopy.koextart = "60";
                                                rcopy.verbuchstatus = 0;
                                                rcopy.archivnr = 1;
                                                string repDokPathRabatt = dokumentSaveToPath(cT.docID);
                                                rcopy.dokument = repDokPathRabatt;
                                                rcopy.NameDesTeilnehmers = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayNameFullTitelsReverse;
                                                rcopy.BMDKennzahl = PropertiesClass.KennzahlBMDFuerKurzFormImport;
                                                rcopy.KurzformIDNummer = mitgliedschaftModel.Buchhaltungssondernummer;
                                                // The full export always gets the line, and excluded
                                                // memberships are left out of the short form only.
                                                buchungsstapel += rcopy.getDatensatz() + "\r\n";

                                                if (mitgliedschaftModel.ExkludiereVonBuchhaltungsschnittstelle)
                                                    continue;
                                                buchungsstapelKurzForm += rcopy.getDatensatzKurzForm() + "\r\n";
                                            }


                                        }



                                    #endregion
                                }
                            }
                        }
                    }
                }
            
            // Removes the final line break. This is safe in length because the headings line and
            // its break are always present.
            buchungsstapel = buchungsstapel.Substring(0, buchungsstapel.Length - 2);

            // Marking runs after the unit of work is closed. All records of this run share one
            // batch number and today's date, and each record is reloaded by ID, updated and saved
            // on its own.
            if (mitEntwertung)
            {
                // The batch number is fetched once through the default session, so every record
                // marked in this call gets the same value.
                int number = Helpers.getBuchhaltungsstapelNummer(XpoDefault.Session);
                // Every record summed into an invoice or credit group is marked, including group
                // members that were not in the organizer-filtered sequence.
                foreach (int i in processedCashTerminsDictionary.Keys)
                {
                    tblCashTermine c = dbLookUp.getCashTerminByID(i.ToString());
                    c.inBuchhaltungUebertragen = true;
                    c.BuchhaltungsstapelNummer = number;
                    c.BuchhaltungsstapelDatum = DateTime.Today;

                    // When replication is on, an update entry keyed by the record's replication
                    // GUID is queued before saving.
                    if (globaleWerte.Instance().nutzeReplikation)
                        streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, c.repGuid);

                    c.Save();
                }

                // Same stamping for cash-desk records, except that the cash-desk transfer flag is
                // set instead of the normal one.
                foreach (int i in processedCashTerminsDictionaryKassa.Keys)
                {
                    tblCashTermine c = dbLookUp.getCashTerminByID(i.ToString());
                    c.inBuchhaltungUebertragenKasse = true;
                    c.BuchhaltungsstapelNummer = number;
                    c.BuchhaltungsstapelDatum = DateTime.Today;

                    if (globaleWerte.Instance().nutzeReplikation)
                        streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, c.repGuid);

                    c.Save();
                }
            }
        }

    }

}

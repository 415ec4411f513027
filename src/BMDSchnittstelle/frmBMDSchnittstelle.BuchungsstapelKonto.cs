/*
 * Builds the BMD booking batch (a header record, column headings and one record per payment) from
 * cash appointment records for one accounting month and keeps it as text in the form field
 * buchungsstapel. The save handlers then write that text to a copy under the program's BMD folder
 * and to a path the user picks. The year combo box refills the month combo box, and the chosen
 * month row of Monate sets the period. createBuchungsstapelKonto also rebuilds debitorenDict,
 * reuses dtUST for each appointment and, when run with marking, flags payments as transferred and
 * commits them. Helpers nearby look up cash, bank and revenue accounts, and one turns a stored
 * generated document into a PDF.
 */
using DevExpress.Xpo;
using DevExpress.XtraEditors;

using K3Daten;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BMDSchnittstelle
{
    public partial class frmBMDSchnittstelle : XtraForm
    {
        /// <summary>
        /// Copies the whole stream from its start into a new file, through one buffer the size of
        /// the stream.
        /// </summary>
        public void SaveStreamToFile(string fileFullPath, Stream stream)
        {
            // An empty stream creates no file at all, so callers can't expect the path to exist
            // afterwards.
            if (stream.Length == 0) return;
            // File.Create overwrites any existing file with the same path.
            using (var fileStream = File.Create(fileFullPath, (int)stream.Length))
            {
                var bytesInStream = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(bytesInStream, 0, bytesInStream.Length);
                fileStream.Write(bytesInStream, 0, bytesInStream.Length);
            }
        }

        /// <summary>
        /// Turns the stored document with central storage id id into a PDF in the documents
        /// exchange folder and returns that PDF's path, or an empty string when no record has that
        /// id.
        /// </summary>
        public string dokumentSaveToPath(int id)
        {
            string export = string.Empty;

            using (var pdfServer = new DevExpress.XtraRichEdit.RichEditDocumentServer())
            using (var wordServer = new DevExpress.XtraRichEdit.RichEditDocumentServer())
            {
                // Queries through the default XPO session, not through a unit of work of the
                // caller.
                var document = new XPQuery<centralGeneratedDocuments>(DevExpress.Xpo.XpoDefault.Session);
                var generatedDocument = document.Where(c => c.centralStorageID == id).FirstOrDefault();
                string documentName = string.Empty;
                if (generatedDocument != null)
                {
                    var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    using (MemoryStream buf = new MemoryStream(generatedDocument.doc))
                    {
                        // The stored bytes are decompressed first and then binary-deserialized
                        // into the MemoryStream that holds the document itself.
                        using (var deserialized = (MemoryStream)bin.Deserialize(new MemoryStream(streamHelper.Decompress(buf))))
                        {
                            string fileName = Path.Combine(Path.Combine(streamHelper.AssemblyDirectory, "documents"), generatedDocument.DocName);
                            // A copy is written under the documents folder beside the assembly and
                            // deleted again once the document server has loaded the stream.
                            streamHelper.ConvertMemoryStreamToFileStream(deserialized, fileName);

                            // Writing the copy can leave the stream at its end, so it is rewound
                            // before LoadDocument reads it as OpenXml.
                            deserialized.Position = 0;

                            documentName = generatedDocument.DocName.Replace(generatedDocument.docExt, "");
                            pdfServer.LoadDocument(deserialized, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                            File.Delete(fileName);
                            // The PDF name is DocName with docExt removed plus ".pdf", so
                            // "Rechnung.docx" with docExt ".docx" becomes "Rechnung.pdf".
                            var pdfOutput = Path.Combine(PropertiesClass.pathToDocumentsExchange, generatedDocument.DocName.Replace(generatedDocument.docExt, "") + ".pdf");

                            MemoryStream ms = new MemoryStream();
                            deserialized.Position = 0;
                            pdfServer.ExportToPdf(ms);
                            ms.Position = 0;
                            SaveStreamToFile(pdfOutput, ms);
                            export = pdfOutput;

                            deserialized.Close();
                            deserialized.Dispose();
                        }
                        buf.Close();
                        buf.Dispose();
                    }
                }
                pdfServer.Dispose();
                wordServer.Dispose();
            }

            return export;
        }

        /// <summary>
        /// Maps a VAT rate string to the revenue account of Kontenrahmen: "0" and "20" have
        /// accounts, and any other text, including "20.00", gives an empty string.
        /// </summary>
        public string lookUpErlöskontoSKR(string ust)
        {
            switch (ust)
            {
                case "0":
                    return Kontenrahmen.ErloesKonto0;

                case "20":
                    return Kontenrahmen.ErloesKonto20;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Picks the booking prefix code by two flags: credit-note group (GroupForGutschrift &gt;
        /// 0) and cancelled (entwertet). The first entry of PraefixeBuchungen with matching
        /// IsGutschrift and IsEntwertet wins, and null is returned when none matches.
        /// </summary>
        public string detectBuchungsCode(tblCashTermine cash)
        {
            string code = string.Empty;
            if (cash.GroupForGutschrift > 0)
            {
                if (cash.entwertet)
                {
                    var praefix = PropertiesClass.PraefixeBuchungen.Where(c => c.IsEntwertet == true && c.IsGutschrift == true).Select(c => c.Code).FirstOrDefault();
                    code = praefix;
                }
                else
                {
                    var praefix = PropertiesClass.PraefixeBuchungen.Where(c => c.IsEntwertet == false && c.IsGutschrift == true).Select(c => c.Code).FirstOrDefault();
                    code = praefix;
                }
            }
            else
            {
                if (cash.entwertet)
                {
                    var praefix = PropertiesClass.PraefixeBuchungen.Where(c => c.IsEntwertet == true && c.IsGutschrift == false).Select(c => c.Code).FirstOrDefault();
                    code = praefix;
                }
                else
                {
                    var praefix = PropertiesClass.PraefixeBuchungen.Where(c => c.IsEntwertet == false && c.IsGutschrift == false).Select(c => c.Code).FirstOrDefault();
                    code = praefix;
                }
            }
            return code;
        }

        /// <summary>
        /// Fills buchungsstapel with the BMD header, the column headings and one record per
        /// qualifying payment in the chosen month. With mitEntwertung true, each booked payment is
        /// also flagged in the database so later runs skip it. With false, nothing is written back.
        /// </summary>
        private void createBuchungsstapelKonto(bool mitEntwertung)
        {
            DateTime dateMinThisYear = new DateTime();
            DateTime dateMaxThisYear = new DateTime();

            string minDateString = string.Empty;
            string maxDateString = string.Empty;

            Header head = new Header();

            // aktuellerMonat uses the row of Monate for today's month (row index is month minus
            // one). Otherwise the month and year come from the two combo boxes.
            if (aktuellerMonat)
            {
                var monat = Monate.Rows[DateTime.Today.Date.Month - 1];

                var jahr = DateTime.Today.Date.Year.ToString();

                // Columns 3 and 4 of a month row hold the first and last day, which get "." plus
                // the year appended and are parsed as dates. Column 0 and column 1 are prefixed
                // with the year for the header's from and to fields.
                d1 = DateTime.Parse(monat[3].ToString() + "." + jahr);
                d2 = DateTime.Parse(monat[4].ToString() + "." + jahr);
                minDateString = monat[3].ToString();
                maxDateString = monat[4].ToString();

                var year = DateTime.Today.Year.ToString();
                var month = DateTime.Today.Month.ToString();
                if (month.Length == 1) month = "0" + month;

                var day = DateTime.Today.Day.ToString();
                if (day.Length == 1) day = "0" + day;

                // Today as yyyyMMdd, with day and month padded to two digits (the 5th gives "05").
                var heute = year + month + day;

                var erstelltUm = DateTime.Today.Date.ToShortDateString();
                // Strips the year and the dots from today's short date, so in a dotted
                // day.month.year culture only the day and month digits remain for the batch name.
                erstelltUm = erstelltUm.Replace(jahr, "").Replace(".", "");

                head.Datum_von = jahr + monat[0].ToString();
                // For the current month the period in the header ends today, not at the month's
                // last day.
                head.Datum_bis = heute;
                head.Bezeichnung = "RE " + erstelltUm + " " + jahr;

                dateMinThisYear = DateTime.Parse(minDateString + "." + Convert.ToInt16(jahr));
                dateMaxThisYear = DateTime.Parse(maxDateString + "." + Convert.ToInt16(jahr));
            }
            else
            {
                // A missing year or month selection stops with a message before anything is built,
                // and buchungsstapel keeps its earlier content.
                if (cboBuchungsJahre.SelectedItem == null || cboBuchungsJahre.SelectedItem.ToString() == string.Empty)
                {
                    MessageBox.Show(TLS_Buchungsjahrauswählen);
                    return;
                }

                if (cboBuchungsMonat.SelectedItem == null || cboBuchungsMonat.SelectedItem.ToString() == string.Empty)
                {
                    MessageBox.Show(TLS_Buchungsmonatauswählen);
                    return;
                }

                // The month is found by comparing column 2 with the combo box text. If several
                // rows match, the last match sets the values.
                foreach (DataRow monat in Monate.Rows)
                {
                    if (monat[2].ToString() == cboBuchungsMonat.SelectedItem.ToString())
                    {
                        d1 = DateTime.Parse(monat[3].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        d2 = DateTime.Parse(monat[4].ToString() + "." + cboBuchungsJahre.SelectedItem.ToString());
                        minDateString = monat[3].ToString();
                        maxDateString = monat[4].ToString();
                        head.Datum_von = cboBuchungsJahre.SelectedItem.ToString() + monat[0].ToString();
                        head.Datum_bis = cboBuchungsJahre.SelectedItem.ToString() + monat[1].ToString();
                        head.Bezeichnung = "RE " + monat[2].ToString() + " " + cboBuchungsJahre.SelectedItem.ToString();
                    }
                }

                dateMinThisYear = DateTime.Parse(minDateString + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()));
                dateMaxThisYear = DateTime.Parse(maxDateString + "." + Convert.ToInt16(cboBuchungsJahre.SelectedItem.ToString()));
            }

            buchungsstapel = string.Empty;

            var year1 = DateTime.Today.Year;
            string month1 = DateTime.Today.Month.ToString();
            if (month1.Length == 1) month1 = "0" + month1;
            var day1 = DateTime.Today.Day.ToString();
            if (day1.Length == 1) day1 = "0" + day1;
            var vCurrentDate = year1 + month1 + day1;
            var vCurrentTime = DateTime.Now.ToShortTimeString();
            vCurrentDate = vCurrentDate.Replace(".", "");
            vCurrentTime = DateTime.Now.ToLongTimeString();
            vCurrentTime = vCurrentTime.Replace(":", "");

            // The creation stamp is today's yyyyMMdd, then the current long time with colons
            // removed, then the fixed suffix "237".
            var erzeugtAm = vCurrentDate + vCurrentTime + "237";

            head.Erzeugt_am = erzeugtAm;
            head.Importiert = string.Empty;
            head.Herkunft = "RE";
            head.Berater = PropertiesClass.BeraterNummer;
            head.Mandant = PropertiesClass.MandantenNummer;

            var geschäftsjahr = PropertiesClass.BeginnDesGeschaeftsjahres.Year.ToString();
            int geschäftsjahrJust = PropertiesClass.BeginnDesGeschaeftsjahres.Year;
            var geschäftsjahrMonat = PropertiesClass.BeginnDesGeschaeftsjahres.Month.ToString();
            var geschäftsjahrTag = PropertiesClass.BeginnDesGeschaeftsjahres.Day.ToString();
            string wjBeginn = string.Empty;
            if (geschäftsjahrMonat.Length == 1) geschäftsjahrMonat = "0" + geschäftsjahrMonat;
            if (geschäftsjahrTag.Length == 1) geschäftsjahrTag = "0" + geschäftsjahrTag;
            // Puts the business year's start day and month (padded to two digits) into the current
            // year so it can be compared with today.
            var dateCheck = geschäftsjahrTag + "." + geschäftsjahrMonat + "." + DateTime.Today.Year.ToString();
            DateTime geschäftsjahrBeginn = DateTime.Parse(dateCheck);
            // With no deviating business year, the year comes from the booking period's start
            // date. Otherwise it is last year when this year's start is today or later, and this
            // year when it is already past. Example: a start of 1 July and a run in March give
            // last year plus "0701".
            if (PropertiesClass.nutzeKeinAbweichendesWirtschaftjahr)
            {
                wjBeginn = (dateMinThisYear.Year.ToString() + geschäftsjahrMonat + geschäftsjahrTag);
            }
            else
            {
                if (geschäftsjahrBeginn >= DateTime.Today)
                {
                    wjBeginn = (DateTime.Today.AddYears(-1).Year.ToString() + geschäftsjahrMonat + geschäftsjahrTag);
                }
                else
                {
                    wjBeginn = (DateTime.Today.Year.ToString() + geschäftsjahrMonat + geschäftsjahrTag);
                }
            }

            head.WJ_Beginn = wjBeginn;
            head.Sachkontenlaenge = PropertiesClass.Sachkontenlaenge.ToString();

            head.WKZ = "EUR";

            // Records are appended to buchungsstapel, each followed by "\r\n", and the header is
            // put in front at the end.
            buchungsstapel = buchungsstapel + Buchungsstapel.getUeberschriften() + "\r\n";
            // debitorenDict is rebuilt on each run and keyed by participant TNID. For duplicate
            // TNIDs the first record read stays.
            debitorenDict.Clear();
            Dictionary<int, tblCashTermine> processedCashTerminsDictionary = new Dictionary<int, tblCashTermine>();
            Dictionary<int, tblCashTermine> processedCashTerminsDictionaryKassa = new Dictionary<int, tblCashTermine>();
            Dictionary<int, System.Data.DataRow> processedKassenBuchRowsDictionary = new Dictionary<int, System.Data.DataRow>();

            using (UnitOfWork uow = globaleWerte.Instance().dbConnect.GetNewUnitOfWork())
            {
                using (var debs = new XPCollection<tblDebitorenKreditorenManagement>(uow))
                {
                    foreach (var deb in debs)
                    {
                        if (!debitorenDict.ContainsKey(deb.RefTotblTeilnehmerDeKr.TNID))
                        {
                            debitorenDict.Add(deb.RefTotblTeilnehmerDeKr.TNID, deb);
                        }
                    }
                }

                using (var cash = new XPCollection<tblCashTermine>(uow))
                {
                    // An appointment qualifies if it was paid within the period or has any partial
                    // payment entries, and it must have Mahnstufe 0. When an organiser is chosen
                    // it must also belong to that organiser. The query runs lazily when it is
                    // enumerated below.
                    if (veranstalter == null) gewaehlteTermine = cash.Where(c => ((c.bezahltAm >= dateMinThisYear & c.bezahltAm <= dateMaxThisYear) || c.getPaymentAmountStatusList(c.paymentAmountStatus).Data.Count > 0) && c.Mahnstufe == 0);
                    else gewaehlteTermine = cash.Where(c => ((c.bezahltAm >= dateMinThisYear & c.bezahltAm <= dateMaxThisYear) || c.getPaymentAmountStatusList(c.paymentAmountStatus).Data.Count > 0) && c.Mahnstufe == 0 && c.VeranstalterAdresse == veranstalter);

                    if (veranstalter != null) gewaehlteTermine = gewaehlteTermine.Where(c1 => c1.VeranstalterAdresseID == veranstalter.TNID);

                    foreach (tblCashTermine cT in gewaehlteTermine)
                    {
                        // dtUST is shared form state and is emptied for each appointment before
                        // VAT rows are added again.
                        dtUST.Rows.Clear();

                        // | binds tighter than &&, so this reads: a document was created and (it
                        // was already transferred to accounting or this is a run without marking).
                        if (cT.dokErstelltAm != DateTime.MinValue && cT.inBuchhaltungUebertragen | !mitEntwertung)
                        {
                            // Skips appointments already transferred to the cash account,
                            // unprocessed ones and credit notes.
                            if (!cT.inBuchhaltungUebertragenKasse && cT.isProcessedCashTermine && !cT.IsGutschrift)
                            {
                                // The receipt number is "BA" followed by the appointment's summary
                                // group number, so all appointments of one group share a receipt
                                // number.
                                var neueBa = "BA" + cT.GroupForSummaryInt.ToString();
                                var buchungstext = string.Empty;
                                var name = string.Empty;
                                internExtern personenArt;

                                if (cT.ReferenzTeilnehmerTarif.GuidIDFromCourse != null)
                                {
                                    var beschreibung = cT.ReferenzTeilnehmerTarif.GuidIDFromCourse.Kursnummer;
                                    beschreibung = beschreibung.Umlaute();
                                    beschreibung = beschreibung.replaceUnSupportedSigns();
                                    buchungstext = beschreibung;
                                }
                                else
                                {
                                    var beschreibung = cT.ReferenzTeilnehmerTarif.RefIDToTarif.Description;
                                    beschreibung = beschreibung.Umlaute();
                                    beschreibung = beschreibung.replaceUnSupportedSigns();
                                    // Without a course the text is the tariff description cut so
                                    // that, with "V" plus the tariff id appended, it is at most 12
                                    // characters. Example: id 345 gives "V345", so 8 description
                                    // characters remain. If the id part is 12 or more characters
                                    // long, only it remains.
                                    var tarifIDString = "V" + cT.ReferenzTeilnehmerTarif.AutoIDNMTeilnehmerTarife.ToString();
                                    int tarifIDLaenge = tarifIDString.Length;
                                    beschreibung = beschreibung.Substring(0, Math.Max(0, Math.Min(beschreibung.Length, 12 - tarifIDLaenge)));
                                    buchungstext = beschreibung + tarifIDString;
                                }

                                var date = string.Empty;
                                if (buchungstext == null)
                                    buchungstext = string.Empty;
                                var bDay = cT.bezahltAm.Day.ToString();
                                if (bDay.Length == 1) bDay = "0" + bDay;
                                var bMonth = cT.bezahltAm.Month.ToString();
                                if (bMonth.Length == 1) bMonth = "0" + bMonth;
                                date = bDay + bMonth;
                                tblDebitorenKreditorenManagement debitorenKonditionen = null;

                                int debit = 0;
                                // The orderer (Besteller) is booked as debtor when set with a
                                // non-zero TNID. Otherwise the participant of the tariff is
                                // booked.
                                if (cT.Besteller != null && cT.Besteller.TNID != 0)
                                {
                                    name = cT.Besteller.DisplayName;
                                    debit = cT.Besteller.TNID;
                                    if (cT.Besteller.internerMitarbeiter)
                                        personenArt = internExtern.intern;
                                    else personenArt = internExtern.extern1;
                                }
                                else
                                {
                                    name = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.DisplayName;
                                    debit = cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.TNID;
                                    if (cT.ReferenzTeilnehmerTarif.RefToTeilnehmer.internerMitarbeiter)
                                        personenArt = internExtern.intern;
                                    else personenArt = internExtern.extern1;
                                }

                                string debitor = string.Empty;
                                debitor = getDebitorenKonto(dbLookUp.getTeilnehmerByID(debit));

                                int mandant = cT.VeranstalterAdresseID;
                                string endInvoiceByCourse = string.Empty;
                                string endInvoiceByTarif = string.Empty;

                                // Works out the last day of the month in which the course's last
                                // session ends, or without sessions the month of the tariff's end
                                // date, as ddMMyy. Example: a last session on the 14th gives the
                                // first of the next month minus one day, the last day of that
                                // month. Any exception leaves both strings empty.
                                try
                                {
                                    var kursTimeline = new XPQuery<tblKursTimeline>(uow);
                                    var kursTermine = kursTimeline.Where(c2 => c2.GuidKursID == cT.ReferenzTeilnehmerTarif.GuidIDFromCourse);
                                    if (kursTermine.Count() > 0)
                                    {
                                        var maxDate = kursTermine.Max(x => x.EndTime);
                                        var newDate = Convert.ToDateTime(maxDate);
                                        newDate = FirstDateOfTheMonth(newDate.AddMonths(1));
                                        DateTime lastDate = newDate.AddDays(-1);
                                        var lastDateStr = lastDate.Year.ToString().Substring(2, 2);
                                        endInvoiceByCourse = add0IfNeeded(lastDate.Day.ToString()) + add0IfNeeded(lastDate.Month.ToString()) + lastDateStr;
                                    }
                                    else
                                    {
                                        var newDate = cT.ReferenzTeilnehmerTarif.ToDate;
                                        newDate = FirstDateOfTheMonth(newDate.AddMonths(1));
                                        DateTime lastDate = newDate.AddDays(-1);
                                        var lastDateStr = lastDate.Year.ToString().Substring(2, 2);
                                        endInvoiceByTarif = add0IfNeeded(lastDate.Day.ToString()) + add0IfNeeded(lastDate.Month.ToString()) + lastDateStr;
                                    }
                                }
                                catch { }

                                string invoiceFin = string.Empty;
                                if (!string.IsNullOrEmpty(endInvoiceByCourse))
                                    invoiceFin = endInvoiceByCourse;
                                else invoiceFin = endInvoiceByTarif;

                                // With partial payment entries, each one is booked on its own.
                                // Otherwise the whole appointment is booked once with its gross
                                // VAT total.
                                var paymentStatus = cT.getPaymentAmountStatusList(cT.paymentAmountStatus);
                                if (paymentStatus.Data.Count > 0)
                                {
                                    foreach (paymentAmountStatus pas in paymentStatus.Data)
                                    {
                                        // Only entries not yet transferred and paid within the
                                        // period are booked, so a payment outside the period waits
                                        // for its own month's run.
                                        if (!pas.isTransferedToAccounting && pas.dateOfPayment >= dateMinThisYear && pas.dateOfPayment <= dateMaxThisYear)
                                        {
                                            // Debit is the debtor account and the contra account
                                            // is the cash account (getBankKonto with an empty
                                            // string). Dates are the payment date and the period
                                            // is its month.
                                            Buchungsstapel buchungsstapel1 = new Buchungsstapel { satzart = 0, konto = debitor, gkonto = getBankKonto(string.Empty), buchdatum = pas.dateOfPayment, belegdatum = pas.dateOfPayment, valutadatum = pas.dateOfPayment, belegnr = neueBa, betrag = pas.amountOfPayment, buchtyp = 1, buchcode = 2, periode = pas.dateOfPayment.Month, text = buchungstext };

                                            buchungsstapel = buchungsstapel + buchungsstapel1.getDatensatz() + "\r\n";

                                            if (mitEntwertung)
                                            {
                                                // The entry is changed inside the list it came from,
                                                // and the whole list is written back to the
                                                // appointment before saving.
                                                // inBuchhaltungUebertragenKasse stays false here, so
                                                // the appointment keeps qualifying for later months'
                                                // partial payments.
                                                pas.isTransferedToAccounting = true;
                                                cT.setPaymentAmountStatusList(paymentStatus);

                                                if (globaleWerte.Instance().nutzeReplikation)
                                                {
                                                    streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, cT.repGuid);
                                                }

                                                cT.Save();
                                                try
                                                {
                                                    // The change is committed on the session that loaded
                                                    // the appointment. A failed commit is ignored and
                                                    // the booking line stays in the batch.
                                                    var uow1 = (UnitOfWork)cT.Session;
                                                    uow1.CommitChanges();
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // VAT details are stored as text. Commas become dots so the
                                    // net and VAT amounts parse with the invariant culture
                                    // ("100,00" gives 100.00). The rebuilt dtUST supplies the
                                    // BruttoBetrag values that are summed for the amount.
                                    foreach (DataRow r in Helpers.getdtUmsatzsteuerFromString(cT.UmsatzsteuerDetailBetraege).Rows)
                                        dtUST = Helpers.addRowdtUmsatzsteuer(dtUST, Convert.ToDecimal(r["NettoBetrag"].ToString().Replace(",", "."), CultureInfo.InvariantCulture), Convert.ToDecimal(r["UST"].ToString().Replace(",", "."), CultureInfo.InvariantCulture), true, null);
                                    Buchungsstapel buchungsstapel1 = new Buchungsstapel { satzart = 0, konto = debitor, gkonto = getBankKonto(string.Empty), buchdatum = cT.bezahltAm, belegdatum = cT.bezahltAm, valutadatum = cT.bezahltAm, belegnr = neueBa, betrag = dtUST.Rows.Cast<DataRow>().Sum(r => (decimal)r["BruttoBetrag"]), buchtyp = 1, buchcode = 2, periode = cT.bezahltAm.Month, text = buchungstext };

                                    buchungsstapel = buchungsstapel + buchungsstapel1.getDatensatz() + "\r\n";

                                    if (mitEntwertung)
                                    {
                                        // Full bookings flag the whole appointment as transferred
                                        // to the cash account, so it fails the check above on
                                        // later runs.
                                        cT.inBuchhaltungUebertragenKasse = true;
                                        if (globaleWerte.Instance().nutzeReplikation)
                                        {
                                            streamHelper.setReplikationsEintraege(replikationsStatus.propClass.tblCashTermine, replikationsStatus.repStatus.Update, cT.repGuid);
                                        }

                                        cT.Save();
                                        try
                                        {
                                            var uow1 = (UnitOfWork)cT.Session;
                                            uow1.CommitChanges();
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The header goes first, and the last "\r\n" is cut off. The headings line always adds
            // one, so the text is at least two characters long.
            buchungsstapel = head.getDatensatz() + "\r\n" + buchungsstapel;
            buchungsstapel = buchungsstapel.Substring(0, buchungsstapel.Length - 2);
        }

        /// <summary>
        /// An empty account gives the cash account. Otherwise the OPOS table maps a bank account
        /// number to its accounting number, and an unknown number falls back to the default bank
        /// account.
        /// </summary>
        private string getBankKonto(string account)
        {
            if (string.IsNullOrEmpty(account))
            {
                return Kontenrahmen.KassenKonto;
            }
            else
            {
                var oposKonto = Kontenrahmen.KontonummernOpos.Where(c1 => c1.KontonummerBank == account).FirstOrDefault();
                if (oposKonto != null)
                    return oposKonto.KontonummerFiBu;
                else
                {
                    return Kontenrahmen.Bankkonto;
                }
            }
        }

        /// <summary>
        /// Course-defined tariffs take the course pool's revenue account. Other tariffs take their
        /// own account. An account only counts when it has more than 3 characters; otherwise the
        /// VAT rate picks a fallback account.
        /// </summary>
        private string getErloesKontoHauptbetrag(tblTarifeTeilnehmer tarif)
        {
            string erloesKonto = string.Empty;
            tblMitgliedschaft tblMitgliedschaft;

            if (tarif.RefIDToTarif.AsDefinedByCourse)
            {
                if (tarif.GuidIDFromCourse != null)
                {
                    tblKursTimelineMainEntry kursTimeline = tarif.GuidIDFromCourse;
                    if (kursTimeline.KursIDReftblKursPool.ErloeskontoGrundumsatz != null && kursTimeline.KursIDReftblKursPool.ErloeskontoGrundumsatz.Length > 3)
                    {
                        erloesKonto = kursTimeline.KursIDReftblKursPool.ErloeskontoGrundumsatz;
                    }
                    else
                    {
                        // For course tariffs the pool's VAT value is first passed through
                        // vatTranslator with the course's organiser address before choosing the
                        // fallback.
                        var ust = (kursTimeline.KursIDReftblKursPool.UmsatzsteuerWert).vatTranslator(kursTimeline.VeranstalterAdresse).ToString();
                        erloesKonto = getFallBackErloesKonto(ust);
                    }
                }
                else
                {
                    // A course-defined tariff without a course falls back to the account for rate
                    // "20".
                    erloesKonto = getFallBackErloesKonto("20");
                }
            }
            else
            {
                if (tarif.RefIDToTarif.ErloeskontoGrundumsatz != null && tarif.RefIDToTarif.ErloeskontoGrundumsatz.Length > 3)
                {
                    erloesKonto = tarif.RefIDToTarif.ErloeskontoGrundumsatz;
                }
                else
                {
                    var ust = (tarif.RefIDToTarif.UmsatzsteuerWert).ToString();
                    erloesKonto = getFallBackErloesKonto(ust);
                }
            }

            return erloesKonto;
        }

        /// <summary>
        /// Unlike lookUpErlöskontoSKR this reads StandardKontorahmen. Rates other than "0" and "20"
        /// give an empty string.
        /// </summary>
        private string getFallBackErloesKonto(string ust)
        {
            string erloeskonto = string.Empty;
            switch (ust)
            {
                case "0":
                    erloeskonto = StandardKontorahmen.ErloesKonto0;
                    break;

                case "20":
                    erloeskonto = StandardKontorahmen.ErloesKonto20;
                    break;
            }
            return erloeskonto;
        }

        public string getFallBackKostenstelle
        {
            get { return _GetFallBackKostenstelle; }
            set { _GetFallBackKostenstelle = value; }
        }

        public string getFallBackBankKonto
        {
            get { return _GetFallBackBankKonto; }
            set { _GetFallBackBankKonto = value; }
        }

        private string getCurVal(decimal Preis)
        {
            // Two decimals in the current culture, so 12.5 gives "12.50" or "12,50" depending on
            // the decimal separator.
            string ret = string.Format("{0:F2}", Preis);
            return ret;
        }

        /// <summary>
        /// Holds the lazy query from createBuchungsstapelKonto. Enumerating it again runs the
        /// filter again.
        /// </summary>
        private System.Collections.Generic.IEnumerable<K3Daten.tblCashTermine> gewaehlteTermine;

        private void btnBuchungsstapelSpeichern_Click(object sender, EventArgs e)
        {

            var erstelltUm = DateTime.Today.ToShortDateString();
            erstelltUm = erstelltUm.Replace(".", "");
            // The name joins year, month name and today's short date without dots, for example
            // "EXTF_Buchungsstapel" + year + month name + day-month-year digits + ".csv".
            var fileName = "EXTF_Buchungsstapel" + cboBuchungsJahre.SelectedItem.ToString() + cboBuchungsMonat.SelectedItem.ToString() + erstelltUm + ".csv";

            var file = System.IO.Path.Combine(streamHelper.AssemblyDirectory, System.IO.Path.Combine("BMD", fileName));
            // The first copy always goes to the BMD folder beside the assembly, in the system
            // default encoding, before the user is asked for a path.
            System.IO.TextWriter stream = new StreamWriter(file, false, System.Text.Encoding.Default);
            stream.WriteLine(buchungsstapel);
            stream.Close();

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "BMD csv (*.csv|*.csv";
            saveFileDialog.FileName = fileName;

            // Cancel is not accepted: the dialog shows again after the message until a file is
            // chosen.
            while (saveFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                MessageBox.Show(TLS_KannFunktionnichtabbrechen);
            }

            System.IO.TextWriter stream1 = new StreamWriter(saveFileDialog.FileName, false, System.Text.Encoding.Default);
            // WriteLine adds a line break after the batch, whose own last break was cut off when
            // it was built.
            stream1.WriteLine(buchungsstapel);
            stream1.Close();
            saveFileDialog.Dispose();
        }

        private void cboBuchungsJahre_SelectedIndexChanged(object sender, EventArgs e)
        {
            // noLoad suppresses the reaction while the combo boxes are being filled.
            if (noLoad) return;

            // A business year starting 1 January, checked through the short date text, loads the
            // metadata by year alone. Otherwise the start date is passed as well.
            if (PropertiesClass.BeginnDesGeschaeftsjahres.ToShortDateString().StartsWith("01.01"))
                getMetaData(cboBuchungsJahre.SelectedItem.ToString());
            else
                getMetaData(cboBuchungsJahre.SelectedItem.ToString(), PropertiesClass.BeginnDesGeschaeftsjahres);
            fillcboMonate(cboBuchungsJahre.SelectedItem.ToString());
        }

        /// <summary>
        /// Lists only months that start on or after the business year start and end before today,
        /// so the running month and later months can't be picked.
        /// </summary>
        private void fillcboMonate(string year)
        {
            this.cboBuchungsMonat.Properties.Items.Clear();
            this.cboBuchungsMonat.ResetText();
            foreach (System.Data.DataRow monat in Monate.Rows)
            {
                // These assignments overwrite the form fields d1 and d2. After the loop they hold
                // the last month row of the given year.
                d1 = DateTime.Parse(monat[3].ToString() + "." + year);
                d2 = DateTime.Parse(monat[4].ToString() + "." + year);
                if (PropertiesClass.BeginnDesGeschaeftsjahres <= d1)
                {
                    if (d2 < DateTime.Today)
                        this.cboBuchungsMonat.Properties.Items.Add(monat[2].ToString());
                }
            }
        }

        private void cboBuchungsMonat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (noLoad) return;

            var date = PropertiesClass.BeginnDesGeschaeftsjahres;
            var dtT = DateTime.Parse("01.01.1753");
            var dtFinal = DateTime.Parse("01.01.1753");
            string year = string.Empty;
            try
            {
                // ToString on a missing selection throws, and that is turned into the
                // choose-a-year message.
                year = cboBuchungsJahre.SelectedItem.ToString();
            }
            catch
            {
                MessageBox.Show(TLS_WählenSieJahraus);
                return;
            }

            int i = 0;
            foreach (DataRow monat in Monate.Rows)
            {
                // Month names are compared ignoring case, and each match reloads the metadata for
                // that year and month.
                if (monat[2].ToString().ToLower() == cboBuchungsMonat.SelectedItem.ToString().ToLower())
                {
                    dtT = DateTime.Parse(monat[3].ToString() + "." + year);
                    dtFinal = DateTime.Parse(monat[4].ToString() + "." + year);
                    getMetaData(year, PropertiesClass.BeginnDesGeschaeftsjahres, cboBuchungsMonat.SelectedItem.ToString());
                }
            }
        }

        private void btnBuchungsstapelProbe_Click(object sender, EventArgs e)
        {
            // Both flags are checked with a non-short-circuit |. Missing BMD settings or a missing
            // chart of accounts only show a message.
            if (!bmdEinstellungenVorhanden | !kontenrahmenVorhanden)
                MessageBox.Show(TLS_ErstGrundlagendatenerstellen);
            else
            {
                // A test run always uses the combo box period and runs without marking, so nothing
                // is flagged in the database.
                aktuellerMonat = false;
                createBuchungsstapel(false);
                btnBuchungsstapelProbeSpeichern_Click(this, EventArgs.Empty);
                MessageBox.Show(TLS_Verarbeitungbeendet);
            }
        }

        private void btnBuchungsstapelProbeSpeichern_Click(object sender, EventArgs e)
        {
            var erstelltUm = DateTime.Today.ToShortDateString();
            erstelltUm = erstelltUm.Replace(".", "");
            // Same as the normal save handler, except that the name ends in "Probe.csv" so test
            // files differ from real batches.
            var fileName = "EXTF_Buchungsstapel" + cboBuchungsJahre.SelectedItem.ToString() + cboBuchungsMonat.SelectedItem.ToString() + erstelltUm + "Probe.csv";

            var file = System.IO.Path.Combine(streamHelper.AssemblyDirectory, System.IO.Path.Combine("BMD", fileName));
            System.IO.TextWriter stream = new StreamWriter(file, false, System.Text.Encoding.Default);
            stream.WriteLine(buchungsstapel);
            stream.Close();

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "BMD csv (*.csv|*.csv";
            saveFileDialog.FileName = fileName;

            while (saveFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                MessageBox.Show(TLS_KannFunktionnichtabbrechen);
            }

            System.IO.TextWriter stream1 = new StreamWriter(saveFileDialog.FileName, false, System.Text.Encoding.Default);
            stream1.WriteLine(buchungsstapel);
            stream1.Close();
            saveFileDialog.Dispose();
        }

        private void btnOpenKontenrahmen_Click(object sender, EventArgs e)
        {
            using (var f = new frmPropertiesKontenrahmen())
            {
                // The chart of accounts form opens for the chosen organiser's name, or with an
                // empty name when no organiser is set.
                if (veranstalter != null) f.loadForm(veranstalter.DisplayName);
                else f.loadForm(string.Empty);

                f.ShowDialog();
                // loadProps runs after the modal dialog closes, so changes made there take effect
                // for the next batch.
                loadProps();
            }
        }
    }
}

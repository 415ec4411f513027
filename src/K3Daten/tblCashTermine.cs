/*
 * Persistent XPO record of a payment date: an invoice or credit note position with its accounting
 * transfer state, organizer, orderer and tariff. Three text properties hold XML, and the helper
 * members turn them into objects and back. rabattCardClassFromDataTable parses the discount card
 * table on every read, and the payment list is read from a passed string and written back into
 * paymentAmountStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Zahlungstermin: eine Rechnungs- oder Gutschriftsposition samt Buchhaltungsstatus
    /// </summary>
    public class tblCashTermine : XPBaseObject
    {
        public tblCashTermine(Session session) : base(session) { }

        /// <summary>
        /// The key is generated by XPO when the record is saved.
        /// </summary>
        [Key(true)]
        public int AutoIDCashTermin { get; set; }
        public DateTime dokErstelltAm { get; set; }
        public DateTime Ausfuehrungstermin { get; set; }
        public DateTime bezahltAm { get; set; }
        public DateTime BuchhaltungsstapelDatum { get; set; }
        public int BuchhaltungsstapelNummer { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }
        /// <summary>
        /// 0 when no organizer is set.
        /// </summary>
        public int VeranstalterAdresseID { get { return VeranstalterAdresse == null ? 0 : VeranstalterAdresse.TNID; } }
        public tblTeilnehmer Besteller { get; set; }
        public tblTarifeTeilnehmer ReferenzTeilnehmerTarif { get; set; }
        public int GroupForSummaryInt { get; set; }
        public int GroupForGutschrift { get; set; }
        /// <summary>
        /// Any positive GroupForGutschrift makes the item a credit note; 0 or less counts as an
        /// invoice.
        /// </summary>
        public bool IsGutschrift { get { return GroupForGutschrift > 0; } }
        public int Mahnstufe { get; set; }
        public int docID { get; set; }
        public bool inBuchhaltungUebertragen { get; set; }
        public bool inBuchhaltungUebertragenKasse { get; set; }
        public bool entwertet { get; set; }
        public bool processedSpecialESR { get; set; }
        public bool isProcessedCashTermine { get; set; }
        public decimal UmsatzSteuerHauptbetrag { get; set; }
        /// <summary>Tabelle (NettoBetrag, UST) je Umsatzsteuersatz, als DataTable-XML</summary>
        public string UmsatzsteuerDetailBetraege { get; set; }
        /// <summary>Tabelle (Rabattkartenname, Value) der eingelösten Rabattkarten, als DataTable-XML</summary>
        public string RabattkartenSpeicher { get; set; }
        /// <summary>Liste der Teilzahlungen, als XML</summary>
        public string paymentAmountStatus { get; set; }
        public Guid repGuid { get; set; }

        public List<rabattkartenDataTableMapper> rabattCardClassFromDataTable
        {
            get
            {
                // An empty store gives an empty list; commas become dots before an invariant
                // parse, so "12,50" and "12.50" both give 12.5.
                return Helpers.getDataTableFromString(RabattkartenSpeicher).Rows.Cast<DataRow>()
                    .Select(r => new rabattkartenDataTableMapper
                    {
                        Rabattkartenname = r["Rabattkartenname"].ToString(),
                        Value = Convert.ToDecimal(r["Value"].ToString().Replace(",", "."), CultureInfo.InvariantCulture)
                    }).ToList();
            }
        }

        public paymentAmountStatusList getPaymentAmountStatusList(string status)
        {
            // Reads the passed text, not the property; null or empty gives a new empty list.
            if (string.IsNullOrEmpty(status)) return new paymentAmountStatusList();
            return (paymentAmountStatusList)new XmlSerializer(typeof(paymentAmountStatusList)).Deserialize(new StringReader(status));
        }

        public void setPaymentAmountStatusList(paymentAmountStatusList liste)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(paymentAmountStatusList)).Serialize(writer, liste);
            // Overwrites the stored XML, which getPaymentAmountStatusList(paymentAmountStatus)
            // reads back.
            paymentAmountStatus = writer.ToString();
        }
    }

    public class rabattkartenDataTableMapper
    {
        public string Rabattkartenname { get; set; }
        public decimal Value { get; set; }
    }

    public class paymentAmountStatus
    {
        public DateTime dateOfPayment { get; set; }
        public decimal amountOfPayment { get; set; }
        public bool isTransferedToAccounting { get; set; }
    }

    public class paymentAmountStatusList
    {
        /// <summary>
        /// Starts with an empty list, so a freshly created list never has null Data.
        /// </summary>
        public List<paymentAmountStatus> Data { get; set; } = new List<paymentAmountStatus>();
    }
}

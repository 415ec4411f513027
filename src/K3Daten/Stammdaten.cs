/*
 * Defines the persistent records the program reads through XPO sessions: people, tariffs and their
 * assignment to participants, course pools, courses and course dates, memberships, debtor numbers,
 * stored documents and a replication journal. Each class takes its Session in the constructor and
 * has one key, either an own [Key(true)] int or Guid property or the Oid inherited from XPObject.
 * Records point to each other through reference properties. Tariffs, course pools and memberships
 * each carry a revenue account and a cost centre, and tariffs and pools also carry a VAT value.
 */
using System;
using System.Linq;
using DevExpress.Xpo;

namespace K3Daten
{
    /// <summary>
    /// Person: Teilnehmer, Besteller oder Veranstalter
    /// </summary>
    public class tblTeilnehmer : XPBaseObject
    {
        /// <summary>
        /// Every persistent class needs this Session constructor, because the store creates objects
        /// through it when it loads the file.
        /// </summary>
        public tblTeilnehmer(Session session) : base(session) { }

        /// <summary>
        /// An int key of 0 is replaced by the next free number when the record is first saved.
        /// </summary>
        [Key(true)]
        public int TNID { get; set; }
        public string Anrede { get; set; }
        public string Titel { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string Strasse { get; set; }
        public string Postleitzahl { get; set; }
        public string Land { get; set; }
        public string EMail { get; set; }
        public string Telefonnummer { get; set; }
        public bool internerMitarbeiter { get; set; }

        /// <summary>
        /// Example: Vorname "Y", Nachname "X" and Titel "Dr." give "Y X" here and "X Y Dr." in the
        /// reverse form.
        /// </summary>
        public string DisplayName { get { return namensteile(Vorname, Nachname); } }
        public string DisplayNameFullTitelsReverse { get { return namensteile(Nachname, Vorname, Titel); } }

        private static string namensteile(params string[] teile)
        {
            // Null or empty parts are dropped, so a missing first name leaves no leading space,
            // and missing all parts gives an empty string; parts made only of spaces are kept.
            return string.Join(" ", teile.Where(t => !string.IsNullOrEmpty(t)));
        }

        public override string ToString()
        {
            // Lists and combo boxes that show the object without a display member show this name.
            return DisplayName;
        }
    }

    public class tblTarife : XPBaseObject
    {
        public tblTarife(Session session) : base(session) { }

        [Key(true)]
        public int TarifID { get; set; }
        public string Description { get; set; }
        public string ErloeskontoGrundumsatz { get; set; }
        public string KostenstelleGrundumsatz { get; set; }
        public bool AsDefinedByCourse { get; set; }
        public int UmsatzsteuerWert { get; set; }
    }

    public class tblTarifeTeilnehmer : XPBaseObject
    {
        public tblTarifeTeilnehmer(Session session) : base(session) { }

        [Key(true)]
        public int AutoIDNMTeilnehmerTarife { get; set; }
        /// <summary>
        /// Points to another record of this same class.
        /// </summary>
        public tblTarifeTeilnehmer VerrechnungsID { get; set; }
        public tblTarife RefIDToTarif { get; set; }
        /// <summary>
        /// The XML file keeps a reference as the referenced record's key, here the course's Guid.
        /// It is turned back into the object only after the whole file has loaded, so the order of
        /// records in the file does not matter.
        /// </summary>
        public tblKursTimelineMainEntry GuidIDFromCourse { get; set; }
        public tblTeilnehmer RefToTeilnehmer { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public decimal courseUnitCredits { get; set; }
    }

    public class tblKursPool : XPBaseObject
    {
        public tblKursPool(Session session) : base(session) { }

        [Key(true)]
        public int KursPoolID { get; set; }
        public string ErloeskontoGrundumsatz { get; set; }
        public string KostenstelleGrundumsatz { get; set; }
        public int UmsatzsteuerWert { get; set; }
    }

    public class tblKursTimelineMainEntry : XPBaseObject
    {
        public tblKursTimelineMainEntry(Session session) : base(session) { }

        /// <summary>
        /// A Guid key that is still empty gets a new Guid when the record is first saved.
        /// </summary>
        [Key(true)]
        public Guid KursGuid { get; set; }
        public string Kursnummer { get; set; }
        public string DisplayedKursName { get; set; }
        public int CostCentre { get; set; }
        public tblKursPool KursIDReftblKursPool { get; set; }
        public tblTeilnehmer VeranstalterAdresse { get; set; }
    }

    /// <summary>
    /// Ein Termin im Ablauf eines Kurses
    /// </summary>
    public class tblKursTimeline : XPObject
    {
        /// <summary>
        /// The key is the Oid inherited from XPObject.
        /// </summary>
        public tblKursTimeline(Session session) : base(session) { }

        public tblKursTimelineMainEntry GuidKursID { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// Mitgliedschaften und Rabattkarten
    /// </summary>
    public class tblMitgliedschaft : XPObject
    {
        public tblMitgliedschaft(Session session) : base(session) { }

        public string Description { get; set; }
        public int tarifDefinition { get; set; }
        public bool RabattkarteGet { get; set; }
        public bool RabattkarteProzent { get; set; }
        public decimal RabattInProzent { get; set; }
        public bool useGeneralCourseUnitCredits { get; set; }
        public bool ExkludiereVonBuchhaltungsschnittstelle { get; set; }
        public string ErloeskontoGrundumsatz { get; set; }
        public string KostenstelleGrundumsatz { get; set; }
        public string Buchhaltungssondernummer { get; set; }
    }

    public class tblDebitorenKreditorenManagement : XPObject
    {
        public tblDebitorenKreditorenManagement(Session session) : base(session) { }

        public tblTeilnehmer RefTotblTeilnehmerDeKr { get; set; }
        public string DebitorenNummer { get; set; }
    }

    /// <summary>
    /// Zentral abgelegte Dokumente (GZip-komprimierter, binär serialisierter MemoryStream)
    /// </summary>
    public class centralGeneratedDocuments : XPBaseObject
    {
        public centralGeneratedDocuments(Session session) : base(session) { }

        [Key(true)]
        public int centralStorageID { get; set; }
        public string DocName { get; set; }
        public string docExt { get; set; }
        /// <summary>
        /// Stored in the XML file as Base64.
        /// </summary>
        public byte[] doc { get; set; }
    }

    /// <summary>
    /// Journal der Änderungen für die Replikation
    /// </summary>
    public class tblReplikation : XPObject
    {
        public tblReplikation(Session session) : base(session) { }

        public string Tabelle { get; set; }
        public string Status { get; set; }
        public Guid RepGuid { get; set; }
        /// <summary>
        /// The file keeps this value only to the second, as yyyy-MM-ddTHH:mm:ss, so fractions of a
        /// second are gone after a reload.
        /// </summary>
        public DateTime Zeitpunkt { get; set; }
    }
}

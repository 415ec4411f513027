/*
 * Holds the settings of the BMD interface as plain properties, each setter storing the value it is
 * given without any check. Only the two list properties do more: they create an empty list the
 * first time they are read. Defaults come from the field initialisers, so a new instance already
 * has a business-year start, an account length of 4 and a fallback debtor account. The class is
 * marked Serializable, has a parameterless constructor, and its Dispose releases nothing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using K3.Abstract;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DevExpress.Xpo;

namespace BMDSchnittstelle
{
    [Serializable]
    public class PropertiesForBMD : IDisposable
    {
        private string _PathToDocumentsExchange;
        private BindingList<BelegAbkuerzungen> _PraefixeBuchungen;
        private bool _NutzeTarifToKursmapper;
        private bool _NutzeKeinAbweichendesWirtschaftjahr;
        private BindingList<anredeCodes> matchcodeAnrede;
        private string _BeraterNummer;
        private string _MandantenNummer;
        /// <summary>
        /// Default business-year start. Day and month are both 01, so a day-first or month-first
        /// reading gives the same date, 1 January 1990.
        /// </summary>
        private DateTime _BeginnDesGeschaeftsjahres = DateTime.Parse("01.01.1990");
        /// <summary>
        /// The default length of 4 is never validated. The setter accepts any int, including zero
        /// or negative values.
        /// </summary>
        private int _Sachkontenlaenge = 4;
        /// <summary>
        /// Enum fields start at their first member, so the date mode defaults to
        /// nutzeDatumDokumentenErstellung.
        /// </summary>
        private rechnungsdatumModus _SchnittstellenDatumsEintrag;
        /// <summary>
        /// This defaults to AbbruchExport, the first member of fehlendeDebitorenNummer.
        /// </summary>
        private fehlendeDebitorenNummer _RegelFuerFehlendeDebitorenNummer;
        /// <summary>
        /// The fallback debtor account is kept as a string, so leading zeros or a non-numeric value
        /// are stored unchanged.
        /// </summary>
        private string _StandardDebitorenKonto = "10000";
        private string kennzahlBMDFuerKurzFormImport;
        private string standardKontoSeminareFuerKurzFormImport;

        public PropertiesForBMD()
        {
        }

        public string pathToDocumentsExchange
        {
            get
            {
                return _PathToDocumentsExchange;
            }
            set
            {
                _PathToDocumentsExchange = value;
            }
        }

        public BindingList<anredeCodes> MatchcodeAnrede
        {
            // The list is created lazily, so readers never get null even after the setter was
            // given null; the next read replaces that null with a new empty list. A list obtained
            // before a later set stays a separate object from the newly set one.
            get 
            {
                if (matchcodeAnrede == null) matchcodeAnrede = new BindingList<anredeCodes>();
                return matchcodeAnrede; 
            }
            set 
            { 
                matchcodeAnrede = value; 
            }
        }

        [Description("Mit dieser Option können Sie die Präfixe Ihrer Rechnungen, Gutschriften und entwerteten Datensätze bestimmen.")]
        public BindingList<BelegAbkuerzungen> PraefixeBuchungen
        {
            get
            {
                // Same lazy pattern as MatchcodeAnrede: a null list is replaced by a new empty
                // BindingList on read.
                if (_PraefixeBuchungen == null) _PraefixeBuchungen = new BindingList<BelegAbkuerzungen>();
                return _PraefixeBuchungen;
            }
            set
            {
                _PraefixeBuchungen = value;
            }
        }

        [Description("Geben Sie das Datum für den Beginn Ihres Geschäftsjahres ein. Dieses Feld muss einmal jährlich aktualisiert werden, um einen ordnungsgemäßen Export zu gewährleisten")]
        public DateTime BeginnDesGeschaeftsjahres
        {
            get
            {
                return _BeginnDesGeschaeftsjahres;
            }
            set
            {
                _BeginnDesGeschaeftsjahres = value;
            }
        }

        [Description("Bitte tragen Sie hier die Beraternummer ein, die Ihnen Datev oder Ihr Berater mitgeteilt hat.")]
        public string BeraterNummer
        {
            get
            {
                return _BeraterNummer;
            }
            set
            {
                _BeraterNummer = value;
            }
        }

        [Description("Bitte tragen Sie hier , die durch Ihren Berater zugewiesene Mandantennummer ein")]
        public string MandantenNummer
        {
            get
            {
                return _MandantenNummer;
            }
            set
            {
                _MandantenNummer = value;
            }
        }

        [Description("Tragen Sie hier ein welche Sachkontenlänge bei Ihnen zum Einsatz kommt")]
        public int Sachkontenlaenge
        {
            get
            {
                return _Sachkontenlaenge;
            }
            set
            {
                _Sachkontenlaenge = value;
            }
        }

        public enum rechnungsdatumModus {  
          nutzeDatumDokumentenErstellung, 
          nutzeDatumAusfuehrungstermin
        }

        [Description("Wenn Sie die Buchhaltung aufgrund der erstellten Dokumente handhaben, dann nutzen Sie das Datum der DokumentenErstellung. Wenn Sie bspw. nur DTA nutzen, dann benötigen Sie das Datum des Ausfuehrungstermins")]
        public rechnungsdatumModus SchnittstellenDatumsEintrag
        {
            get
            {
                return _SchnittstellenDatumsEintrag;
            }
            set
            {
                _SchnittstellenDatumsEintrag = value;
            }
        }


        /// <summary>
        /// Only these two rules exist, and their member order fixes the default of
        /// RegelFuerFehlendeDebitorenNummer.
        /// </summary>
        public enum fehlendeDebitorenNummer { AbbruchExport, StandardNummerVerwenden}
        public fehlendeDebitorenNummer RegelFuerFehlendeDebitorenNummer { get => _RegelFuerFehlendeDebitorenNummer; set => _RegelFuerFehlendeDebitorenNummer = value; }
        public string StandardDebitorenKonto { get => _StandardDebitorenKonto; set => _StandardDebitorenKonto = value; }
        public bool nutzeKeinAbweichendesWirtschaftjahr { get => _NutzeKeinAbweichendesWirtschaftjahr; set => _NutzeKeinAbweichendesWirtschaftjahr = value; }
        public bool nutzeTarifToKursmapper { get => _NutzeTarifToKursmapper; set => _NutzeTarifToKursmapper = value; }
        public string KennzahlBMDFuerKurzFormImport { get => kennzahlBMDFuerKurzFormImport; set => kennzahlBMDFuerKurzFormImport = value; }
        public string StandardKontoSeminareFuerKurzFormImport { get => standardKontoSeminareFuerKurzFormImport; set => standardKontoSeminareFuerKurzFormImport = value; }

        /// <summary>
        /// Nothing to release: every field is a string, value type, enum or list, and none is
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

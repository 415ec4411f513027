/*
 * Holds per-customer accounting settings keyed by CustomerTNID: a debtor account, three revenue
 * account strings named for full, reduced and no VAT, and a cost-centre override flag with its
 * replacement value. Every member is a plain get/set property over a field, with no validation,
 * defaults or links between them, so an account that is never set stays null.
 */
using System;
using K3DBAL;

namespace BMDSchnittstelle
{
    [Serializable]
    public class CustomAccountingMapper : IDisposable
    {
        
        public string CustomerTNID
        {
            get { return _CustomerTNID; }
            set { _CustomerTNID = value; }
        }


        string _ErloesKontoMitUST;
        public string erloesKontoMitUST
        {
            get { return _ErloesKontoMitUST; }
            set { _ErloesKontoMitUST = value; }
        }

        string _DebitorenKonto;
        public string debitorenKonto
        {
            get { return _DebitorenKonto; }
            set { _DebitorenKonto = value; }
        }


        string _ErloesKontoVerminderteUST;
        public string erloesKontoVerminderteUST
        {
            get { return _ErloesKontoVerminderteUST; }
            set { _ErloesKontoVerminderteUST = value; }
        }

        

        string _ErloesKontoOhneUST;
        public string erloesKontoOhneUST
        {
            get { return _ErloesKontoOhneUST; }
            set { _ErloesKontoOhneUST = value; }
        }

        /// <summary>
        /// overWriteKostenstelle starts as false and is stored independently of
        /// specialKostenstelle; nothing here clears or checks one when the other changes.
        /// </summary>
        bool _OverWriteKostenstelle;
        public bool overWriteKostenstelle
        {
            get { return _OverWriteKostenstelle; }
            set { _OverWriteKostenstelle = value; }
        }
        string _SpecialKostenstelle;
        public string specialKostenstelle
        {
            get { return _SpecialKostenstelle; }
            set { _SpecialKostenstelle = value; }
        }
                
        public void Dispose()
        {
            
        }
        /// <summary>
        /// Backing field for CustomerTNID; C# resolves members regardless of declaration order, so
        /// placing it after the property changes nothing.
        /// </summary>
        string _CustomerTNID;
    }
}

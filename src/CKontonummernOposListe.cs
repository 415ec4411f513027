/*
 * Stores a FiBu account number paired with a bank account number as two plain strings, with no
 * logic or checks beyond holding them.
 */
using System;

namespace BMDSchnittstelle
{
    [Serializable]
    public class CKontonummernOposListe : IDisposable
    {
        string _KontonummerFiBu;
        [System.ComponentModel.Description("Hinterlegen Sie hier das FiBu Konto, dass für das hinterlegte Bankkonto zuständig ist")]
        public string KontonummerFiBu
        {
            get { return _KontonummerFiBu; }
            set { _KontonummerFiBu = value; }
        }
        string _KontonummerBank;
        [System.ComponentModel.Description("Hinterlegen Sie hier das Bankkontoo, dass für das hinterlegte FiBu Konto zuständig ist")]
        public string KontonummerBank
        {
            get { return _KontonummerBank; }
            set { _KontonummerBank = value; }
        }
        /// <summary>
        /// Dispose releases nothing, since the object holds only strings, so wrapping an instance
        /// in using has no effect.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}

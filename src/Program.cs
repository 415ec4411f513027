using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using K3Daten;

namespace BMDSchnittstelle
{
    static class Program
    {
        /// <summary>
        /// Startet die BMD Schnittstelle auf dem Datenbestand aus args[0] (sonst K3Daten.xml im Arbeitsordner)
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
            globaleWerte.Instance().dbConnect = new K3DBAL.dbConnection(args.Length > 0 ? args[0] : "K3Daten.xml");
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message);
            Application.Run(new frmBMDSchnittstelle());
        }
    }
}

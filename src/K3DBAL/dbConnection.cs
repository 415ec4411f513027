using DevExpress.Xpo;

namespace K3DBAL
{
    /// <summary>
    /// Verbindung zum Datenbestand (die XML-Datei, die den Datenbankserver vertritt)
    /// </summary>
    public class dbConnection
    {
        private readonly XmlDataStore store;

        public dbConnection(string datei)
        {
            store = new XmlDataStore(datei);
            XpoDefault.Session = new UnitOfWork(store);
        }

        public UnitOfWork GetNewUnitOfWork()
        {
            return new UnitOfWork(store);
        }
    }
}

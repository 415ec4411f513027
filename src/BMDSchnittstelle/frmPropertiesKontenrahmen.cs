/*
 * Shows a settings object in a PropertyGrid and writes it back as XML when the form closes.
 * loadForm builds the path from a kind and a client and loads the object, or a new default object
 * when the file is missing. It then hands both to bearbeiten, which also accepts other settings
 * types. The FormClosed handler saves whatever object and path bearbeiten last set, so bearbeiten
 * must have run before the form closes, and every edit in the grid is saved then.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using K3Daten;

namespace BMDSchnittstelle
{
    /// <summary>
    /// Bearbeitet Einstellungen eines Mandanten und speichert sie beim Schließen als XML in BMD/ neben dem Programm
    /// </summary>
    public class frmPropertiesKontenrahmen : XtraForm
    {
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };
        private object einstellungen;
        private string datei;

        public frmPropertiesKontenrahmen()
        {
            Text = "Einstellungen Kontenrahmen";
            ClientSize = new System.Drawing.Size(520, 460);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(propertyGrid);
            FormClosed += (s, e) => speichereEinstellungen(einstellungen, datei);
        }

        public void loadForm(string mandant)
        {
            string pfad = einstellungsDatei("Kontenrahmen", mandant);
            bearbeiten(ladeEinstellungen<PropertiesKontenrahmen>(pfad), pfad);
        }

        public void bearbeiten(object einstellungen, string datei)
        {
            this.einstellungen = einstellungen;
            this.datei = datei;
            propertyGrid.SelectedObject = einstellungen;
        }

        public static string einstellungsDatei(string art, string mandant)
        {
            // Example: art "Kontenrahmen" and mandant "12" give BMD\Kontenrahmen12.xml below
            // streamHelper.AssemblyDirectory; a null mandant gives Kontenrahmen.xml.
            return Path.Combine(streamHelper.AssemblyDirectory, "BMD", art + mandant + ".xml");
        }

        public static T ladeEinstellungen<T>(string datei) where T : new()
        {
            if (!File.Exists(datei)) return new T();
            using (var stream = File.OpenRead(datei))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// Serializes with the object's runtime type, so the file reads back through
        /// ladeEinstellungen with that same type.
        /// </summary>
        public static void speichereEinstellungen(object einstellungen, string datei)
        {
            // Creates the BMD folder on the first save; File.Create then replaces any existing
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(datei));
            using (var stream = File.Create(datei))
                new XmlSerializer(einstellungen.GetType()).Serialize(stream, einstellungen);
        }
    }
}

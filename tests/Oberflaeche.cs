/*
 * Test harness that starts the interface form against a private database and operates it. The
 * constructor creates a temp folder with an Austausch subfolder, deletes the BMD folder beside the
 * executable and points the global connection at a file in the temp folder. Bedienen runs the
 * steps on a fresh STA thread with de-AT culture. While that thread pumps messages, a 50 ms timer
 * confirms dialogs, records message texts and redirects .csv names into the temp folder. Because
 * the BMD folder, global values and the current directory are shared, parallel test execution is
 * disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BMDSchnittstelle;
using DevExpress.Xpo;
using K3Daten;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BMDSchnittstelle.Tests
{
    /// <summary>
    /// Startet das Fenster wie das Programm auf einem eigenen Datenbestand und bedient es: Klicks, Auswahl,
    /// Meldungen (werden mitgeschrieben und bestätigt) und Speichern-Dialoge (werden mit OK bestätigt).
    /// </summary>
    public class Oberflaeche
    {
        public static readonly string ExeOrdner = streamHelper.AssemblyDirectory;
        /// <summary>
        /// A unique folder per instance keeps exports and the database of different tests apart.
        /// </summary>
        public readonly string Ordner = Path.Combine(Path.GetTempPath(), "bmdtest-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Meldungen = new List<string>();
        /// <summary>
        /// Applied to the SelectedObject of every property-grid dialog before the harness closes
        /// it.
        /// </summary>
        public Action<object> Einstellungen = e => { };
        public frmBMDSchnittstelle Form;

        public Oberflaeche()
        {
            Directory.CreateDirectory(Path.Combine(Ordner, "Austausch"));
            // Ensures every test starts with no saved BMD settings.
            if (Directory.Exists(Path.Combine(ExeOrdner, "BMD"))) Directory.Delete(Path.Combine(ExeOrdner, "BMD"), true);
            globaleWerte.Instance().nutzeReplikation = false;
            // Goes through the global settings object, so it affects every form created afterwards
            // in the process.
            globaleWerte.Instance().dbConnect = new K3DBAL.dbConnection(Path.Combine(Ordner, "K3Daten.xml"));
        }

        /// <summary>
        /// Testdaten saves into this default session, so the form sees the same objects.
        /// </summary>
        public Session Session => XpoDefault.Session;

        /// <summary>Führt die Schritte im Oberflächen-Thread aus, mit gezeigtem Fenster</summary>
        public void Bedienen(Action schritte)
        {
            Exception fehler = null;
            var thread = new Thread(() =>
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
                // Relative paths used by the form now resolve inside the test folder.
                Directory.SetCurrentDirectory(Ordner);
                // A WinForms timer fires on this thread's message loop, so it still ticks while a
                // modal dialog is blocking the steps.
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    timer.Tick += (s, e) => DialogeBestaetigen();
                    timer.Start();
                    try
                    {
                        Form = new frmBMDSchnittstelle();
                        Form.Show();
                        schritte();
                    }
                    catch (Exception ex) { fehler = ex is TargetInvocationException ? ex.InnerException : ex; }
                    finally { Form.Close(); }
                }
            });
            // WinForms forms and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Rethrows on the test thread so xUnit sees the failure, with the original exception
            // kept as the inner one.
            if (fehler != null) throw new Exception(fehler.Message, fehler);
        }

        /// <summary>Bestätigt offene Dialoge; der Klick läuft über die Nachrichtenschleife, damit Folgedialoge wieder hierher kommen</summary>
        private void DialogeBestaetigen()
        {
            var offen = Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToList();
            // Forgetting closed forms keeps the set small and lets a form that is shown again be
            // handled again.
            erledigt.RemoveWhere(f => !offen.Contains(f));
            // HashSet.Add returns false for forms already handled, so a dialog still open on a
            // later tick is processed only once.
            foreach (Form f in offen.Where(erledigt.Add))
            {
                var grid = f.Controls.OfType<PropertyGrid>().FirstOrDefault();
                // Only message-box forms have this private field, so their text is recorded and
                // other dialogs are skipped.
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null) Meldungen.Add((string)text.GetValue(f));
                if (grid != null) Einstellungen(grid.SelectedObject);
                // Relative .csv names in save dialogs are rewritten into the test folder, which is
                // where Datei expects the second copy.
                foreach (ComboBox name in f.Controls.OfType<ComboBox>().Where(c => c.Text.EndsWith(".csv") && !Path.IsPathRooted(c.Text)))
                    name.Text = Path.Combine(Ordner, name.Text);
                // Posting the close or the click defers it until after this tick, so any dialog it
                // opens is again seen by the timer.
                f.BeginInvoke((Action)(() => { if (grid != null) f.Close(); else f.AcceptButton.PerformClick(); }));
            }
        }

        private readonly HashSet<Form> erledigt = new HashSet<Form>();

        /// <summary>
        /// Searches child controls recursively; if no control has that name, indexing the empty
        /// result throws.
        /// </summary>
        public T Steuerelement<T>(string name) where T : Control => (T)Form.Controls.Find(name, true)[0];

        public void Klicken(string button) => Steuerelement<Button>(button).PerformClick();

        /// <summary>Ruft einen Handler auf, dessen Button versteckt oder gesperrt ist</summary>
        public void Handler(string name)
        {
            MethodInfo m = typeof(frmBMDSchnittstelle).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // Handlers with parameters get the form as sender and empty event arguments.
            m.Invoke(Form, m.GetParameters().Length == 0 ? null : new object[] { Form, EventArgs.Empty });
        }

        /// <summary>
        /// The value must equal one of the combo's items, or the selection does not change.
        /// </summary>
        public void Auswaehlen(string combo, object eintrag) => Steuerelement<ComboBox>(combo).SelectedItem = eintrag;

        public void Zeitraum(DateTime monat)
        {
            Auswaehlen("cboBuchungsJahre", monat.Year.ToString());
            // Month names are in Austrian German, where January is "Jänner".
            Auswaehlen("cboBuchungsMonat", monat.ToString("MMMM", new CultureInfo("de-AT")));
        }

        /// <summary>Die Datei, die ein Export in BMD/ neben dem Programm abgelegt hat</summary>
        public string[] Datei(string muster)
        {
            // Single fails unless exactly one file matches the pattern.
            string datei = Directory.GetFiles(Path.Combine(ExeOrdner, "BMD"), muster).Single();
            // The same export must also have been written, with identical content, to the
            // redirected save path in the test folder.
            Assert.Equal(File.ReadAllText(datei), File.ReadAllText(Path.Combine(Ordner, Path.GetFileName(datei))));
            // Empty lines are dropped, so callers' indexes count only non-empty lines.
            return File.ReadAllLines(datei).Where(z => z.Length > 0).ToArray();
        }
    }
}

/*
 * Provides two shared objects, Benutzerrechte with the user settings and publicProperties with the
 * program settings. Each is created on the first Instance() call and returned again on every later
 * call, so a changed setting is seen everywhere. The user abbreviation is read from the
 * operating-system user name on each access.
 */
using System;

namespace K3.classes
{
    public class Benutzerrechte
    {
        private static Benutzerrechte instanz;

        public static Benutzerrechte Instance()
        {
            if (instanz == null) instanz = new Benutzerrechte();
            return instanz;
        }

        public BenutzerEinstellungen UserPropertiesFile { get; } = new BenutzerEinstellungen();
    }

    public class BenutzerEinstellungen
    {
        /// <summary>Kürzel des angemeldeten Benutzers; die Anmeldung liegt außerhalb des Programms, daher der Benutzername des Betriebssystems</summary>
        public string UserKuerzel { get { return Environment.UserName; } }
    }

    public class publicProperties
    {
        private static publicProperties instanz;

        public static publicProperties Instance()
        {
            if (instanz == null) instanz = new publicProperties();
            return instanz;
        }

        public ProgrammEinstellungen PropertiesClass { get; } = new ProgrammEinstellungen();
    }

    public class ProgrammEinstellungen
    {
        /// <summary>
        /// Decimal places for money amounts; BruttoNetto rounds net amounts to this value, which is
        /// 2 unless changed.
        /// </summary>
        public int Nachkommastellen { get; set; } = 2;
    }
}

// Stand-in for DevExpress XPO (DevExpress.Xpo, DevExpress.Data.Filtering); not the vendor's code: only the members
// this program calls. It replaces the program's database server by an in-memory object store backed by one XML file:
// one element per object, named after its class; one attribute per public read/write property of a simple type or of
// a persistent class (written as that object's key); invariant culture. All sessions share the store's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute() { }
        public KeyAttribute(bool autoGenerate) { }
    }

    /// <summary>Die XML-Datei, die den Datenbankserver vertritt.</summary>
    public class XmlDataStore
    {
        private readonly string datei;
        private readonly List<XPBaseObject> objekte = new List<XPBaseObject>();

        public XmlDataStore(string datei)
        {
            this.datei = Path.GetFullPath(datei);
            if (File.Exists(this.datei)) Laden();
        }

        public IEnumerable<T> Objekte<T>() { return objekte.OfType<T>(); }

        internal void Hinzufuegen(XPBaseObject obj)
        {
            if (objekte.Contains(obj)) return;
            PropertyInfo key = Schluessel(obj.GetType());
            if (key.PropertyType == typeof(int) && (int)key.GetValue(obj) == 0)
                key.SetValue(obj, objekte.Where(o => o.GetType() == obj.GetType()).Select(o => (int)key.GetValue(o)).DefaultIfEmpty(0).Max() + 1);
            else if (key.PropertyType == typeof(Guid) && (Guid)key.GetValue(obj) == Guid.Empty)
                key.SetValue(obj, Guid.NewGuid());
            objekte.Add(obj);
        }

        internal static PropertyInfo Schluessel(Type t)
        {
            return t.GetProperties().First(p => p.IsDefined(typeof(KeyAttribute), true));
        }

        private static IEnumerable<PropertyInfo> Felder(Type t)
        {
            return t.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != "Session"
                && (Einfach(p.PropertyType) || typeof(XPBaseObject).IsAssignableFrom(p.PropertyType)));
        }

        private static bool Einfach(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(byte[]);
        }

        private static string Text(object wert)
        {
            if (wert is XPBaseObject) return Text(Schluessel(wert.GetType()).GetValue(wert));
            if (wert is DateTime) return ((DateTime)wert).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (wert is byte[]) return Convert.ToBase64String((byte[])wert);
            return Convert.ToString(wert, CultureInfo.InvariantCulture);
        }

        internal static object Wert(string text, Type t)
        {
            if (t == typeof(string)) return text;
            if (t == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(Guid)) return Guid.Parse(text);
            if (t == typeof(byte[])) return Convert.FromBase64String(text);
            if (t.IsEnum) return Enum.Parse(t, text);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        private void Laden()
        {
            var typen = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => typeof(XPBaseObject).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);
            var session = new UnitOfWork(this);
            var verweise = new List<Action>();
            foreach (XElement e in XDocument.Load(datei).Root.Elements())
            {
                var obj = (XPBaseObject)Activator.CreateInstance(typen[e.Name.LocalName], session);
                foreach (PropertyInfo p in Felder(obj.GetType()))
                {
                    string text = (string)e.Attribute(p.Name);
                    if (text == null) continue;
                    if (Einfach(p.PropertyType)) { p.SetValue(obj, Wert(text, p.PropertyType)); continue; }
                    PropertyInfo pp = p;
                    verweise.Add(() => pp.SetValue(obj, objekte.FirstOrDefault(o => pp.PropertyType.IsInstanceOfType(o) && Text(o) == text)));
                }
                objekte.Add(obj);
            }
            verweise.ForEach(v => v());
        }

        internal void Schreiben()
        {
            var root = new XElement("K3Daten");
            foreach (XPBaseObject obj in objekte)
                root.Add(new XElement(obj.GetType().Name, Felder(obj.GetType())
                    .Select(p => new { p.Name, Wert = p.GetValue(obj) })
                    .Where(a => a.Wert != null).Select(a => new XAttribute(a.Name, Text(a.Wert)))));
            Directory.CreateDirectory(Path.GetDirectoryName(datei));
            new XDocument(root).Save(datei);
        }
    }

    public class Session : IDisposable
    {
        public Session(XmlDataStore store) { Store = store; }

        public XmlDataStore Store { get; private set; }

        public void Dispose() { }
    }

    public class UnitOfWork : Session
    {
        public UnitOfWork(XmlDataStore store) : base(store) { }

        /// <summary>
        /// Rewrites the file from the store, so an object that was never saved is not written; XPO
        /// also commits new objects of the unit of work.
        /// </summary>
        public void CommitChanges() { Store.Schreiben(); }
    }

    public static class XpoDefault
    {
        public static Session Session { get; set; }
    }

    public abstract class XPBaseObject
    {
        protected XPBaseObject(Session session) { Session = session; }

        public Session Session { get; private set; }

        public void Save()
        {
            // Writes the whole file at once, even inside a UnitOfWork, whereas in XPO a unit of
            // work's saves wait for CommitChanges.
            Session.Store.Hinzufuegen(this);
            Session.Store.Schreiben();
        }
    }

    public abstract class XPObject : XPBaseObject
    {
        protected XPObject(Session session) : base(session) { }

        [Key(true)]
        public int Oid { get; set; }
    }

    public class XPCollection<T> : IEnumerable<T>, IDisposable
    {
        private readonly Session session;

        public XPCollection(Session session) { this.session = session; }

        public CriteriaOperator Filter { get; set; }

        public int Count { get { return Enumerable.Count(this); } }

        /// <summary>
        /// Does nothing in this stub; the collection reads the store again on every enumeration.
        /// </summary>
        public void Load() { }

        public IEnumerator<T> GetEnumerator()
        {
            return session.Store.Objekte<T>().Where(o => Filter == null || Filter.Erfuellt(o)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }

    public class XPCollection : Component, ISupportInitialize
    {
        public XPCollection(IContainer container) { container.Add(this); }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class XPQuery<T> : IQueryable<T>
    {
        private readonly IQueryable<T> abfrage;

        /// <summary>
        /// Takes a snapshot of the store at construction, while XPO runs the query when it is
        /// enumerated.
        /// </summary>
        public XPQuery(Session session) { abfrage = session.Store.Objekte<T>().ToList().AsQueryable(); }

        public Type ElementType { get { return abfrage.ElementType; } }

        public Expression Expression { get { return abfrage.Expression; } }

        public IQueryProvider Provider { get { return abfrage.Provider; } }

        public IEnumerator<T> GetEnumerator() { return abfrage.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>Ein Filter der Form "Eigenschaft = Wert", wie ihn das Programm nutzt.</summary>
    public class CriteriaOperator
    {
        private readonly string eigenschaft;
        private readonly string wert;

        private CriteriaOperator(string eigenschaft, string wert)
        {
            this.eigenschaft = eigenschaft;
            this.wert = wert;
        }

        public static CriteriaOperator Parse(string criteria)
        {
            // Only the form Property = 'value' is understood here; XPO's parser accepts its full
            // criteria language.
            string[] teile = criteria.Split('=');
            return new CriteriaOperator(teile[0].Trim(), teile[1].Trim().Trim('\''));
        }

        internal bool Erfuellt(object obj)
        {
            PropertyInfo p = obj.GetType().GetProperty(eigenschaft);
            return Equals(p.GetValue(obj), DevExpress.Xpo.XmlDataStore.Wert(wert, p.PropertyType));
        }
    }
}

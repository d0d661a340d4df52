// Stand-in for SharePoint's object model (Microsoft.SharePoint): only the members that
// this solution calls, plus the few that the tests and the example use to set a site up.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        /// <summary>
        /// Current is settable and per thread here, whereas SharePoint's SPContext.Current has only
        /// a getter and is taken from the current HTTP request.
        /// </summary>
        [ThreadStatic] private static SPContext current;

        /// <summary>The context of the request being served (set by the host).</summary>
        public static SPContext Current
        {
            get { return current; }
            set { current = value; }
        }

        public SPSite Site { get; set; }
        public SPWeb Web { get; set; }

        /// <summary>The fields of the item in context, where a field control finds its field.</summary>
        public SPFieldCollection Fields { get; set; }
    }

    public class SPSite : IDisposable
    {
        private static readonly ConcurrentDictionary<Guid, SPWeb> rootWebs = new ConcurrentDictionary<Guid, SPWeb>();

        /// <summary>Creates a new site with an empty root web.</summary>
        public SPSite()
        {
            ID = Guid.NewGuid();
            RootWeb = rootWebs[ID] = new SPWeb();
        }

        /// <summary>Opens the site with that ID.</summary>
        public SPSite(Guid id)
        {
            ID = id;
            RootWeb = rootWebs[id];
        }

        public Guid ID { get; private set; }
        public SPWeb RootWeb { get; private set; }

        /// <summary>
        /// Dispose does nothing here, whereas SharePoint's SPSite.Dispose frees the site's
        /// unmanaged resources.
        /// </summary>
        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        public Hashtable AllProperties { get; } = new Hashtable();
        public SPListCollection Lists { get; } = new SPListCollection();
        public SPUser CurrentUser { get; set; }

        /// <summary>
        /// Also empty here, whereas SharePoint's SPWeb.Dispose frees its resources.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>The lists of a web by ID; the indexer throws for an ID it doesn't hold.</summary>
    public class SPListCollection : Dictionary<Guid, SPList> { }

    public class SPList
    {
        public List<SPListItem> Items { get; } = new List<SPListItem>();
    }

    public class SPListItem
    {
        private readonly Hashtable values = new Hashtable();

        public object this[string fieldName]
        {
            get { return values[fieldName]; }
            set { values[fieldName] = value; }
        }

        public string Title
        {
            get { return Convert.ToString(this["Title"]); }
        }
    }

    public class SPUser
    {
        public bool IsSiteAdmin { get; set; }
    }

    public sealed class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>Runs the code; this stand-in has no identities to raise.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPFieldCollection : List<SPField> { }

    public class SPField
    {
        public SPField(SPFieldCollection fields, string fieldName)
        {
            InternalName = fieldName;
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            InternalName = displayName;
        }

        public string InternalName { get; private set; }
        public bool Required { get; set; }

        public virtual object GetFieldValue(string value)
        {
            return value;
        }

        public virtual BaseFieldControl FieldRenderingControl
        {
            get { return null; }
        }

        public virtual string GetValidatedString(object value)
        {
            return Convert.ToString(value);
        }
    }

    public class SPFieldMultiColumn : SPField
    {
        public SPFieldMultiColumn(SPFieldCollection fields, string fieldName) : base(fields, fieldName) { }

        public SPFieldMultiColumn(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName) { }
    }

    /// <summary>A value of several columns, stored as ";#first;#second;#".</summary>
    public class SPFieldMultiColumnValue
    {
        private const string SEPARATOR = ";#";
        private readonly List<string> values;

        public SPFieldMultiColumnValue(int fieldCount)
        {
            values = new List<string>(new string[fieldCount]);
        }

        public SPFieldMultiColumnValue(string value)
        {
            values = new List<string>(value.Split(new[] { SEPARATOR }, StringSplitOptions.None));
            values.RemoveAt(values.Count - 1);
            values.RemoveAt(0);
        }

        public string this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public override string ToString()
        {
            return SEPARATOR + string.Join(SEPARATOR, values) + SEPARATOR;
        }
    }

    public class SPFieldValidationException : Exception
    {
        public SPFieldValidationException(string message) : base(message) { }
    }
}

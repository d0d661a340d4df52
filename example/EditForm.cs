// The example's one page: it does SharePoint's part, serving an item edit form with the variation
// label field and the Site Actions menu over the SharePoint stand-in in stubs/.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace VariationLabels.Example
{
    /// <summary>
    /// Serves a one-page item edit form for the variation label field. The static constructor reads
    /// from the deployed XML which field type class and which Site Actions menu control to load,
    /// and a static site built from labels.txt holds the labels list. On each request, OnInit sets
    /// SPContext.Current to that site and to a user chosen by the "user" query value, then places
    /// the field's edit control, the menu and a Save button in an HtmlForm. OnLoad fills the
    /// control from the shared item on the first GET, and Save validates, stores and echoes the
    /// value.
    /// </summary>
    public class EditForm : Page
    {
        /// <summary>
        /// Built once per app domain, before the static constructor body runs, and shared by every
        /// request, so every user sees the same labels list.
        /// </summary>
        private static readonly SPSite site = CreateSite();
        /// <summary>
        /// One item shared by every request and user: what one Save stores is what the next first
        /// GET shows.
        /// </summary>
        private static readonly SPListItem item = new SPListItem();
        private static readonly Type fieldTypeClass;
        private static readonly Type menuClass;

        private SPField field;
        private BaseFieldControl fieldControl;
        private readonly Label result = new Label();

        /// <summary>The classes that fldtypes_VariationLabels.xml and Elements.xml name, read once.</summary>
        static EditForm()
        {
            XElement fieldType = Deployed("XML/fldtypes_VariationLabels.xml", "FieldType");
            // The element's text must be an assembly-qualified type name. Single throws unless
            // exactly one child has that Name, and GetType with true throws if the type can't be
            // loaded, so a bad deployment fails on first use of the page.
            fieldTypeClass = Type.GetType(fieldType.Elements().Single(f => (string)f.Attribute("Name") == "FieldTypeClass").Value, true);
            XElement action = Deployed("FEATURES/AlteRenSiteActionsMenu/Elements.xml", "{http://schemas.microsoft.com/sharepoint/}CustomAction");
            menuClass = Type.GetType(action.Attribute("ControlClass").Value + ", " + action.Attribute("ControlAssembly").Value, true);
        }

        /// <summary>A root web whose "_VarLabelsListId" names a list of the labels in labels.txt ("id text").</summary>
        private static SPSite CreateSite()
        {
            SPSite site = new SPSite();
            SPList list = new SPList();
            foreach (string line in File.ReadAllLines(Path.Combine(HttpRuntime.AppDomainAppPath, "labels.txt")))
            {
                // Splits at the first space only, so "fr-FR French" gives id fr-FR and text
                // French, and the text may itself hold spaces. A line without a space gives one
                // element, and label[1] throws.
                string[] label = line.Split(new[] { ' ' }, 2);
                list.Items.Add(new SPListItem { ["Title"] = label[0], ["Flag Control Display Name"] = label[1] });
            }
            Guid listId = Guid.NewGuid();
            site.RootWeb.Lists.Add(listId, list);
            // The edit control finds the labels list through this root-web property, stored as the
            // GUID's string.
            site.RootWeb.AllProperties["_VarLabelsListId"] = listId.ToString();
            return site;
        }

        /// <summary>The sign-in stand-in: "?user=admin" signs in a site administrator, any other request an ordinary user.</summary>
        private static SPUser SignIn(string user)
        {
            return new SPUser { IsSiteAdmin = user == "admin" };
        }

        private static XElement Deployed(string file, XName element)
        {
            // Takes the first matching element anywhere in the file; First throws if there is
            // none.
            return XDocument.Load(Path.Combine(SPUtility.GetGenericSetupPath("TEMPLATE"), file)).Descendants(element).First();
        }

        protected override void OnInit(EventArgs e)
        {
            SPFieldCollection fields = new SPFieldCollection();
            // Created through its (fields, type name, display name) constructor; the item's value
            // is keyed by the resulting InternalName.
            field = (SPField)Activator.CreateInstance(fieldTypeClass, fields, "VariationLabels", "VariationLabel");
            field.Required = true; // as the list's field schema says: Required="TRUE"
            fields.Add(field);
            // Must be set before FieldRenderingControl is read, because a field control finds its
            // field, site and user through SPContext.Current.
            SPContext.Current = new SPContext
            {
                Site = site,
                Web = new SPWeb { CurrentUser = SignIn(Request.QueryString["user"]) },
                Fields = fields
            };

            fieldControl = field.FieldRenderingControl;
            fieldControl.ControlMode = SPControlMode.Edit;
            Button save = new Button { Text = "Save" };
            save.Click += Save;

            HtmlForm form = new HtmlForm();
            // The Save button's postback needs the controls inside a server-side HtmlForm. The
            // menu is added first, so it renders above the heading.
            form.Controls.Add((Control)Activator.CreateInstance(menuClass));
            form.Controls.Add(new LiteralControl("<h1>Edit item</h1><p>Variation label</p>"));
            form.Controls.Add(fieldControl);
            form.Controls.Add(save);
            form.Controls.Add(new LiteralControl("<p>"));
            form.Controls.Add(result);
            form.Controls.Add(new LiteralControl("</p>"));
            Controls.Add(new LiteralControl("<html><body>"));
            Controls.Add(form);
            Controls.Add(new LiteralControl("</body></html>"));
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only the first GET loads the stored value (null before any Save). On a postback, the
            // control keeps what the user posted, and Save reads that.
            if (!IsPostBack)
            {
                fieldControl.Value = item[field.InternalName];
                fieldControl.Focus();
            }
            base.OnLoad(e);
        }

        private void Save(object sender, EventArgs e)
        {
            try
            {
                // Because Required is true, an empty choice or a value with no variation throws
                // SPFieldValidationException here. That keeps an empty string, which GetFieldValue
                // turns into null, from reaching the cast below.
                item[field.InternalName] = field.GetValidatedString(fieldControl.Value);
                string stored = (string)item[field.InternalName];
                // Parses the stored string back into columns: ";#fr-FR;#French;#" gives value[0]
                // fr-FR and value[1] French.
                SPFieldMultiColumnValue value = (SPFieldMultiColumnValue)field.GetFieldValue(stored);
                // Encoded because the text comes from labels.txt or from what the user typed.
                result.Text = HttpUtility.HtmlEncode(string.Format("Stored: {0} (id: {1}, text: {2})", stored, value[0], value[1]));
            }
            catch (SPFieldValidationException error)
            {
                result.Text = HttpUtility.HtmlEncode(error.Message);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using AlteRen.CustomFields;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Xunit;

public class VariationLabelsTests
{
    /// <summary>
    /// The stored form is ";#id;#text;#", with the id read as column 0 and the text as column 1.
    /// </summary>
    private const string STORED = ";#fr-FR;#French;#";

    [Fact]
    public void FieldTypeReadsAndWritesTheStoredValue()
    {
        var field = new VariationLabelsFieldType(new SPFieldCollection(), "VariationLabels", "Variation Label") { Required = true };

        var value = (SPFieldMultiColumnValue)field.GetFieldValue(STORED);

        Assert.Equal("fr-FR", value[0]);
        Assert.Equal("French", value[1]);
        Assert.Equal(STORED, field.GetValidatedString(value));
        // An empty stored string reads as no value at all.
        Assert.Null(field.GetFieldValue(""));
    }

    [Fact]
    public void GetValidatedStringRejectsWhatTheFieldCannotStore()
    {
        var field = new VariationLabelsFieldType(new SPFieldCollection(), "VariationLabels", "Variation Label");
        // Parses to two empty columns: a value with no variation chosen.
        object noVariation = field.GetFieldValue(";#;#;#");

        // While not required, null stores as an empty string. A raw string instead of a
        // multi-column value throws ArgumentException.
        Assert.Equal("", field.GetValidatedString(null));
        Assert.Throws<ArgumentException>(() => field.GetValidatedString(STORED));
        field.Required = true;
        // Once required, null and an empty variation fail with different messages.
        Assert.Equal("Invalid value for required field.",
            Assert.Throws<SPFieldValidationException>(() => field.GetValidatedString(null)).Message);
        Assert.Equal("A variation is required.",
            Assert.Throws<SPFieldValidationException>(() => field.GetValidatedString(noVariation)).Message);
    }

    [Fact]
    public void EditControlOffersTheLabelsAndReturnsTheOneChosenOrTyped()
    {
        BaseFieldControl control = EditControl(SiteWithLabels());
        var labels = (DropDownList)control.FindControl("drpVariationLabels");
        var id = (TextBox)control.FindControl("txtVariationId");
        var text = (TextBox)control.FindControl("txtVariationLabel");

        // A blank placeholder comes first, then one item per list item in list order, with Title
        // as the value and Flag Control Display Name as the text.
        Assert.Equal(new[] { "", "fr-FR", "de-DE" }, labels.Items.Cast<ListItem>().Select(item => item.Value));
        Assert.Equal(new[] { "", "French", "German" }, labels.Items.Cast<ListItem>().Select(item => item.Text));

        // Setting Value selects the matching item and fills both text boxes.
        control.Value = ";#de-DE;#German;#";
        Assert.Equal("German", labels.SelectedItem.Text);
        Assert.Equal("de-DE", id.Text);
        Assert.Equal("German", text.Text);

        // A selected label wins over the text boxes, which still hold de-DE and German. Only the
        // blank choice at index 0 makes the control read the typed id and text.
        labels.SelectedIndex = 1;
        Assert.Equal(STORED, control.Value.ToString());
        labels.SelectedIndex = 0;
        id.Text = "it-IT";
        text.Text = "Italian";
        Assert.Equal(";#it-IT;#Italian;#", control.Value.ToString());
    }

    [Fact]
    public void EditControlReportsAMissingLabelsList()
    {
        SPSite site = SiteWithLabels();

        // Reading Value reports each way the list can't be found: a missing property, then an id
        // naming no list.
        site.RootWeb.AllProperties.Remove("_VarLabelsListId");
        Assert.Equal("Cannot retrieve the list id",
            Assert.Throws<NullReferenceException>(() => EditControl(site).Value).Message);

        site.RootWeb.AllProperties["_VarLabelsListId"] = Guid.NewGuid().ToString();
        Assert.Equal("The variation labels list doesn't exist",
            Assert.Throws<NullReferenceException>(() => EditControl(site).Value).Message);
    }

    [Fact]
    public void SiteActionsMenuShowsAboutAlteRenToSiteAdministratorsOnly()
    {
        string html = RenderMenu(new SPUser { IsSiteAdmin = true });

        Assert.Contains(">About AlteRen<", html);
        Assert.Contains("<a href=\"http://projects.example/\">", html);
        Assert.Contains("<a href=\"http://blog.example/\">", html);
        Assert.Contains("<a href=\"http://feeds.example/sharepoint\">", html);
        Assert.DoesNotContain("AlteRen", RenderMenu(new SPUser()));
        Assert.DoesNotContain("AlteRen", RenderMenu(null));
    }

    /// <summary>
    /// The same shape as the site that the example builds from labels.txt.
    /// </summary>
    private static SPSite SiteWithLabels()
    {
        var site = new SPSite();
        var list = new SPList();
        list.Items.Add(new SPListItem { ["Title"] = "fr-FR", ["Flag Control Display Name"] = "French" });
        list.Items.Add(new SPListItem { ["Title"] = "de-DE", ["Flag Control Display Name"] = "German" });
        Guid listId = Guid.NewGuid();
        site.RootWeb.Lists.Add(listId, list);
        site.RootWeb.AllProperties["_VarLabelsListId"] = listId.ToString();
        return site;
    }

    /// <summary>The field created from the class that fldtypes_VariationLabels.xml names, and its edit control on a form.</summary>
    private static BaseFieldControl EditControl(SPSite site)
    {
        // Found as a Field element with Name="FieldTypeClass" anywhere in the file; Single throws
        // unless there is exactly one.
        XElement fieldTypeClass = Deployed("XML", "fldtypes_VariationLabels.xml").Descendants("Field")
            .Single(element => (string)element.Attribute("Name") == "FieldTypeClass");
        var fields = new SPFieldCollection();
        var field = (SPField)Activator.CreateInstance(Type.GetType(fieldTypeClass.Value, true), fields, "VariationLabels", "VariationLabel");
        fields.Add(field);
        // Set before FieldRenderingControl is read, so the control finds this field and this
        // site's labels list.
        SPContext.Current = new SPContext { Site = site, Web = site.RootWeb, Fields = fields };

        BaseFieldControl control = field.FieldRenderingControl;
        control.ControlMode = SPControlMode.Edit;
        var form = new HtmlForm();
        // The control sits in an HtmlForm on a Page, as it does on the example's page.
        new Page().Controls.Add(form);
        form.Controls.Add(control);
        return control;
    }

    /// <summary>A page served with the control that Elements.xml names, for that user.</summary>
    private static string RenderMenu(SPUser user)
    {
        // Elements.xml must hold exactly one element under its root, or Single throws.
        XElement action = Deployed("FEATURES", "AlteRenSiteActionsMenu", "Elements.xml").Root.Elements().Single();
        // Only the web's CurrentUser is set. A null user is passed through, to check that the menu
        // copes with no signed-in user.
        SPContext.Current = new SPContext { Web = new SPWeb { CurrentUser = user } };
        var page = new Page();
        page.Controls.Add((Control)Activator.CreateInstance(
            Type.GetType(action.Attribute("ControlClass").Value + ", " + action.Attribute("ControlAssembly").Value, true)));
        var html = new StringWriter();
        // ProcessRequest runs the whole page lifecycle and writes the rendered HTML into the
        // StringWriter.
        page.ProcessRequest(new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(html)));
        return html.ToString();
    }

    private static XDocument Deployed(params string[] path)
    {
        // Joins the given segments under the deployed TEMPLATE folder.
        return XDocument.Load(Path.Combine(SPUtility.GetGenericSetupPath("TEMPLATE"), Path.Combine(path)));
    }
}

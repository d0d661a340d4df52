// Stand-in for SharePoint's web controls (Microsoft.SharePoint.WebControls): only the members
// that this solution calls.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode
    {
        Invalid,
        Display,
        Edit,
        New
    }

    public abstract class BaseFieldControl : WebControl, INamingContainer
    {
        public string FieldName { get; set; }
        public SPControlMode ControlMode { get; set; }
        public virtual object Value { get; set; }

        /// <summary>The field named FieldName in the current context.</summary>
        public SPField Field
        {
            get { return SPContext.Current.Fields.Find(field => field.InternalName == FieldName); }
        }

        protected virtual string DefaultTemplateName
        {
            get { return null; }
        }

        protected Control TemplateContainer { get; private set; }

        /// <summary>
        /// Puts the controls of the RenderingTemplate named DefaultTemplateName, found in the deployed
        /// CONTROLTEMPLATES, into TemplateContainer: a plain reader of its asp: controls, with their IDs
        /// and list items.
        /// </summary>
        protected override void CreateChildControls()
        {
            // SharePoint instantiates the RenderingTemplate from the compiled .ascx with all its
            // markup. This stub instead strips <% %> blocks, scans every .ascx in the folder, and
            // creates only the asp: controls, flattened into TemplateContainer, with just their ID
            // and list items.
            TemplateContainer = new Control();
            Controls.Add(TemplateContainer);
            XNamespace asp = "asp";
            string folder = Path.Combine(SPUtility.GetGenericSetupPath("TEMPLATE"), "CONTROLTEMPLATES");
            foreach (string file in Directory.GetFiles(folder, "*.ascx"))
            {
                string markup = Regex.Replace(File.ReadAllText(file), "<%.*?%>", "", RegexOptions.Singleline);
                XElement root = XElement.Parse("<root xmlns:asp='asp' xmlns:SharePoint='SharePoint'>" + markup + "</root>");
                foreach (XElement template in root.Descendants("{SharePoint}RenderingTemplate")
                    .Where(template => (string)template.Attribute("ID") == DefaultTemplateName))
                {
                    foreach (XElement element in template.Descendants()
                        .Where(element => element.Name.Namespace == asp && element.Name.LocalName != "ListItem"))
                    {
                        Type type = typeof(WebControl).Assembly.GetType("System.Web.UI.WebControls." + element.Name.LocalName, true);
                        Control control = (Control)Activator.CreateInstance(type);
                        control.ID = (string)element.Attribute("ID");
                        ListControl list = control as ListControl;
                        if (list != null)
                        {
                            foreach (XElement item in element.Elements(asp + "ListItem"))
                            {
                                list.Items.Add(new ListItem((string)item.Attribute("Text"), (string)item.Attribute("Value")));
                            }
                        }
                        TemplateContainer.Controls.Add(control);
                    }
                }
            }
        }
    }

    /// <summary>A menu item: a link to ClientOnClickNavigateUrl with its image and text.</summary>
    public class MenuItemTemplate : Control
    {
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string ClientOnClickNavigateUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // SharePoint's MenuItemTemplate renders an entry of its client-side menu; this stub
            // writes a plain link instead.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, ClientOnClickNavigateUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            RenderImageAndText(writer);
            writer.RenderEndTag();
        }

        protected void RenderImageAndText(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ImageUrl);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            writer.WriteEncodedText(Text);
        }
    }

    /// <summary>A submenu: its image and text, then its items.</summary>
    public class SubMenuTemplate : MenuItemTemplate
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderImageAndText(writer);
            RenderChildren(writer);
            writer.RenderEndTag();
        }
    }
}

/*
 * Edits a variation label field in SharePoint forms through a drop-down of labels and two text
 * boxes for an ID and its label text. CreateChildControls finds the three controls in the
 * rendering template. On the first request only, it fills the drop-down from a list whose ID is
 * kept in the root web's property bag. Value reads the drop-down, or else the text boxes, and
 * writes stored values back into all three. Both Value accessors call EnsureChildControls first.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace Telrorio.CustomFields
{
    internal class VariationLabelsFieldControl : BaseFieldControl
    {
        #region Constants
            /// <summary>
            /// Name of the rendering template, which must contain controls with the three IDs
            /// looked up in CreateChildControls.
            /// </summary>
            private const string RENDERING_TEMPLATE = "VariationLabelsFieldControl";
        #endregion

        #region BaseFieldControl Protected Declarations
            protected DropDownList drpVariationLabels;
            protected TextBox txtVariationId;
            protected TextBox txtVariationLabel;

            protected override string DefaultTemplateName
            {
                get { return RENDERING_TEMPLATE; }
            }
        #endregion

        #region BaseFieldControl Members
            protected override void CreateChildControls () 
            {
                // In Display or Invalid mode, or without a field, the three control fields stay
                // null, which is why Focus checks the drop-down before using it.
                if (Field == null || ControlMode == SPControlMode.Display || ControlMode == SPControlMode.Invalid) return;

                base.CreateChildControls();

                drpVariationLabels = TemplateContainer.FindControl("drpVariationLabels") as DropDownList;
                if (drpVariationLabels == null)
                    throw new ArgumentException("Dropdown list not found. Please check if your control template is valid.");

                txtVariationId = TemplateContainer.FindControl("txtVariationId") as TextBox;
                if (txtVariationId == null)
                    throw new ArgumentException("VariationId textbox not found. Please check if your control template is valid.");

                txtVariationLabel = TemplateContainer.FindControl("txtVariationLabel") as TextBox;
                if (txtVariationLabel == null)
                    throw new ArgumentException("VariationLabel textbox not found. Please check if your control template is valid.");

                // On postbacks nothing is added, so the options must come back through view state.
                if (!Page.IsPostBack)
                {
                    using (SPSite site = new SPSite(
                            SPContext.Current.Site.ID))
                    {
                        using (SPWeb web = site.RootWeb)
                        {
                            //Get listId
                            string _listId = Convert.ToString(web.AllProperties["_VarLabelsListId"]);
                            // The root web property must hold the list's GUID as text; if it is
                            // missing or empty, the control throws.
                            if (string.IsNullOrEmpty(_listId)) throw new NullReferenceException("Cannot retrieve the list id");

                            //Get list
                            SPList variationLabelsList = null;
                            // A malformed GUID throws a FormatException; any failure here is
                            // swallowed and leaves the list null for the check below.
                            try
                            {
                                variationLabelsList = web.Lists[new Guid(_listId)];
                            }
                            catch { }
                            if(variationLabelsList == null)
                                throw new NullReferenceException("The variation labels list doesn't exist");

                            //Bind values
                            foreach (SPListItem item in variationLabelsList.Items)
                            {
                                // Option text is the 'Flag Control Display Name' column and option
                                // value is the item's Title; the getter reads them back as
                                // VariationValue and VariationId.
                                drpVariationLabels.Items.Add(new ListItem(
                                    Convert.ToString(item["Flag Control Display Name"]), item.Title));
                            }
                
                        }
                    }
                }
            }

            public override void Focus()
            {
                EnsureChildControls();
                if (drpVariationLabels != null)
                    drpVariationLabels.Focus();
                else
                    base.Focus();
            }

            public override object Value
            {
                get
                {
                    EnsureChildControls();

                    var variationLabel =
                        new VariationLabelsFieldValue();

                    // Index 0 counts as no choice. For example, SelectedIndex 2 with value 'fr'
                    // and text 'French' yields VariationId 'fr' and VariationValue 'French';
                    // otherwise the text boxes are tried.
                    if (drpVariationLabels != null && drpVariationLabels.SelectedIndex > 0)
                    {
                          variationLabel.VariationId = drpVariationLabels.SelectedItem.Value;
                          variationLabel.VariationValue = drpVariationLabels.SelectedItem.Text;
                    }
                    else
                    {
                            // Both boxes must be non-empty, or both parts of the returned value
                            // are left unset.
                            if (txtVariationId.Text.Length > 0 && txtVariationLabel.Text.Length > 0)
                            {
                                variationLabel.VariationId = txtVariationId.Text;
                                variationLabel.VariationValue = txtVariationLabel.Text;
                            }
                    }

                    return variationLabel;
                }
                set
                {
                    EnsureChildControls();
                    if (!string.IsNullOrEmpty(Convert.ToString(value)))
                    {
                        // The SPFieldMultiColumnValue string constructor splits the stored text
                        // into its two parts.
                        var variationLabel = new VariationLabelsFieldValue(value.ToString());
                    
                        if (!string.IsNullOrEmpty(variationLabel.VariationId))
                        {
                             txtVariationId.Text = variationLabel.VariationId;
                             txtVariationLabel.Text = variationLabel.VariationValue;
                             
                             // If no option matches the ID, only the text boxes hold the value,
                             // and the getter uses them while the first option stays selected.
                             ListItem selectedLabel = drpVariationLabels.Items.FindByValue(variationLabel.VariationId);
                             if (selectedLabel != null)
                                 selectedLabel.Selected = true;
                        }
                    }
                }
            }
        #endregion
   
    }

}

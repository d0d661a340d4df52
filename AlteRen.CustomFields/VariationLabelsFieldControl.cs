/*
 * Edit and new-form control for a SharePoint field that holds a two-part variation value: an
 * identifier and a label. On the first request it fills a drop-down from a list whose ID sits in
 * the root web's property bag, and it reads that list with elevated privileges. The Value setter
 * spreads a stored value over the drop-down and two text boxes. The getter rebuilds the value,
 * preferring the drop-down.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace AlteRen.CustomFields
{
	internal class VariationLabelsFieldControl : BaseFieldControl
	{
		#region Private members
		private const string RENDERING_TEMPLATE = "VariationLabelsFieldControl";

		/// <summary>
		/// CreateChildControls looks each of these up by ID in the rendering template and throws if
		/// one is missing, so the template must declare all three.
		/// </summary>
		protected DropDownList drpVariationLabels;
		protected TextBox txtVariationId;
		protected TextBox txtVariationLabel;
		#endregion

		/// <summary>
        /// Gets the name of the rendering template that is used by the ASP.Net control.
        /// </summary>
        protected override string DefaultTemplateName
        {
            get { return RENDERING_TEMPLATE; }
        }

        /// <summary>
        /// Performs the server-side processing that is necessary to create and configure child controls in the current templated control.
        /// </summary>
        protected override void CreateChildControls()
        {
            // In display or invalid mode the template's inputs are never looked up, so the fields
            // above stay null.
            if (this.Field == null 
                || this.ControlMode == SPControlMode.Display 
                || this.ControlMode == SPControlMode.Invalid)
            {
                return;
            }
            base.CreateChildControls();
			drpVariationLabels = this.TemplateContainer.FindControl("drpVariationLabels") as DropDownList;
			if (drpVariationLabels == null)
			{
				throw new ArgumentException("Dropdown list not found. Please check if your control template is valid.");
			}

			txtVariationId = this.TemplateContainer.FindControl("txtVariationId") as TextBox;
			if (txtVariationId == null)
			{
				throw new ArgumentException("VariationId textbox not found. Please check if your control template is valid.");
			}

			txtVariationLabel = this.TemplateContainer.FindControl("txtVariationLabel") as TextBox;
			if (txtVariationLabel == null)
			{
				throw new ArgumentException("VariationLabel textbox not found. Please check if your control template is valid.");
			}
			// The drop-down is filled only on the first request, and postbacks rely on view state
			// to keep its items.
			if(!Page.IsPostBack)
			{
				// run the code in elevated privileges to ensure the list retrieved are always present
				SPSecurity.RunWithElevatedPrivileges(delegate()
				{
					// A new SPSite is opened from the current site's ID so that it runs under the
					// elevated identity; objects taken from SPContext keep the current user's
					// rights.
					using(SPSite site = new SPSite(SPContext.Current.Site.ID))
					{
						using(SPWeb rootWeb = site.RootWeb)
						{
							// The property bag keeps the list's GUID as a string, and a missing or
							// empty entry stops the control with an exception.
							string listId = Convert.ToString(rootWeb.AllProperties["_VarLabelsListId"]);
							if (string.IsNullOrEmpty(listId))
							{
								throw new NullReferenceException("Cannot retrieve the list id");
							}
							SPList varLabelsList = null;
							// try to get the variation labels list
							try
							{
								varLabelsList = rootWeb.Lists[new Guid(listId)];
							}catch{}
							// if variation labels doesn't exist
							if(varLabelsList == null)
							{
								throw new NullReferenceException("The variation labels list doesn't exist");
							}

							foreach (SPListItem item in varLabelsList.Items)
							{
								// Each option shows the item's display-name column and carries the
								// item Title as its value, which later becomes VariationId.
								drpVariationLabels.Items.Add(
									new ListItem(Convert.ToString(item["Flag Control Display Name"]), item.Title));
							}
						}
					}
				});

			}
        }

		public override void Focus()
		{
			this.EnsureChildControls();
			if (drpVariationLabels != null)
			{
				drpVariationLabels.Focus();
			}
			else
			{
				base.Focus();
			}
		}

        /// <summary>
        /// Gets or sets the value of the control, which in this case is an instance of the VariationLabelsFieldValue class.
        /// </summary>
        public override object Value
        {
            get
            {
                this.EnsureChildControls();
				
				VariationLabelsFieldValue fieldValue = new VariationLabelsFieldValue();
				
                // Index 0 counts as no choice, so the text boxes are tried next, but only when
                // both are non-empty; otherwise both columns stay empty.
                if (drpVariationLabels != null && drpVariationLabels.SelectedIndex > 0)
                {
					fieldValue.VariationId = drpVariationLabels.SelectedItem.Value;
					fieldValue.VariationValue = drpVariationLabels.SelectedItem.Text;
                }
				else if(txtVariationId.Text.Length > 0 && txtVariationLabel.Text.Length > 0)
				{
					fieldValue.VariationId = txtVariationId.Text;
					fieldValue.VariationValue = txtVariationLabel.Text;
				}
				return fieldValue;
            }
            set
            {
                this.EnsureChildControls();
                if (!string.IsNullOrEmpty(Convert.ToString(value)))
                {
                    // For example, the stored string ";#en;#English;#" parses to VariationId "en"
                    // and VariationValue "English".
                    VariationLabelsFieldValue fieldValue = new VariationLabelsFieldValue(value.ToString());

                    if (!string.IsNullOrEmpty(fieldValue.VariationId))
					{
						txtVariationId.Text = fieldValue.VariationId;
						txtVariationLabel.Text = fieldValue.VariationValue;
						// The matching option is selected only when the ID is still among the list
						// items, but the text boxes keep the value either way.
						ListItem selectedItem = drpVariationLabels.Items.FindByValue(fieldValue.VariationId);
						if (selectedItem != null)
						{
							selectedItem.Selected = true;
						}
                    }
                }
            }
        }
	}
}

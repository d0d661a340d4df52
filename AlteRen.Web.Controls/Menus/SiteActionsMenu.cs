/*
 * Adds a submenu of three links to a SharePoint page, but only when the current user is a site
 * collection administrator. All child controls are created in CreateChildControls. For anyone
 * else, including anonymous visitors who have no current user, the control gets no children. Each
 * link opens its address in the browser when clicked.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace AlteRen.Web.Controls.Menus
{
    public class SiteActionsMenu : WebControl
    {
        protected override void CreateChildControls()
        {
            // CurrentUser is null for anonymous requests, so it is checked before IsSiteAdmin is
            // read.
            if (SPContext.Current.Web.CurrentUser != null && SPContext.Current.Web.CurrentUser.IsSiteAdmin)
            {
                // Each item's ID extends this submenu's ID with its own suffix, and the icons are
                // loaded from the layouts images folder, so those files must be deployed there.
                SubMenuTemplate pMenu = new SubMenuTemplate()
                     {
                         ID = "PersonalActionsMenu.AlteRenMenu",
                         Text = "About AlteRen",
                         ImageUrl = "/_layouts/images/lg_ICHLP.gif"
                     };
                // ClientOnClickNavigateUrl sends the browser straight to the address on click,
                // with no postback to this control.
                pMenu.Controls.Add(new MenuItemTemplate()
                                        {
                                            ID =
                                                "PersonalActionsMenu.AlteRenMenu.CodePlex",
                                            Text =
                                                "AlteRen - CodePlex Projetcs",
                                            ImageUrl =
                                                "/_layouts/images/SPGAELcodeplex.jpg",
                                            ClientOnClickNavigateUrl =
                                                "http://projects.example/",
                                        });
                pMenu.Controls.Add(new MenuItemTemplate()
                                        {
                                            ID =
                                                "PersonalActionsMenu.AlteRenMenu.MyBlog",
                                            Text =
                                                "AlteRen - Blog",
                                            ImageUrl =
                                                "/_layouts/images/AlteRenLive.gif",
                                            ClientOnClickNavigateUrl =
                                                "http://blog.example/",
                                        });
                pMenu.Controls.Add(new MenuItemTemplate()
                                        {
                                            ID =
                                                "PersonalActionsMenu.AlteRenMenu.Rss",
                                            Text =
                                                "AlteRen - My RSS Feed",
                                            ImageUrl =
                                                "/_layouts/images/SPGaelrss.png",
                                            ClientOnClickNavigateUrl =
                                                "http://feeds.example/sharepoint",
                                        });
                // The submenu is attached only after all three items have been added to it, and it
                // is the single child of this control.
                this.Controls.Add(pMenu);
            }
        }
    }
}

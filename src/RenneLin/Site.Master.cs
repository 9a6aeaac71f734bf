/*
 * Master page that, on first load, highlights the navigation link of the current page by adding an
 * active CSS class to it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenneLin
{
    public partial class Site : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Any exception is swallowed, so the page still renders, just without a highlight.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    ActivateCurrentMenue();
                }
            }
            catch (Exception)
            {
            }
        }

        private void ActivateCurrentMenue()
        {
            // For example /About.aspx becomes about, and an extensionless /Contact becomes
            // contact.
            string path = System.IO.Path.GetFileName(Request.Path).ToLower().Replace(".aspx", "");
            // Pages with no case here, including those of MenuBusiness and MenuRD, get no
            // highlight.
            switch (path)
            {
                case "index":
                    // Appends with a leading space so existing classes stay separate.
                    MenuHome.Attributes["class"] += " active";
                    break;
                case "about":
                    MenuAbout.Attributes["class"] += " active";
                    break;
                case "services":
                    MenuServices.Attributes["class"] += " active";
                    break;
                case "products":
                    MenuProducts.Attributes["class"] += " active";
                    break;

                case "gallery":
                    MenuGallery.Attributes["class"] += " active";
                    break;

                case "contact":
                    MenuContact.Attributes["class"] += " active";
                    break;
            }
        }

    }
}

namespace RenneLin
{
    public partial class Site
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Head;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuHome;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuAbout;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuServices;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuBusiness;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuProducts;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuRD;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuGallery;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor MenuContact;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Body;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Footer;
    }
}

namespace RenneLin.User
{
    public partial class KycDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl KYCStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl KYCRemarks;
        protected global::System.Web.UI.WebControls.Label uxAadharLabel;
        protected global::System.Web.UI.WebControls.Label uxPanLabel;
        protected global::System.Web.UI.WebControls.Label uxBanklabel;
        protected global::System.Web.UI.WebControls.TextBox uxAadharNumber;
        protected global::System.Web.UI.WebControls.TextBox uxPANCardNo;
        protected global::System.Web.UI.WebControls.TextBox uxNomineeName;
        protected global::System.Web.UI.WebControls.DropDownList uxNomineeRelation;
        protected global::System.Web.UI.WebControls.TextBox uxBankName;
        protected global::System.Web.UI.WebControls.TextBox uxIFSCCode;
        protected global::System.Web.UI.WebControls.TextBox uxAccountNumber;
        protected global::System.Web.UI.WebControls.TextBox uxBankHolderName;
        protected global::System.Web.UI.WebControls.TextBox uxAddress;
        protected global::System.Web.UI.WebControls.Image ImgAadhaarFrontSide;
        protected global::System.Web.UI.WebControls.Label StatusAadhaarFrontSide;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSelectAadharFront;
        protected global::System.Web.UI.WebControls.Image ImgAadhaarBackSide;
        protected global::System.Web.UI.WebControls.Label StatusAadhaarBackSide;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSelectAadharBack;
        protected global::System.Web.UI.WebControls.Image ImgPanFrontSide;
        protected global::System.Web.UI.WebControls.Label StatusPanFrontSide;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSelectPanFront;
        protected global::System.Web.UI.WebControls.Image ImgPanBackSide;
        protected global::System.Web.UI.WebControls.Label StatusPanBackSide;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSelectPanBack;
        protected global::System.Web.UI.WebControls.Image ImgPassbook;
        protected global::System.Web.UI.WebControls.Label StatusPassbook;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSelectPassbook;
        protected global::System.Web.UI.WebControls.HiddenField SelectedAadharFront;
        protected global::System.Web.UI.WebControls.HiddenField SelectedPassbook;
        protected global::System.Web.UI.WebControls.HiddenField SelecedPanBack;
        protected global::System.Web.UI.WebControls.HiddenField SelectedPanFront;
        protected global::System.Web.UI.WebControls.HiddenField SelectedAadharBack;
        protected global::System.Web.UI.WebControls.Button uxSave;
        protected global::System.Web.UI.WebControls.FileUpload Document;
    }
}

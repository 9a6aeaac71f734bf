namespace RenneLin.User
{
    public partial class Dashboard
    {
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox FromDate;
        protected global::System.Web.UI.WebControls.Label Label22;
        protected global::System.Web.UI.WebControls.TextBox ToDate;
        protected global::System.Web.UI.WebControls.Label uxtodayearning;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TodaysEarningLbl;
        protected global::System.Web.UI.WebControls.Label uxlast7day;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LastSevenDaysEarningLbl;
        protected global::System.Web.UI.WebControls.Label uxlast30day;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LastThirtyDaysEarningLbl;
        protected global::System.Web.UI.WebControls.Label uxAllTimeAmt;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TotalEarningLbl;
        protected global::System.Web.UI.WebControls.Label uxawardsrewardsAmt;
        protected global::System.Web.UI.WebControls.Label uxRoyaltyTxt;
        protected global::System.Web.UI.WebControls.Label uxTotalWithdrawal;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TotalWithDrawalLbl;
        protected global::System.Web.UI.WebControls.Label uxAvailableBalance;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AvailableBalanceLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TotalUserView;
        protected global::System.Web.UI.WebControls.Label uxTotalUser;
        protected global::System.Web.UI.WebControls.MultiView OtherDtls;
        protected global::System.Web.UI.WebControls.View ForUser;
        protected global::System.Web.UI.WebControls.Repeater Courses;
        protected global::System.Web.UI.WebControls.View ForAdmin;
        protected global::System.Web.UI.WebControls.PlaceHolder CoursePurchaseCounter;
    }
}

namespace RenneLin.User
{
    public partial class Income
    {
        protected global::System.Web.UI.WebControls.Label uxTotalEarnings;
        protected global::System.Web.UI.WebControls.Label uxAvailableBalance;
        protected global::System.Web.UI.WebControls.Label uxThisMonth;
        protected global::System.Web.UI.WebControls.Label uxTotalWithdrawn;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxIncomeTab;
        protected global::System.Web.UI.WebControls.Repeater rptIncomeList;
        protected global::System.Web.UI.WebControls.Label uxIncomeLabel;
        protected global::System.Web.UI.WebControls.Label uxLevelAmt;
        protected global::System.Web.UI.WebControls.Label uxLeveldate;
        protected global::System.Web.UI.WebControls.Label uxRoyaltyTxt;
        protected global::System.Web.UI.WebControls.Label uxRoyaltydate;
        protected global::System.Web.UI.WebControls.Label uxCarAmtTxt;
        protected global::System.Web.UI.WebControls.Label uxCardate;
        protected global::System.Web.UI.WebControls.Label uxHouseAmt;
        protected global::System.Web.UI.WebControls.Label uxHousedate;
        protected global::System.Web.UI.WebControls.Label uxTravelAmt;
        protected global::System.Web.UI.WebControls.Label uxTraveldate;
        protected global::System.Web.UI.WebControls.Label uxawardsrewardsAmt;
        protected global::System.Web.UI.WebControls.Label uxawardsrewardsdate;
        protected global::System.Web.UI.WebControls.Label uxLvlAchivement;
        protected global::System.Web.UI.WebControls.Label uxLvlAchivementdate;
        protected global::System.Web.UI.WebControls.Label uxFranchieseproductAmt;
        protected global::System.Web.UI.WebControls.Label uxFranchieseproductdate;
    }
}

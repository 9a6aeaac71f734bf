using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class Income : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                DetailsLoad();
                RecentTransactions();
                WithdrawalHistory();
                BindIncomeList();
            }
        }

        private void RecentTransactions()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess value = new DataAccess();
                DataSet value2 = value.ExecuteSP("pr_GetIncomeDetails", dictParam);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        private void WithdrawalHistory()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess value = new DataAccess();
                DataSet value2 = value.ExecuteSP("pr_GetIncomeDetails", dictParam);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        private void BindIncomeList()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId },
                    { "@p_mode", 1 }
                };

                DataAccess value = new DataAccess();
                DataSet value2 = value.ExecuteSP("pr_GetIncomeDetails", dictParam);

                uxLevelAmt.Text = value2.Tables[1].Rows[0]["LEVEL"].ToString();
                uxLeveldate.Text = value2.Tables[1].Rows[0]["LEVELDATE"].ToString();

                uxRoyaltyTxt.Text = value2.Tables[1].Rows[0]["ROYALTY"].ToString();
                uxRoyaltydate.Text = value2.Tables[1].Rows[0]["ROYALTYLastDATE"].ToString();

                uxCarAmtTxt.Text = value2.Tables[1].Rows[0]["CARFUND"].ToString();
                uxCardate.Text = value2.Tables[1].Rows[0]["CARLASTDATE"].ToString();

                uxHouseAmt.Text = value2.Tables[1].Rows[0]["HOUSEFUND"].ToString();
                uxHousedate.Text = value2.Tables[1].Rows[0]["HOUSELASTDATE"].ToString();

                uxTravelAmt.Text = value2.Tables[1].Rows[0]["TRAVELFUND"].ToString();
                uxTraveldate.Text = value2.Tables[1].Rows[0]["TRAVELLASTDATE"].ToString();

                uxawardsrewardsAmt.Text = value2.Tables[1].Rows[0]["AWARDREWARD"].ToString();
                uxawardsrewardsdate.Text = value2.Tables[1].Rows[0]["AWARDREWARDLASTDATE"].ToString();

                uxLvlAchivement.Text = value2.Tables[1].Rows[0]["LEVELACHIEVMENTFUND"].ToString();
                uxLvlAchivementdate.Text = value2.Tables[1].Rows[0]["LEVELACHIEVMENTFUNDDATE"].ToString();

                uxFranchieseproductAmt.Text = value2.Tables[1].Rows[0]["FRANCHASEE&PRODUCT"].ToString();
                uxFranchieseproductdate.Text = value2.Tables[1].Rows[0]["FRANCHASEE&PRODUCTDATE"].ToString();

                if (value2.Tables.Count > 0 && value2.Tables[0].Rows.Count > 0)
                {
                    rptIncomeList.DataSource = value2;
                    rptIncomeList.DataBind();
                }
                else
                {
                    uxIncomeTab.Visible = false;
                    uxIncomeLabel.Visible = true;
                    uxIncomeLabel.Attributes["style"] = "color: red; font-weight: bold;";
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }



        private void DetailsLoad()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess value = new DataAccess();
                DataSet details = value.ExecuteSP("pr_GetIncomeDetails", dictParam);
                if (details.Tables.Count > 0 && details.Tables[0].Rows.Count > 0)
                {
                    uxTotalEarnings.Text = Convert.ToDecimal(details.Tables[0].Rows[0]["TotalEarnings"]).ToString("0.00");
                    uxAvailableBalance.Text = Convert.ToDecimal(details.Tables[0].Rows[0]["AvailableBalance"]).ToString("0.00");
                    uxThisMonth.Text = Convert.ToDecimal(details.Tables[0].Rows[0]["ThisMonthEarning"]).ToString("0.00");
                    uxTotalWithdrawn.Text = Convert.ToDecimal(details.Tables[0].Rows[0]["TotalWithdrawal"]).ToString("0.00");
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }

}

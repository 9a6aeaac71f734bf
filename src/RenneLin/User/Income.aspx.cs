/*
 * Fills the signed-in member's income page from the stored procedure pr_GetIncomeDetails, on the
 * first request only. DetailsLoad calls it without a mode and shows four summary amounts from the
 * first table. BindIncomeList calls it with mode 1, writes amounts and dates for each category
 * from the second table's first row, and binds the income list or shows a message when the list is
 * empty. Each method catches its own exceptions and shows them through Alert with single quotes
 * escaped, so one failing call does not stop the others.
 */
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

        /// <summary>
        /// Runs the procedure for the signed-in account with no mode; any failure becomes a browser
        /// alert.
        /// </summary>
        private void RecentTransactions()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess dataAccess = new DataAccess();
                dataAccess.ExecuteSP("pr_GetIncomeDetails", dictParam);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Makes the same call, with the same parameters, as RecentTransactions.
        /// </summary>
        private void WithdrawalHistory()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess dataAccess = new DataAccess();
                dataAccess.ExecuteSP("pr_GetIncomeDetails", dictParam);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Mode 1 is expected to return the income list in the first table and one row of category
        /// totals and last dates in the second.
        /// </summary>
        private void BindIncomeList()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId },
                    { "@p_mode", 1 }
                };

                DataAccess dataAccess = new DataAccess();
                DataSet ds = dataAccess.ExecuteSP("pr_GetIncomeDetails", dictParam);

                // If the second table is missing or empty, this indexing throws and the catch
                // shows the message, so neither the repeater nor the empty-list label below is
                // set.
                uxLevelAmt.Text = ds.Tables[1].Rows[0]["LEVEL"].ToString();
                uxLeveldate.Text = ds.Tables[1].Rows[0]["LEVELDATE"].ToString();

                uxRoyaltyTxt.Text = ds.Tables[1].Rows[0]["ROYALTY"].ToString();
                uxRoyaltydate.Text = ds.Tables[1].Rows[0]["ROYALTYLastDATE"].ToString();

                uxCarAmtTxt.Text = ds.Tables[1].Rows[0]["CARFUND"].ToString();
                uxCardate.Text = ds.Tables[1].Rows[0]["CARLASTDATE"].ToString();

                uxHouseAmt.Text = ds.Tables[1].Rows[0]["HOUSEFUND"].ToString();
                uxHousedate.Text = ds.Tables[1].Rows[0]["HOUSELASTDATE"].ToString();

                uxTravelAmt.Text = ds.Tables[1].Rows[0]["TRAVELFUND"].ToString();
                uxTraveldate.Text = ds.Tables[1].Rows[0]["TRAVELLASTDATE"].ToString();

                uxawardsrewardsAmt.Text = ds.Tables[1].Rows[0]["AWARDREWARD"].ToString();
                uxawardsrewardsdate.Text = ds.Tables[1].Rows[0]["AWARDREWARDLASTDATE"].ToString();

                uxLvlAchivement.Text = ds.Tables[1].Rows[0]["LEVELACHIEVMENTFUND"].ToString();
                uxLvlAchivementdate.Text = ds.Tables[1].Rows[0]["LEVELACHIEVMENTFUNDDATE"].ToString();

                uxFranchieseproductAmt.Text = ds.Tables[1].Rows[0]["FRANCHASEE&PRODUCT"].ToString();
                uxFranchieseproductdate.Text = ds.Tables[1].Rows[0]["FRANCHASEE&PRODUCTDATE"].ToString();

                // A DataSet bound with no DataMember gives the repeater its first table.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    rptIncomeList.DataSource = ds;
                    rptIncomeList.DataBind();
                }
                else
                {
                    // With no list rows the tab is hidden and the label is shown in its place, in
                    // bold red.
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



        /// <summary>
        /// Shows the four summary amounts from the first row of the first table, each with two
        /// decimals, so 1234.5 becomes 1234.50. If that table has no rows, the labels keep the
        /// values set in the markup.
        /// </summary>
        private void DetailsLoad()
        {
            try
            {
                Dictionary<string, object> dictParam = new Dictionary<string, object>
                {
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess dataAccess = new DataAccess();
                DataSet details = dataAccess.ExecuteSP("pr_GetIncomeDetails", dictParam);
                if (details.Tables.Count > 0 && details.Tables[0].Rows.Count > 0)
                {
                    // A NULL amount makes Convert.ToDecimal throw; the catch then shows the error,
                    // and any labels not yet set keep their markup values.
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

        /// <summary>
        /// Callers escape single quotes first because the message is placed inside a single-quoted
        /// alert string.
        /// </summary>
        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }

}

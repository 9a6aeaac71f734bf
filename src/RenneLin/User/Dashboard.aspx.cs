/*
 * Dashboard page that fills earnings labels, a monthly income chart and, for users, a list of
 * purchased items, all from the stored procedure pr_GetDashboardDetailsV2 filtered by the optional
 * FromDate and ToDate boxes. Admins get relabelled tiles and per-product purchase counters that
 * DisplayCount builds as literal HTML. Those counters are re-added on every postback, because
 * controls added in code are not rebuilt from view state. A postback whose event target is
 * "DOWNLOAD" exports the procedure's figures plus the counters to Excel. Changing either date
 * reruns InitializeUserDetails, and errors appear as a browser alert.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace RenneLin.User
{
    public partial class Dashboard : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    InitializeUserDetails(AuthenticationHelper.CurrentUser());
                    // Role is compared as the exact strings "ADMIN" and "USER". Any other value
                    // gets the user view and no course list.
                    if(AuthenticationHelper.CurrentUser().Role == "ADMIN")
                    {
                        DisplayCount();

                        // DisplayCount switches the view to ForUser itself, so ForAdmin must be
                        // set after it returns.
                        OtherDtls.SetActiveView(ForAdmin);
                        TodaysEarningLbl.InnerText = "Today's Revenue";
                        LastSevenDaysEarningLbl.InnerText = "Last 7 Days Revenue";
                        LastThirtyDaysEarningLbl.InnerText = "Last 30 Days Revenue";
                        TotalEarningLbl.InnerText = "Total Turnover";
                        TotalWithDrawalLbl.InnerText = "Total Destributed Amount";
                        // For admins the same tiles show other figures, so only their captions
                        // change. The values come from the same columns that InitializeUserDetails
                        // reads.
                        AvailableBalanceLbl.InnerText = "Today's Joinee";
                        TotalUserView.Visible = true;
                    }
                    else
                    {
                        OtherDtls.SetActiveView(ForUser);
                    }
                }
                catch (Exception ex)
                {
                    // Single quotes are backslash-escaped so the message cannot end the quoted
                    // string in Alert's script early.
                    Alert(ex.Message.Replace("'", "\\'"));
                }
            }
            else
            {
                // The admin's product counters are added to the page on each request.
                if (AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    DisplayCount();
                    OtherDtls.SetActiveView(ForAdmin);
                }

                // postEventSourceID is the page's name for the __EVENTTARGET form field. It holds
                // the target that the client-side postback call passed.
                string refreshTarget = Request[postEventSourceID];

                if (refreshTarget == "DOWNLOAD")
                {
                    Download();
                }
            }
        }

        /// <summary>
        /// Runs the dashboard procedure once and uses its result sets in order: table 0 fills the
        /// summary labels, table 1 feeds the chart, and table 2 is the course list shown to users.
        /// </summary>
        private void InitializeUserDetails(UserDetails userDetails)
        {
            try
            {
                // Use a Dictionary<string, object> for the parameters
                Dictionary<string, object> paramDict = new Dictionary<string, object>
        {
            { "@p_UserAccountId", userDetails.UserAccountId },
            { "@p_IncomeDetails", "MONTHLY" },
            { "@p_FromDate", string.IsNullOrEmpty(FromDate.Text) ? (object)null : FromDate.Text },
            { "@p_ToDate", string.IsNullOrEmpty(ToDate.Text) ? (object)null : ToDate.Text }
        };

                DataAccess d = new DataAccess();

                // Execute the stored procedure with parameters
                DataSet ds = d.ExecuteSP("pr_GetDashboardDetailsV2", paramDict);

                // Check if data is available
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Access the first row of the first DataTable
                    uxtodayearning.Text = FormatDecimal(ds.Tables[0].Rows[0]["TodaysEarning"]);
                    // FormatDecimal throws on a DBNull column. The outer catch then shows an
                    // alert, and labels not yet set keep their old text.
                    uxlast7day.Text = FormatDecimal(ds.Tables[0].Rows[0]["Last7DaysEarning"]);
                    uxlast30day.Text = FormatDecimal(ds.Tables[0].Rows[0]["Last30DaysEarning"]);
                    uxAllTimeAmt.Text = FormatDecimal(ds.Tables[0].Rows[0]["TotalEarning"]);
                    uxawardsrewardsAmt.Text = FormatDecimal(ds.Tables[0].Rows[0]["AwardAndRewardIncome"]);
                    uxRoyaltyTxt.Text = FormatDecimal(ds.Tables[0].Rows[0]["RoyaltyIncome"]);

                    uxTotalWithdrawal.Text = FormatDecimal(ds.Tables[0].Rows[0]["TotalWithdrawal"]);
                    uxAvailableBalance.Text = FormatDecimal(ds.Tables[0].Rows[0]["AvailableBalance"]);

                    if (AuthenticationHelper.CurrentUser().Role == "ADMIN")
                    {
                        uxTotalUser.Text = FormatDecimal(ds.Tables[0].Rows[0]["TotalUser"]);
                    }
                }


                List<string> labels = new List<string>();
                List<decimal> data = new List<decimal>();

                // Check if there's data for the chart (e.g., in ds.Tables[1])
                if (ds != null && ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        labels.Add(row["Month"].ToString());
                        data.Add(Convert.ToDecimal(row["Income"]));
                    }
                }
                else
                {
                    // Without chart rows a single point is plotted, the current month's full name
                    // with income 0, so the graph still draws.
                    labels.Add(DateTime.Now.ToString("MMMM"));
                    data.Add(0);
                }

                // Convert lists to JSON
                string labelsJson = JsonConvert.SerializeObject(labels);
                // The lists are serialised as JSON arrays, for example ["January","February"] and
                // [1200.0,850.5], and placed directly into the script as JavaScript literals.
                string dataJson = JsonConvert.SerializeObject(data);

                // Pass data to JavaScript using ScriptManager
                string script = $@"
                        window.onload = function() {{
                            initializeIncomeGraph({labelsJson}, {dataJson});
                        }};";
                ScriptManager.RegisterStartupScript(
                    this,
                    GetType(),
                    "initializeIncomeGraph",
                    script,
                    true
                );


                // Only users get the course list. Admins see the purchase counters instead.
                if (AuthenticationHelper.CurrentUser().Role == "USER")
                {
                    if (ds != null && ds.Tables.Count > 2 && ds.Tables[2].Rows.Count > 0)
                    {
                        DataTable dt = ds.Tables[2];

                        if (!dt.Columns.Contains("CourseImgBase64"))
                        {
                            // The new column is filled per row below. Rows whose ImagePath is
                            // DBNull keep it null.
                            dt.Columns.Add("CourseImgFullPath", typeof(string));

                            foreach (DataRow row in dt.Rows)
                            {
                                if (row["ImagePath"] != DBNull.Value)
                                {
                                    string imagePath = row["ImagePath"].ToString();
                                    string imageSrc = string.Empty;

                                    try
                                    {
                                        // If ImagePath is not a rooted path, resolve it as an application URL
                                        if (!System.IO.Path.IsPathRooted(imagePath))
                                        {
                                            // A "~/..." path is not rooted, so it is turned into
                                            // an application URL such as
                                            // /app/_ServerImages/ProductImg/x.png. Rooted paths
                                            // are used unchanged.
                                            imageSrc = ResolveUrl(imagePath);
                                        }
                                        else
                                        {
                                            imageSrc = imagePath;
                                        }

                                        row["CourseImgFullPath"] = imageSrc; // Use this in <img src="...">
                                    }
                                    catch
                                    {
                                        // A path ResolveUrl cannot handle leaves an empty image
                                        // source for that row instead of failing the whole list.
                                        row["CourseImgFullPath"] = string.Empty;
                                    }
                                }
                            }
                        }

                        Courses.DataSource = dt;
                        Courses.DataBind();
                    }
                }

            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }


        /// <summary>
        /// Formats with two decimals, for example 1234.5 becomes "1234.50". A null value becomes
        /// "0.00", but DBNull throws InvalidCastException.
        /// </summary>
        private string FormatDecimal(object value)
        {
            return Convert.ToDecimal(value).ToString("0.00");
        }

        /// <summary>
        /// Uses the fixed key "alert", so only the first alert registered in a request appears.
        /// </summary>
        void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        /// <summary>
        /// Builds one pair of boxes per product: total purchases above and today's purchases below.
        /// Both are added as LiteralControls to CoursePurchaseCounter.
        /// </summary>
        private void DisplayCount()
        {
            try
            {
                // The view is set to ForUser here, and the callers switch it to ForAdmin
                // afterwards.
                OtherDtls.SetActiveView(ForUser);

                DataAccess d = new DataAccess();
                // Two result sets: total purchases and today's purchases per product
                var ds = d.Execute(@"
                                                 

                SELECT CONCAT('Total ', a.ProductName,' (',Description, ') (', CONVERT(VARCHAR(10), COUNT(b.ProductID)), ')') AS Caption
                FROM tbl_Products a
                LEFT JOIN tbl_PurchasedCourses b ON b.ProductID = a.ProductID
                GROUP BY a.ProductName, a.ProductID,Description
                ORDER BY a.ProductID

                SELECT CONCAT('Today''s ', a.ProductName,' (',Description, ') (', CONVERT(VARCHAR(10), COUNT(b.ProductID)), ')') AS Caption
                FROM tbl_Products a
                LEFT JOIN tbl_PurchasedCourses b ON b.ProductID = a.ProductID AND CONVERT(DATE, b.PurchasedDate) = CONVERT(DATE, GETDATE())
                GROUP BY a.ProductName, a.ProductID,Description
                ORDER BY a.ProductID
            ");

                // Check if the result is not null and contains data
                if (ds != null)
                {
                    // First Query: Totals
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        // i indexes the second result set. Both queries group by the same products
                        // and sort by ProductID, so row i of each describes the same product.
                        int i = 0;
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            string html = $@"
                            <div class=""courses-count"" style=""background-color: #5e24a0; color: white;"">
                                {row["Caption"]}
                            </div>
                            <div class=""courses-count"" style=""background-color: #d5c3f0; color: #3c0a78;"">
                                {ds.Tables[1].Rows[i]["Caption"]}
                            </div>
                        ";
                            CoursePurchaseCounter.Controls.Add(new LiteralControl(html));
                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }



        /// <summary>
        /// Recomputes the labels and chart for the new date range. Because InitializeUserDetails
        /// treats an empty box as null, clearing a date removes that bound.
        /// </summary>
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                InitializeUserDetails(AuthenticationHelper.CurrentUser());
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                InitializeUserDetails(AuthenticationHelper.CurrentUser());
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        private void Download()
        {
            try
            {
                DataSet ds;

                UserDetails userDetails = AuthenticationHelper.CurrentUser();

                Dictionary<string, object> paramDict = new Dictionary<string, object>
        {
            { "@p_UserAccountId", userDetails.UserAccountId },
            { "@p_FromDate", string.IsNullOrEmpty(FromDate.Text) ? (object)null : FromDate.Text },
            { "@p_ToDate", string.IsNullOrEmpty(ToDate.Text) ? (object)null : ToDate.Text },
            { "@p_IsExport", 1 }
        };

                DataAccess d = new DataAccess();
                ds = d.ExecuteSP("pr_GetDashboardDetailsV2", paramDict);
                // The table name is set before the rows are appended, so it is the name of the
                // table handed to the export.
                ds.Tables[0].TableName = "Basic Details";

                // UNION ALL stacks the "Total ..." rows and the "Today's ..." rows into one
                // Label/Count table. The LEFT JOIN gives a count of 0 for products with no
                // purchases.
                DataSet df = d.Execute(@"
                                                SELECT * FROM (
                                                SELECT CONCAT('Total ', a.ProductName) [Label], COUNT(b.ProductId) [Count]
                                                FROM tbl_Products a
                                                LEFT JOIN tbl_PurchasedCourses b ON b.ProductId = a.ProductId
                                                GROUP BY a.ProductName, a.ProductId
                                                UNION ALL
                                                SELECT CONCAT('Today''s ', a.ProductName) [Label], COUNT(b.ProductId) [Count]
                                                FROM tbl_Products a
                                                LEFT JOIN tbl_PurchasedCourses b ON b.ProductId = a.ProductId AND CONVERT(DATE, b.PurchasedDate) = CONVERT(DATE, GETDATE())
                                                GROUP BY a.ProductName, a.ProductId
                                            ) t");

                if (df != null && df.Tables.Count > 0 && df.Tables[0].Rows.Count > 0)
                {
                    // The appended rows fill only Label and Count, so the procedure's first table
                    // must already have both columns. Their other columns stay null.
                    DataTable targetTable = ds.Tables[0];     // Target with only 1 row
                    DataTable sourceTable = df.Tables[0];     // Source with multiple rows

                    foreach (DataRow row in sourceTable.Rows)
                    {
                        DataRow newRow = targetTable.NewRow();
                        newRow["Label"] = row["Label"];
                        newRow["Count"] = row["Count"];
                        targetTable.Rows.Add(newRow);
                    }
                }


                // The export goes ahead only when the first table has at least one row. Otherwise
                // the user is told there is nothing to export.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Export export = new Export();
                    export.ToExcel(ds.Tables[0], "DashBoard Overview Report");
                }
                else
                {
                    Alert("No data found to export.");
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

    }
}

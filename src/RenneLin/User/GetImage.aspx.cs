/*
 * Sends a stored image from the database as a JPEG. The source and doc query-string values pick
 * the table and column, and the numeric id picks the row. A non-numeric id, an unknown source or
 * doc name, a missing row or a null column leave the response empty. Users who are not admins can
 * fetch KYC documents and payment screenshots only for their own account.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenneLin.GARNEZOServices;
using System.Data.SqlClient;

namespace RenneLin.User
{
    public partial class GetImage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without an id that parses as an integer, nothing is written.
            if (int.TryParse(Request.QueryString["id"], out int id))
            {
                byte[] img = null;
                string sql = "";
                // Each source picks one column, aliased Img, so the read below needs only one
                // column name.
                if (Request.QueryString["source"] != null && Request.QueryString["source"] == "PaymentImage")
                {
                    sql = "SELECT PaymentSS Img FROM tbl_UserAccountPreApprove WHERE UserAccountPreApproveId = " + id;
                }

                //PaymentScanner
                if (Request.QueryString["source"] != null && Request.QueryString["source"] == "PaymentScanner")
                {
                    sql = "SELECT Scanner Img FROM tbl_PaymentScanner WHERE PaymentScannerId = " + id;
                }

                if (Request.QueryString["source"] != null && Request.QueryString["source"] == "PaymentImage")
                {
                    sql = "SELECT PaymentSS Img FROM tbl_UserAccountPreApprove WHERE UserAccountPreApproveId = " + id;
                }

                if (Request.QueryString["source"] != null && Request.QueryString["source"] == "Course")
                {
                    sql = "SELECT CourseImg Img FROM tbl_Courses WHERE CourseId = " + id;
                }

                if (Request.QueryString["source"] != null && Request.QueryString["source"] == "KYC")
                {
                    if (Request.QueryString["doc"] != null && Request.QueryString["doc"] != "")
                    {
                        string docname = Request.QueryString["doc"];

                        // Only these five doc names select a KYC column; any other value leaves
                        // sql empty, so nothing is returned.
                        switch (docname)
                        {
                            case "aadharfront":
                                sql = "SELECT AadhaarFrontIMG Img FROM tbl_KYCDetails WHERE KYCDetailId = " + id;
                                break;
                            case "aadharback":
                                sql = "SELECT AadhaarBackIMG Img FROM tbl_KYCDetails WHERE KYCDetailId = " + id;
                                break;
                            case "panfront":
                                sql = "SELECT PANFrontIMG Img FROM tbl_KYCDetails WHERE KYCDetailId = " + id;
                                break;
                            case "panback":
                                sql = "SELECT PANBACKIMG Img FROM tbl_KYCDetails WHERE KYCDetailId = " + id;
                                break;
                            case "bankpassbook":
                                sql = "SELECT BankAccountIMG Img FROM tbl_KYCDetails WHERE KYCDetailId = " + id;
                                break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(sql))
                {
                    // A member sees only the KYC documents and payment screenshots of their own account.
                    UserDetails user = AuthenticationHelper.CurrentUser();
                    // The owner filter is added to the WHERE clause, so a non-admin asking for
                    // another account's id gets no row and therefore no image.
                    if ((Request.QueryString["source"] == "KYC" || Request.QueryString["source"] == "PaymentImage") && user.Role != "ADMIN")
                    {
                        sql += " AND UserAccountId = @UserAccountId";
                    }

                    DataAccess dac = new DataAccess();
                    // The @UserAccountId parameter is passed every time, even when the query has
                    // no such placeholder.
                    var ds = dac.Execute(sql, new Dictionary<string, object> { { "@UserAccountId", user.UserAccountId } });
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        var dbVal = ds.Tables[0].Rows[0]["Img"];
                        // A NULL column gives no image rather than an empty one.
                        if (dbVal != DBNull.Value && dbVal != null)
                        {
                            img = (byte[])dbVal;
                        }
                    }

                    if (img != null)
                    {
                        Response.ContentType = "image/jpeg";
                        Response.BinaryWrite(img);
                        // Response.End stops page processing after the bytes are written, so no
                        // page markup follows the image.
                        Response.End();
                    }
                }
            }
        }
    }
}

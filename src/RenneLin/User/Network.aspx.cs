/*
 * Shows the signed-in user's network. One call to pr_GetNetworkDetails returns summary figures in
 * its first table and member rows in its second. On the first request, Page_Load builds a nested
 * HTML list from the member rows and writes the four summary numbers into their labels. The tree
 * starts at the row whose UserAccountId equals the user's ReferById, then descends recursively
 * through rows whose RefBy equals each node's UserAccountId. Fetch and summary errors are reported
 * with a browser alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class Network : System.Web.UI.Page
    {
        public int id { get; set; }
        public int? pid { get; set; }
        public string name { get; set; }
        public string title { get; set; }
      
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var ds = FetchDataForTree();

                if (ds != null && ds.Tables.Count > 0)
                {
                    // The root is matched against the current user's ReferById, not the user's own
                    // UserAccountId. The tree HTML goes straight into networkTree.
                    string html = BuildTreeHtml(RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().ReferById, ds.Tables[1]);
                    networkTree.InnerHtml = html;
                    DetailsLoad(ds);
                }
            }
        }
        /// <summary>
        /// Reads only the first row of table 0. GrowthPercentage gets a "%" appended, so 12.5 shows
        /// as "12.5%". A missing column throws, and the catch turns that into an alert.
        /// </summary>
        private void DetailsLoad(DataSet ds)
        {
            try
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    uxTotalNetworklbl.InnerHtml = ds.Tables[0].Rows[0]["NETWORKSIZE"].ToString();
                    uxActiveMemberslbl.InnerHtml = ds.Tables[0].Rows[0]["ISACTIVE"].ToString();
                    uxDirectMemberslbl.InnerHtml = ds.Tables[0].Rows[0]["DirectMember"].ToString();
                    uxGrowthRatelbl.InnerHtml = ds.Tables[0].Rows[0]["GrowthPercentage"].ToString() + "%";
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }
       
        /// <summary>
        /// On failure it queues an alert and returns null, which Page_Load checks before building
        /// anything.
        /// </summary>
        private DataSet FetchDataForTree()
        {
            try
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>()
                {
                    { "@p_UserAccountId", RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId }
                };

                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                var ds = dataAccess.ExecuteSP("pr_GetNetworkDetails", dictionary);

                return ds;
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
                return null;
            }
        }
        /// <summary>
        /// Rows with a null UserAccountId are skipped. If no row matches, the result is an empty
        /// string and the tree area stays empty. Otherwise the root node is wrapped in a single ul.
        /// </summary>
        private string BuildTreeHtml(int currentUserId, DataTable table)
        {
            var root = table.AsEnumerable()
                .FirstOrDefault(r => !r.IsNull("UserAccountId") && Convert.ToInt32(r["UserAccountId"]) == currentUserId);

            if (root == null)
                return string.Empty;

            string html = "<ul>";
            html += BuildNodeHtml(root, table);
            html += "</ul>";

            return html;
        }

        /// <summary>
        /// FullName and UserLevel are HTML-encoded before use in both attributes and text. The
        /// image uses the default profile picture when ProfileImg is DBNull or blank; otherwise
        /// ResolveUrl maps it against the application path. Children are the rows whose RefBy
        /// equals this node's id, in table order, and each recursive call rescans the whole table.
        /// </summary>
        private string BuildNodeHtml(DataRow row, DataTable table)
        {
            int userId = Convert.ToInt32(row["UserAccountId"]);
            string fullName = HttpUtility.HtmlEncode(row["FullName"].ToString());
            string level = HttpUtility.HtmlEncode(row["UserLevel"].ToString());

            string li = "<li class='tree-node'>";

            string imagePath = HttpUtility.HtmlEncode(row["ProfileImg"] != DBNull.Value &&
                               !string.IsNullOrWhiteSpace(row["ProfileImg"].ToString())
                                   ? ResolveUrl(row["ProfileImg"].ToString())
                                   : "../../Static/User/Images/profile-picture.png");

            li += $"<div class='card' " +
                    $"data-value='{userId}' " +
                    $"data-userid='{userId}' " +
                    $"data-name='{fullName}' " +
                    $"    data-level='{level}'" +
                    $"    data-image='{imagePath}'" +
                    $" >";

            li += $"<img src='{imagePath}'/>";
            li += $"<div class='card-text'><h4>{fullName}</h4><p>Level {level}</p></div></div>";

            var children = table.AsEnumerable()
                .Where(r => !r.IsNull("RefBy") && Convert.ToInt32(r["RefBy"]) == userId)
                .ToList();

            // Leaf members get no nested ul, so the markup holds only non-empty child lists.
            if (children.Any())
            {
                li += "<ul>";
                foreach (var child in children)
                {
                    li += BuildNodeHtml(child, table);
                }
                li += "</ul>";
            }

            li += "</li>";

            return li;
        }
        /// <summary>
        /// The message must already have its single quotes escaped, since it is placed inside a
        /// single-quoted JavaScript literal.
        /// </summary>
        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }
}

/*
 * Renders the product catalogue on the client. On the first request, Page_Load reads every row of
 * tbl_Products through a SqlConnection built from the "ConString" connection string. Each row
 * becomes a ProductModal. The list is serialized to JSON and emitted as a startup script that
 * assigns a global JavaScript variable productList. Postbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class Product : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                List<ProductModal> productList = new List<ProductModal>();

                // A missing "ConString" entry returns null from ConnectionStrings, and the
                // .ConnectionString access then throws; nothing here catches it.
                string connStr = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
                // The using block closes the connection when it is disposed, which also ends the
                // reader's use of it.
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    string query = "SELECT ProductID,ProductName, Price, ImagePath FROM tbl_Products";
                    SqlCommand cmd = new SqlCommand(query, conn);
                    conn.Open();
                    SqlDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        // ProductID and Price must be non-null, because Convert throws on DBNull.
                        // A null ProductName or ImagePath becomes an empty string.
                        productList.Add(new ProductModal
                        {
                            ProductID = Convert.ToInt32(reader["ProductID"]),
                            ProductName = reader["ProductName"].ToString(),
                            Price = Convert.ToDecimal(reader["Price"]),
                            ImagePath = reader["ImagePath"].ToString()
                        });
                    }
                }
                // Produces a JSON array of objects whose keys are the four ProductModal property
                // names.
                string jsonProducts = new JavaScriptSerializer().Serialize(productList);

                // Passing true makes ASP.NET wrap the code in script tags.
                ClientScript.RegisterStartupScript(this.GetType(), "productListScript",
                    "var productList = " + jsonProducts + ";", true);
            }
        }
    }
        /// <summary>
        /// Its property names are the keys the client script sees in productList.
        /// </summary>
        internal class ProductModal
        {
            public int ProductID { get; set; }
            public string ProductName { get; set; }
            public decimal Price { get; set; }
            public string ImagePath { get; set; }
        }
    
}

/*
 * Serves and updates KYC document data through the pr_KYCDetails stored procedure. Get runs mode 5
 * for a user and document type and returns the stored Doc column as a JPEG data URI in plain text.
 * Put runs mode 4 to store a remark for a user.
 */
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.UI.WebControls;

namespace ZentaTor.Controllers
{
    public class KycDetailsController : ApiController
    {
        // GET api/<controller>
        public HttpResponseMessage Get(int id, string doc)
        {
            string base64Image = null;
            DataSet ds = new DataSet();
            var parameters = new Dictionary<string, object>
            {
                { "@p_Mode", 5 },
                { "@UserAccountId",id},
                { "@DocType",doc}
            };
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            ds = dataAccess.ExecuteSP("pr_KYCDetails", parameters);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The Doc column is taken as already base64-encoded. The prefix lets a browser use
                // the text directly as an image source.
                base64Image = "data:image/jpeg;base64," + ds.Tables[0].Rows[0]["Doc"].ToString();


            }

            // Found and not-found both return 200, with an empty body when no row matched, so
            // callers must check for an empty string.
            var result = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(base64Image ?? "", Encoding.UTF8, "text/plain")
            };
            return result;
        }

        // POST api/<controller>
        public void Post([FromBody] string status, [FromBody] string id)
        {
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string status)
        {
            var parameters = new Dictionary<string, object>
            {
                { "@p_Mode", 4 },
                { "@Remarks", status },
                {"@UserAccountId",id},

            };
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            dataAccess.ExecuteSP("pr_KYCDetails", parameters);

         
        }
    }
    public class KycStatusUpdate
    {
        public string Status { get; set; }
        public int UserAccountId { get; set; }
    }
}

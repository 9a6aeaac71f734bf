/*
 * Returns voucher figures for one payment request as a column-to-value object, all computed in one
 * SQL query. The query joins the payment request to its user and rank, then derives 5% TDS, 5%
 * service tax and the credited amount from the request amount. The parameterless GET returns fixed
 * strings, and POST, PUT and DELETE do nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;
using System.Web.Hosting;

namespace ZentaTor.Controllers
{
    public class VoucherDetailsController : ApiController
    {
        // GET api/<controller>
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/<controller>/5
        public IHttpActionResult Get(int id)
        {
            try
            {
                // Worked example: an Amount of 1000 gives TDSAmount 50, ServiceTax 50 and
                // CreditAmount 1000 - (50 * 2) = 900. A null Amount counts as 0, so all three come
                // out 0. VoucherNo is always an empty string.
                string sql = $@"
                    SELECT CONCAT(b.FirstName, ' ', b.LastName) Name, b.UserId, c.Rank, FORMAT(a.ResponseDate, 'dd MMM yyyy') Date,
                    ISNULL(a.Amount, 0) Amount, ISNULL(a.Amount, 0) * 0.05 TDSAmount, ISNULL(a.Amount, 0) * 0.05 ServiceTax,
                    ISNULL(a.Amount, 0) - ((ISNULL(a.Amount, 0) * 0.05) * 2) CreditAmount, '' VoucherNo
                    FROM tbl_PaymentRequest a WITH (NOLOCK)
                    INNER JOIN tbl_UserAccount b WITH (NOLOCK) ON b.UserAccountId = a.UserAccountId
                    INNER JOIN tbl_Rank c WITH (NOLOCK) ON c.RankId = b.RankId
                    WHERE a.PaymentRequestId = {id}
                ";

                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                DataSet ds = dataAccess.Execute(sql);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    var result = new Dictionary<string, object>();
                    // Each column of the single row becomes one key, so renaming a column alias in
                    // the query renames the JSON field.
                    foreach (DataColumn col in ds.Tables[0].Columns)
                    {
                        result[col.ColumnName] = row[col];
                    }

                    return Ok(result);
                }

                // Returned when no payment request matches, and also when its user or rank row is
                // missing, because the joins are inner joins.
                return NotFound();
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        // POST api/<controller>
        public void Post([FromBody] string value)
        {
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
}

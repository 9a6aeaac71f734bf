/*
 * Changes a user's password after checking the current one. Put parses the account id and reads
 * the stored password. It decrypts that with PasswordHelper and compares it to the supplied
 * current password. Only on a match does it encrypt the new password and save it through
 * pr_UserAccount with source "Frd". A bad id, a missing account or a wrong current password gives
 * 400, and any exception gives 500.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace ZentaTor.Controllers
{
    public class ResetPasswordController : ApiController
    {

        [HttpPut]
        public IHttpActionResult Put([FromBody] PasswordReset model)
        {
            try
            {
                string currentPassword = model.CurrentPassword;
                string newPassword = model.Password;
                string userId = model.UserAccountid;
                string sql = "";
                string storedPassword = "";
                long accountId;
                // Parsing to long first means the query text below is built only from a number.
                // For example, "12a" is rejected here with 400.
                if (!long.TryParse(userId, out accountId))
                {
                    return BadRequest("Invalid user account.");
                }
                sql = "select Password from tbl_userAccount where UserAccountId = " + accountId;
                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();

                DataSet ds = dataAccess.Execute(sql);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    storedPassword = ds.Tables[0].Rows[0]["Password"].ToString();
                    // This is an ordinal, case-sensitive string comparison, so "Abc" does not
                    // match "abc".
                    if (RenneLin.GARNEZOServices.PasswordHelper.decrypt(storedPassword) != currentPassword)
                    {
                        return BadRequest("Current password is incorrect.");
                    }
                }
                else
                {
                    // A valid number with no matching account also gets 400, with the same message
                    // as a non-numeric id.
                    return BadRequest("Invalid user account.");
                }
                // Reached only after the current password matched. The new password is encrypted
                // before it is passed to the procedure.
                Dictionary<string, object> par = new Dictionary<string, object>
                 {
                   { "@p_Source", "Frd" },
                   { "@p_UserAccountId", userId },
                    {  "@p_Password", RenneLin.GARNEZOServices.PasswordHelper.encrypt(newPassword) }
                };
                dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_UserAccount", par);
                return Ok(new { message = "Password Changed Succesfully" });

            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
    public class PasswordReset
    {
        public string CurrentPassword { get; set; }
        public string Password { get; set; }
        public string UserAccountid { get; set; }
    }
}

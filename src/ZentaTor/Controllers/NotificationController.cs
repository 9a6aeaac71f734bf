/*
 * Marks notifications as seen or removes them by id through the pr_Notification stored procedure.
 * The @p_Source value chooses the action: "SEEN" for PUT and "REMOVE" for DELETE. Both actions
 * return a JSON message on success and turn any exception into a 500.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

namespace ZentaTor.Controllers
{
    public class NotificationController : ApiController
    {
        public IHttpActionResult Put(int id)
        {
            try
            {
                var parameters = new Dictionary<string, object>
            {
                { "@p_Source", "SEEN" },
                { "@P_NotificationId", id }
            };
                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_Notification", parameters);

                // The success message is sent without checking whether a notification with that id
                // existed.
                return Ok(new { message = "Notification mark as read." });
            }
            catch (Exception ex)
            {

                return InternalServerError(ex);
            }
        }
        public IHttpActionResult Delete(int id)
        {
            try
            {
                var parameters = new Dictionary<string, object>
            {
                { "@p_Source","REMOVE"},
                { "@P_NotificationId", id }
            };
                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_Notification", parameters);

                // Like Put, this reports success no matter how many rows the procedure affected.
                return Ok(new { message = "Notification deleted successfully." });
            }
            catch (Exception ex)
            {

                return InternalServerError(ex);
            }
        }
    }
}

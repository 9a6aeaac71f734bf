/*
 * Web API endpoints under api/UserDetails that work on one user account through the
 * pr_UsersDetails stored procedure, with @p_Option choosing the operation. PUT runs option 2 to
 * update the account's status. GET runs option 6 and returns the first row as a
 * column-name-to-value object. POST runs option 5 to place a new profile image: the procedure gets
 * the image folder and two empty path slots. The paths read back from those slots decide which old
 * file is deleted and where the uploaded bytes are written.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Http;
using System.Web.Hosting;

namespace ZentaTor.Controllers
{
    [RoutePrefix("api/UserDetails")]
    public class UserDetailsController : ApiController
    {
        [HttpPut]
        [Route("{id:int}")]
        public IHttpActionResult Put(int id)
        {
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                    {"@p_Option",2 },
                    {"@p_UserAccountId",id }
                };
                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_UsersDetails", param);
                // Success is reported whatever the procedure changed, including when no account
                // has that id.
                return Ok(new { message = "User Account's status updated successfully." });
            }
            catch (Exception e)
            {

                return InternalServerError(e);
            }
        }
        [HttpPost]
        public IHttpActionResult Post([FromBody] ProfileImageUpdateModel model)
        {
            try
            {
                // This virtual folder is passed to the procedure and created on disk here, so a
                // new image written into it has a directory to go to.
                string strImgPath = "~/_ServerImages/Users/";
                string folderPath = HostingEnvironment.MapPath(strImgPath);

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // A missing body leaves model null, so reading model.Id throws and the catch
                // returns 500.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                   {"@p_Option",5 },
                     {"@p_UserAccountId",model.Id },
                    { "@p_ProfileImgPath", strImgPath },
                    { "@p_ProfileImgOldPath", "" },
                    { "@p_ProfileImgFullPath", "" }
                };

                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                // After this call the two path entries are read back from the same dictionary. If
                // both are still empty, no file is deleted and the request ends in 400.
                dataAccess.ExecuteSP("pr_UsersDetails", parameters);

                // Delete old image if exists
                if (parameters["@p_ProfileImgOldPath"] != null &&
                    !string.IsNullOrEmpty(parameters["@p_ProfileImgOldPath"].ToString()))
                {
                    // Returned paths are app-relative virtual paths, turned into disk paths with
                    // MapPath.
                    string oldPath = HostingEnvironment.MapPath(parameters["@p_ProfileImgOldPath"].ToString());
                    if (File.Exists(oldPath))
                    {
                        File.Delete(oldPath);
                    }
                }

                // Save new image
                if (parameters["@p_ProfileImgFullPath"] != null &&
                    !string.IsNullOrEmpty(parameters["@p_ProfileImgFullPath"].ToString()))
                {
                    // The JSON formatter has already decoded the base64 text from the request into
                    // this byte array, so the bytes are written as they are, overwriting any
                    // existing file at that path.
                    string savePath = HostingEnvironment.MapPath(parameters["@p_ProfileImgFullPath"].ToString());
                    File.WriteAllBytes(savePath, model.Base64ProfileImg);

                    return Ok(new { message = "User profile image updated successfully." });
                }

                // Reached when no new path comes back. Any old image named by the procedure has
                // already been deleted by this point.
                return Content(HttpStatusCode.BadRequest, new { message = "Something went wrong, please try again." });
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>
        {
            { "@p_Option", 6 },
            { "@p_UserAccountId", id }
        };

                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                DataSet ds = dataAccess.ExecuteSP("pr_UsersDetails", param);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];

                    // Convert DataRow to dictionary
                    var result = new Dictionary<string, object>();
                    // Copies every column of the first row, so the JSON shape follows whatever the
                    // procedure selects. Any further rows are ignored.
                    foreach (DataColumn col in ds.Tables[0].Columns)
                    {
                        result[col.ColumnName] = row[col];
                    }

                    return Ok(result);
                }

                return NotFound();
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        /// <summary>
        /// POST body: Id is the user account and Base64ProfileImg holds the image bytes, which the
        /// JSON carries as a base64 string.
        /// </summary>
        public class ProfileImageUpdateModel
        {
            public int Id { get; set; }
            public byte[] Base64ProfileImg { get; set; }
        }


    }
}

/*
 * HTTP handler that saves the first uploaded image into the Static/Site/Images/Courses folder,
 * under the name given in the CourseName form field, replacing any file with that name. It checks
 * both the uploaded file's extension and the target name's extension against the same four image
 * types. It also rejects any target path that resolves outside the folder. Every outcome,
 * including exceptions, is written as a small JSON object and leaves the status code unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace ZentaTor.Controllers
{
    public class UploadImage : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            try
            {
                HttpFileCollection files = context.Request.Files;

                // Get the custom file name pattern from form data
                string customFileName = context.Request.Form["CourseName"]; // example: "user_123.png"

                if (files.Count > 0)
                {
                    // Only the first file is used; any extra files in the same request are
                    // ignored.
                    HttpPostedFile file = files[0];
                    // The extension is lowercased, so "photo.PNG" passes the check.
                    string ext = Path.GetExtension(file.FileName).ToLower();

                    if (ext != ".jpg" && ext != ".jpeg" && ext != ".png" && ext != ".gif")
                    {
                        context.Response.Write("{\"status\":\"error\",\"message\":\"Invalid file type.\"}");
                        return;
                    }

                    // A missing CourseName field makes Path.Combine below throw, which ends in the
                    // catch as an error JSON.
                    string path = "~/Static/Site/Images/Courses";
                    string folder = context.Server.MapPath(path);

                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);

                    // Use the custom name provided by JS
                    string fullPath = Path.GetFullPath(Path.Combine(folder, customFileName));
                    // The trailing separator stops a sibling folder such as "Courses2" from
                    // passing the StartsWith check.
                    string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The target name has its own extension check, so an uploaded .png cannot be
                    // saved under a non-image name.
                    string targetExt = Path.GetExtension(fullPath).ToLower();

                    if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) ||
                        (targetExt != ".jpg" && targetExt != ".jpeg" && targetExt != ".png" && targetExt != ".gif"))
                    {
                        context.Response.Write("{\"status\":\"error\",\"message\":\"Invalid file name.\"}");
                        return;
                    }
                    // 🔥 If it exists, delete it before saving the new one
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }

                    file.SaveAs(fullPath);

                    // The name is echoed back exactly as the client sent it, not the resolved full
                    // path.
                    context.Response.Write("{\"status\":\"success\",\"fileName\":\"" + customFileName + "\"}");
                }
                else
                {
                    context.Response.Write("{\"status\":\"error\",\"message\":\"No file uploaded.\"}");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("{\"status\":\"error\",\"message\":\"" + ex.Message + "\"}");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable { get { return false; } }
    }
}

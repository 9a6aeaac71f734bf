using RenneLin.GARNEZOServices;
using System;
using System.Data;
using System.IO;
using System.Web.Hosting;

namespace RenneLin.Controllers
{
    // Keeps an image file under ~/_ServerImages/<folder>/ together with the row that names it: the SQL holds
    // [ImgPath] where the saved path goes, and may select the replaced file's path as OldImagePath.
    public static class ImageHelper
    {
        public static void SaveWithDb(byte[] image, string folder, string sql)
        {
            string folderPath = "~/_ServerImages/" + folder + "/";
            string imgPath = folderPath + Guid.NewGuid().ToString("N") + ".png";
            Directory.CreateDirectory(HostingEnvironment.MapPath(folderPath));
            File.WriteAllBytes(HostingEnvironment.MapPath(imgPath), image);

            DeleteOldImage(new DataAccess().Execute(sql.Replace("[ImgPath]", imgPath)));
        }

        public static void DeleteWithDb(string sql)
        {
            DeleteOldImage(new DataAccess().Execute(sql));
        }

        private static void DeleteOldImage(DataSet ds)
        {
            if (ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains("OldImagePath") || ds.Tables[0].Rows.Count == 0)
                return;

            string oldPath = ds.Tables[0].Rows[0]["OldImagePath"].ToString();
            if (oldPath.StartsWith("~/") && File.Exists(HostingEnvironment.MapPath(oldPath)))
                File.Delete(HostingEnvironment.MapPath(oldPath));
        }
    }
}

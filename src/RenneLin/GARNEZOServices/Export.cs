using ClosedXML.Excel;
using System.Data;
using System.IO;
using System.Web;

namespace RenneLin.GARNEZOServices
{
    public class Export
    {
        public void ToExcel(DataTable table, string fileName)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Worksheets.Add(table, "Sheet1");
                workbook.SaveAs(stream);

                HttpResponse response = HttpContext.Current.Response;
                response.Clear();
                response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                response.AddHeader("Content-Disposition", "attachment;filename=\"" + fileName + ".xlsx\"");
                stream.WriteTo(response.OutputStream);
                response.Flush();
                // Nothing of the page may follow the file; Response.End does not always stop it under Mono.
                response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
        }
    }
}

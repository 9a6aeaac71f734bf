/*
 * HTTP handler that emails a user the outcome of a withdrawal request, with a PDF invoice attached
 * when the request was completed. ProcessRequest reads id and status from the query string and
 * loads the request with pr_WithdrawPayment in FORINVOICE mode. It passes the resulting DataSet to
 * SendInvoiceNdEmail, which takes the recipient, name and figures from the first row. Status 1
 * sends a completion message and, for a nonzero id, attaches a PDF from GenerateInvoicePDF; any
 * other status sends a rejection. Failures are rethrown to ProcessRequest, which writes them as
 * JSON with status 500.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Net.Mail;
using System.Web.Http;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ZentaTor.Controllers
{
    public class Withdrawalinvoice : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            try
            {
                // Convert.ToInt32 turns a missing parameter (null) into 0, but throws
                // FormatException on non-numeric text, which becomes a 500 below.
                int id = Convert.ToInt32(context.Request.QueryString["id"]);
                // Status 1 means completed. Any other value, including a missing one read as 0,
                // produces the rejection email.
                int status = Convert.ToInt32(context.Request.QueryString["status"]);
                var parameters = new Dictionary<string,object>
                {
                    { "@p_Mode", "FORINVOICE" },
                    { "@p_PaymentRequestId",id},
                };
                RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();

                DataSet ds = dataAccess.ExecuteSP("pr_WithdrawPayment", parameters);
                // Only a returned row leads to an email. Otherwise 404 is written and nothing is
                // sent.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                 
                    SendInvoiceNdEmail(ds, status,id);

                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Write("{\"error\": \"Payment request not found\"}");
                    return;
                }
                // Reached only after the email has been sent, because a send failure throws past
                // this line.
                context.Response.Write("{\"message\": \"Invoice Send successfully\"}");

            }
            catch (Exception ex)
            {
                // Any failure, from parsing, the stored procedure, building the PDF or sending,
                // ends here as a 500 with the exception message as the error text.
                context.Response.StatusCode = 500;
                context.Response.Write("{\"error\": \"" + ex.Message + "\"}");
            }
        }
        /// <summary>
        /// Sends the outcome email for the first row of ds. The Email and FULLNAME columns must be
        /// present, or the DataRow indexer throws.
        /// </summary>
        public void SendInvoiceNdEmail(DataSet ds, int status,int id)
        {
            try
            {

                // Sender & Receiver   
                string subject, body;
                MailAddress from = new MailAddress("info@sunrise-trust.example", "Sunrise Learning Trust");
                // MailAddress throws FormatException for a malformed or empty Email value, which
                // surfaces as a 500 in ProcessRequest.
                MailAddress to = new MailAddress(ds.Tables[0].Rows[0]["Email"].ToString());
                MemoryStream pdfStream = null;

                if (status == 1)
                {
                    subject = "Withdrawal Completed – Sunrise Learning Trust";
                    body = $"Dear {ds.Tables[0].Rows[0]["FULLNAME"].ToString()},\n\n" +
                                 "We are pleased to inform you that your withdrawal request has been successfully processed.\n\n" +
                                 "The amount has been credited to your registered bank account.\n\n" +
                                 "If you have any questions or concerns, feel free to reach out to our support team.\n\n" +
                                 "Thank you for being a valued member of the Sunrise Learning Trust.\n\n" +
                                 "Warm regards,\nSunrise Learning Trust Team";
                }
                else
                {
                    subject = "Withdrawal Request Rejected – Sunrise Learning Trust";
                    body = $"Dear {ds.Tables[0].Rows[0]["FULLNAME"].ToString()},\n\n" +
                               $"We regret to inform you that your withdrawal request could not be processed at this time.\n\n" +
                               $"This may be due to insufficient balance, incorrect bank details, or a technical issue.\n\n" +
                               $"Please review your account details and try again. If the issue persists, contact our support team.\n\n" +
                               $"We appreciate your understanding.\n\n" +
                               $"Warm regards,\nSunrise Learning Trust Team";
                }

                // Configure SmtpClient
                SmtpClient smtp = new SmtpClient
                {
                    Host = System.Configuration.ConfigurationManager.AppSettings["SmtpHost"],
                    Port = int.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpPort"]),
                    EnableSsl = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpEnableSsl"]),
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(from.Address, "<SMTP_APP_PASSWORD>") // Use app password
                };

                // Setup mail message
                var mail = new MailMessage(from, to)
                {
                    Subject = subject,
                    Body = body,
                    IsBodyHtml = false
                };
                // Disposing the message at the end of the block also disposes its attachment and
                // the PDF stream behind it.
                using (smtp)
                using (mail)
                {
                    // An invoice is attached only for a completed request with a nonzero id. A
                    // rejection is sent without one.
                    if (status == 1 && id != 0)
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            pdfStream = GenerateInvoicePDF(ds);
                            // The attachment reads from the stream's current position, so it must
                            // start at 0.
                            pdfStream.Position = 0;
                            Attachment attachment = new Attachment(pdfStream, "Invoice.pdf", "application/pdf");
                            mail.Attachments.Add(attachment);
                        }
                    }
                    smtp.Send(mail);
                }
            }
            catch (Exception e)
            {

                // Rethrown so ProcessRequest's catch reports the failure as a 500.
                throw e;
            }
        }
        /// <summary>
        /// Builds an A4 withdrawal invoice from the first row of ds, reading each field by column
        /// name. Every column read here must exist, and the decimal columns must not be DBNull, or
        /// Convert.ToDecimal throws before any PDF is written.
        /// </summary>
        public MemoryStream GenerateInvoicePDF(DataSet ds)
        {
            DataRow row = ds.Tables[0].Rows[0];

            decimal amount = Convert.ToDecimal(row["Amount"]);
            decimal serviceCharge = Convert.ToDecimal(row["SERVICECHARGE"]);
            decimal tds = Convert.ToDecimal(row["TDSCHARGE"]);
            string reqDate = row["RequestDate"].ToString();
            string respDate = row["ResponseDate"].ToString();

            string fullName = row["FULLNAME"].ToString();
            string email = row["Email"].ToString();
            string phoneNo = row["PhoneNo"].ToString();
            string address = row["ADDRESS"].ToString();
            string userId = row["UserId"].ToString();

            string rejectReason = row["CancelRemark"].ToString();
            decimal openingBalance = Convert.ToDecimal(row["OpeningBalance"]);
            decimal closingBalance = Convert.ToDecimal(row["ClosingBalance"]);

            MemoryStream ms = new MemoryStream();
            Document doc = new Document(PageSize.A4, 50f, 50f, 25f, 25f);
            // Setting CloseStream to false keeps the MemoryStream open after doc.Close(), so the
            // caller can still read the PDF.
            PdfWriter.GetInstance(doc, ms).CloseStream = false;
            doc.Open();

            Font heading = FontFactory.GetFont("Arial", 16, Font.BOLD);
            Font normal = FontFactory.GetFont("Arial", 12, Font.NORMAL);

            // The number is "INV", the current local time as 14 digits down to the second, and a
            // random value from 1000 to 9998, because the upper bound of Random.Next is exclusive.
            // It is built fresh on each call and not stored here.
            string invoiceNumber = "INV" + DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999);

            doc.Add(new Paragraph("Sunrise Learning Trust", heading));
            doc.Add(new Paragraph("Withdrawal Invoice", heading));
            doc.Add(new Paragraph("\n"));
            doc.Add(new Paragraph($"Invoice Number: {invoiceNumber}", normal));
            doc.Add(new Paragraph($"Invoice Date: {DateTime.Now.ToString("dd MMM yyyy")}", normal));
            doc.Add(new Paragraph("\n"));

            doc.Add(new Paragraph($"Name: {fullName}", normal));
            doc.Add(new Paragraph($"Mobile: {phoneNo}", normal));
            doc.Add(new Paragraph($"Email: {email}", normal));
            doc.Add(new Paragraph($"Address: {address}", normal));

            // F2 prints two decimals with no group separators, e.g. 1500 becomes "1500.00".
            doc.Add(new Paragraph($"Amount: ₹{amount:F2}", normal));
            // The net figure is the amount minus both stored charges, e.g. 1000 - 50 - 50 = 900.
            // The "5%" in the labels below is fixed text, while the printed figures come from the
            // SERVICECHARGE and TDSCHARGE columns.
            decimal finalAmount = amount - serviceCharge - tds;
            doc.Add(new Paragraph($"Service Charge (5%): ₹{serviceCharge:F2}", normal));
            doc.Add(new Paragraph($"TDS (5%): ₹{tds:F2}", normal));
            doc.Add(new Paragraph($"Net Withdrawal Amount: ₹{finalAmount:F2}", normal));

            doc.Add(new Paragraph("\n"));
            doc.Add(new Paragraph("Thank you for being part of the Sunrise Learning Trust.", normal));
            doc.Add(new Paragraph("This is a system-generated invoice.", normal));

            doc.Close();

            // Rewinds so the attachment reads the PDF from its first byte.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable { get { return false; } }

        public class AccountActivationRequest
        {
            public string Status { get; set; }
            public string Remark { get; set; }
        }
    }
}

/*
 * Handles a PUT that records an approval or rejection for an account activation request and then
 * emails the user about it. Put passes the status and remark to the pr_AccountActivation stored
 * procedure in mode 3, then reads an email, a status and a name back from the same parameter
 * dictionary. When both an email and a nonzero status come back, SendInvoiceNdEmail sends a
 * welcome or rejection message. For status 1 with a nonzero id it also queries the pre-approval
 * record and attaches a PDF built by GenerateInvoicePDF. A mail failure is returned to the caller
 * as a 500 rather than the success message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Web.Http;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ZentaTor.Controllers
{
    public class AccountActivationController : ApiController
    {
        [HttpPut]
        public IHttpActionResult Put(int id, [FromBody] AccountActivationRequest request)
        {
            // These starting values double as "nothing returned": if they are unchanged after the
            // stored procedure runs, the email step below is skipped.
            string outEmail = "";
            string outname = "";
            int status = 0;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "@p_Mode", 3 },
                    { "@p_Status", request.Status},
                    { "@p_Remark", request.Remark},
                    { "@p_AccountActivationRequestId", id },
                    {"@OutEmailForInvoice",outEmail },
                    {"@STATUS",status },
                    {"@Name",outname }
                };
                var dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_AccountActivation", parameters);
                // Convert.ToString gives an empty string for null, so a missing email reads as ""
                // and no email is sent. Convert.ToInt32 gives 0 for null.
                outEmail = Convert.ToString(parameters["@OutEmailForInvoice"]); status = Convert.ToInt32(parameters["@STATUS"]); outname = Convert.ToString(parameters["@Name"]);
                // Both checks must pass. For example, an email with status 0 still updates the
                // record and returns success, but sends no email.
                if( outEmail !="" && status!=0)
                {
                    IHttpActionResult sent = SendInvoiceNdEmail(outEmail, status, outname,id);
                    // SendInvoiceNdEmail reports failures as an ExceptionResult instead of
                    // throwing, so this check is what turns a mail failure into a 500. Any other
                    // result falls through to the success message.
                    if (sent is System.Web.Http.Results.ExceptionResult)
                        return sent;

                }
                return Ok("Account activation status updated successfully.");
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        /// <summary>
        /// Builds and sends the outcome email for one activation request and returns Ok or
        /// InternalServerError rather than throwing. Status 1 picks the welcome text and every
        /// other value picks the rejection text.
        /// </summary>
        public IHttpActionResult SendInvoiceNdEmail(string email,int status,string name,int id)
        {
            try
            {
                // Sender & Receiver
                string subject, body;
                MailAddress from = new MailAddress("info@sunrise-trust.example", "Sunrise Learning Trust");
                // MailAddress throws FormatException for a malformed address, which the catch
                // below returns as a 500.
                MailAddress to = new MailAddress(email);
                MemoryStream pdfStream = null;
                DataSet ds = new DataSet();
                if (status == 1)
                {
                   subject = "Welcome to Sunrise Learning Trust";
                   body = $"Dear {name},\n\n" +
                                 "Congratulations and welcome to the Sunrise Learning Trust family!\n\n" +
                                 "We are excited to have you join our mission to empower youth and build a stronger community.\n\n" +
                                 "If you did not initiate this registration, please disregard this message.\n\n" +
                                 "Thank you for joining us.\n\n" +
                                 "Warm regards,\nSunrise Learning Trust Team";
                }
                else
                {
                     subject = "Registration Rejected – Sunrise Learning Trust";
                     body = $"Dear {name},\n\n" +
                                $"We regret to inform you that your registration with Sunrise Learning Trust has not been approved at this time.\n\n" +
                                $"This may be due to incomplete information or a mismatch in the documents submitted.\n\n" +
                                $"You may review your application and reapply with the correct details if needed.\n\n" +
                                $"If you believe this was a mistake or have questions, please contact our support team.\n\n" +
                                $"Thank you for your interest in joining our mission.\n\n" +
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
                    Credentials = new NetworkCredential(from.Address, "<SMTP_APP_PASSWORD>")
                };

                // Setup mail message
                var mail = new MailMessage(from, to)
                {
                    Subject = subject,
                    Body = body,
                    IsBodyHtml = false
                };
                // Disposing the message at the end of the block also disposes its attachments and
                // their PDF stream, so the stream must not be used after Send.
                using (smtp)
                using (mail)
                {
                    // Only approvals with a real id get an invoice. A rejection, or id 0, sends
                    // the plain text alone.
                    if (status == 1 && id != 0)
                    {
                        RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
                        // Loads the pre-approval row and its course. The address is state name,
                        // city name and pincode joined with commas, e.g.
                        // "StateName,CityName,123456".
                        ds = dataAccess.Execute($@"
                    SELECT FORMAT(a.RegistrationDate,'dd-MMM-yyyy') as RegistrationDate, A.PhoneNo,
                           (SELECT Name FROM tbl_State S WHERE S.StateId = A.StateId) + ',' +
                           (SELECT Name FROM tbl_City S WHERE S.CityId = A.CityId) + ',' +
                           A.Pincode AS address, a.Email, Course, Price
                    FROM tbl_UserAccountPreApprove A
                    INNER JOIN tbl_Courses C WITH (NOLOCK) ON a.CourseId = C.CourseId
                    WHERE UserAccountPreApproveId = {id}");
                        // If no row matches, the email still goes out, just without the
                        // attachment.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[0].Rows[0];
                            string regDate = row["RegistrationDate"].ToString();
                            string mobile = row["PhoneNo"].ToString();
                            string address = row["address"].ToString();
                            string courseName = row["Course"].ToString();
                            // Convert.ToDecimal throws on a DBNull price, which ends in a 500 with
                            // no email sent.
                            decimal amount = Convert.ToDecimal(row["Price"]);
                            pdfStream = GenerateInvoicePDF(name, regDate, mobile, address, email, courseName, amount);
                            // The attachment reads from the stream's current position, so it must
                            // start at 0.
                            pdfStream.Position = 0;
                            Attachment attachment = new Attachment(pdfStream, "Invoice.pdf", "application/pdf");
                            mail.Attachments.Add(attachment);
                        }
                    }
                    smtp.Send(mail);
                }
                return Ok("Email sent successfully.");
            }
            catch (Exception e)
            {
                return InternalServerError(e);

            }
        }
        /// <summary>
        /// Renders an A4 invoice as a two-column label/value table and returns the still-open
        /// stream positioned at its start. The caller owns the stream and disposes it.
        /// </summary>
        public MemoryStream GenerateInvoicePDF(string userName, string regDate, string mobile, string address, string email, string courseName,decimal amount)
        {
            Document doc = new Document(PageSize.A4, 25, 25, 30, 30);
            MemoryStream ms = new MemoryStream();
            // Setting CloseStream to false keeps the MemoryStream open when doc.Close() finishes
            // the PDF, so it can still be read afterwards.
            PdfWriter.GetInstance(doc, ms).CloseStream = false;
            doc.Open();

            // Title
            Paragraph title = new Paragraph();
            title.Add(new Chunk("Sunrise Learning Invoice Details"));
            title.Alignment = Element.ALIGN_CENTER;
            doc.Add(title);
            doc.Add(new Paragraph(" "));

            // Table
            PdfPTable table = new PdfPTable(2);
            table.WidthPercentage = 100;
            table.AddCell("Name:");
            table.AddCell(userName);
            table.AddCell("Registration Date:");
            table.AddCell(regDate);
            table.AddCell("Mobile:");
            table.AddCell(mobile);
            table.AddCell("Email:");
            table.AddCell(email);
            table.AddCell("Address:");
            table.AddCell(address);
            table.AddCell("Course Name:");
            table.AddCell(courseName);
            table.AddCell("Amount Paid:");
            // N2 gives two decimals with group separators in the current culture, e.g. 1500
            // becomes "1,500.00" under an en-US culture.
            table.AddCell("₹ " + amount.ToString("N2"));

            doc.Add(table);
            doc.Add(new Paragraph("\nThank you for your purchase!"));

            doc.Close();
            // Rewinds so the caller can read the finished PDF from the start.
            ms.Position = 0;
            return ms;
        }
        /// <summary>
        /// PUT body. Status and Remark are passed to the stored procedure as strings, unchanged.
        /// </summary>
        public class AccountActivationRequest
        {
            public string Status { get; set; }
            public string Remark { get; set; }
        }

    }

    }

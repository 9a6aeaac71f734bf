/*
 * Runs an admin-only screen for reviewing account activation requests. It loads them into a grid
 * filtered by date range, status and one optional search criterion, and every filter, date, status
 * or paging event re-runs LoadRequests, which rebuilds its parameters from the current control
 * values. Approving updates the request through pr_AccountActivation, reads the applicant's email
 * back and sends a welcome mail with a PDF invoice built by GenerateInvoicePDF. Rejecting takes
 * two postbacks: the row command stores the id in ViewState and opens the remark modal, then
 * btnReject_Click uses that id and the remark. Errors reach the browser as toasts through
 * ShowMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Web.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenneLin.GARNEZOServices;
using ClosedXML.Excel;

namespace RenneLin.User
{
    public partial class AccountActivationRequest : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before Page_Load on every request, postbacks included, so any user whose Role is
        /// not exactly "ADMIN" (the comparison is case-sensitive) is redirected before any grid,
        /// mail or export handler runs; Response.Redirect(string) also ends the current response.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (AuthenticationHelper.CurrentUser().Role != "ADMIN")
            {
                Response.Redirect("/User/Dashboard");
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // The defaults are set only on first load; on postbacks the text boxes keep
                    // what was posted. For example, on the 15th of a month the range runs from the
                    // 1st to the 15th of that month, both written as yyyy-MM-dd.
                    DateTime startOfMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    string formattedDate = startOfMonth.ToString("yyyy-MM-dd");
                    FromDate.Text = formattedDate;
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    LoadRequests();
                    // The three filter lists are filled only here, so across postbacks their items
                    // come from the controls' own state rather than from fresh queries.
                    loadState();
                    loadCity();
                    loadCourses();
                }
            }
            catch (Exception ex)
            {
                // Single quotes are escaped because ShowMessage places msg inside a single-quoted
                // JavaScript string, and a bare quote would end that literal and break the startup
                // script.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Always sends mode 1, both date texts as typed and Status, with an empty Status selection
        /// sent as null. At most one extra filter parameter is added, chosen by uxcriteria; an
        /// empty or unmatched criterion adds none. Text criteria all read uxSerachCriteria, while
        /// State, City and Course read their dropdowns, whose "All" item carries an empty string.
        /// </summary>
        private void LoadRequests()
        {
            DataSet ds = new DataSet();
            var query = new Dictionary<string, object>
            {
                { "@p_Mode", 1 },
                { "@p_FromDate", FromDate.Text },
                { "@p_ToDate", ToDate.Text },
                { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
            };
            // Example: criterion "PhoneNo" with text "98" gives the parameters mode 1, from date,
            // to date, status and @p_PhoneNo = "98"; criterion "State" instead sends the selected
            // StateId and ignores the text box.
            switch (uxcriteria.SelectedValue)
            {
                case "Name":
                    query.Add("@p_Name", uxSerachCriteria.Text);
                    break;
                case "Email":
                    query.Add("@p_Email", uxSerachCriteria.Text);
                    break;
                case "PhoneNo":
                    query.Add("@p_PhoneNo", uxSerachCriteria.Text);
                    break;
                case "State":
                    query.Add("@p_StateId", drpState.SelectedValue);
                    break;
                case "City":
                    query.Add("@p_CityId", drpCity.SelectedValue);
                    break;
                case "Pincode":
                    query.Add("@p_Pincode", uxSerachCriteria.Text);
                    break;
                case "RefBy":
                    query.Add("@p_RefBy", uxSerachCriteria.Text);
                    break;
                case "RefByPhoneNo":
                    query.Add("@p_RefByPhoneNo", uxSerachCriteria.Text);
                    break;
                case "Course":
                    query.Add("@p_CourseId", drpCourses.SelectedValue);
                    break;
                case "UtrNo":
                    query.Add("@p_UtrNumber", uxSerachCriteria.Text);
                    break;
            }
            DataAccess dataAccess = new DataAccess();
            ds = dataAccess.ExecuteSP("pr_AccountActivation", query);
            // When the procedure returns no table or zero rows, the grid is rebound to null so
            // rows from an earlier filter disappear, and an error toast is shown.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Requests.DataSource = ds;
                Requests.DataBind();
            }
            else
            {
                Requests.DataSource = null;
                Requests.DataBind();
                ShowMessage("error", "Records does not exists !");
            }
        }
        /// <summary>
        /// Builds a call to the client-side showMessage function and registers it as a startup
        /// script with the fixed key "alert". msg is inserted as is, so callers escape quotes
        /// first.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        /// <summary>
        /// Each date change just reloads the grid with the new range, keeping the other filters as
        /// they stand.
        /// </summary>
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Reloads with the new status; choosing the empty item removes the status filter, because
        /// LoadRequests sends null for it.
        /// </summary>
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// CommandArgument is parsed as the request's id, and any other command name is ignored.
        /// Approve acts at once. Reject only opens the remark modal and keeps the id, because the
        /// remark text is not posted until the modal is submitted.
        /// </summary>
        protected void Requests_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            String Email = "";
            String Name = "";
            int status = 0;
            DataSet ds = new DataSet();
            DataAccess dataAccess = new DataAccess();
            try
            {
                if (e.CommandName == "Approve" || e.CommandName == "Reject")
                {
                    int Id = Convert.ToInt32(e.CommandArgument);
                    if (e.CommandName == "Approve")
                    {
                        var query = new Dictionary<string, object>
                        {
                            {"@p_Mode", 2},
                            { "@p_Status", "APPROVED" },
                            {"@p_UserAccountPreApproveId", Id}
                        };

                        // The status update runs before the reload, so the refreshed row shows its
                        // new status and Requests_RowDataBound disables that row's buttons.
                        dataAccess.ExecuteSP("pr_AccountActivation", query);
                        LoadRequests();

                        status = 1;
                        // The recipient is read back by id after the update. For a found row Id is
                        // reassigned to the stored key, which is the same value. If no row is
                        // found, Email stays "" and no mail is sent, yet the success toast still
                        // appears.
                        String sqlEmail = @" SELECT Email,FirstName+' '+LastName 'Name',userAccountPreApproveId  FROM tbl_UserAccountPreApprove WITH (NOLOCK) " +
                        string.Format(" WHERE UserAccountPreApproveId = {0}", Id);
                        ds = dataAccess.Execute(sqlEmail);
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[0].Rows[0];
                            Email = row["Email"].ToString();
                            Name = row["Name"].ToString();
                            Id = Convert.ToInt32(row["userAccountPreApproveId"]); ;
                        }

                        if (Email != "")
                        {
                            // Status 1 makes SendInvoiceNdEmail choose the welcome text and attach
                            // an invoice.
                            SendInvoiceNdEmail(Email, status, Name, Id);
                        }
                        // This runs even when sending failed, because SendInvoiceNdEmail catches
                        // its own exceptions and shows its own error toast.
                        ShowMessage("success", "Account activation request approved successfully !");
                    }
                    else if (e.CommandName == "Reject")
                    {
                        // Trigger modal to collect remark
                        RemarkView.Attributes["class"] = RemarkView.Attributes["class"] + " active";
                        status = 0;
                        // The id reaches the modal's submit postback only through ViewState;
                        // btnReject_Click does nothing when it is missing or not positive.
                        ViewState["UserAccountPreApproveId"] = Id;
                    }  
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }


        /// <summary>
        /// Status 1 selects the welcome text and any other value the rejection text. SMTP host,
        /// port and SSL flag come from appSettings; int.Parse and bool.Parse throw on a missing or
        /// malformed value, and the catch turns that into a toast instead of an exception reaching
        /// the caller. An invoice is attached only for status 1 with a non-zero id.
        /// </summary>
        public void SendInvoiceNdEmail(string email, int status, string name, int id)
        {
            try
            {
                string subject, body;

                //ADMIN
                MailAddress fromAddress = new MailAddress("info@brightpathtrust.example", "Bright Path Trust");
                MailAddress toAddress = new MailAddress(email);

                MemoryStream pdfStream = null;
                DataSet ds = new DataSet();

                if (status == 1)
                {
                    subject = "Welcome to Bright Path Trust";
                    body = $"Dear " + name + ",\n\nCongratulations and welcome to the Bright Path Trust family!\n\nWe are excited to have you join our mission to empower youth and build a stronger community.\n\nIf you did not initiate this registration, please disregard this message.\n\nThank you for joining us.\n\nWarm regards,\nBright Path Trust Team";
                }
                else
                {
                    subject = "Registration Rejected – Bright Path Trust";
                    body = $"Dear " + name + ",\n\nWe regret to inform you that your registration with Bright Path Trust has not been approved at this time.\n\nThis may be due to incomplete information or a mismatch in the documents submitted.\n\nYou may review your application and reapply with the correct details if needed.\n\nIf you believe this was a mistake or have questions, please contact our support team.\n\nThank you for your interest in joining our mission.\n\nWarm regards,\nBright Path Trust Team";
                }

                // Setup SMTP client
                var smtp = new SmtpClient
                {
                    Host = System.Configuration.ConfigurationManager.AppSettings["SmtpHost"],
                    Port = int.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpPort"]),
                    EnableSsl = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpEnableSsl"]),
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(fromAddress.Address, "YOUR_SMTP_APP_PASSWORD")
                };

                // When the block ends, both the client and the message are disposed; disposing the
                // message also disposes its attachments, and with them the PDF stream.
                using (smtp)
                using (var mail = new MailMessage(fromAddress, toAddress))
                {
                    mail.Subject = subject;
                    mail.Body = body;
                    mail.IsBodyHtml = false;

                    // Rejection mail never enters this branch, and an id of 0 (for example from an
                    // empty lookup) skips the invoice.
                    if (status == 1 && id != 0)
                    {
                        DataAccess dataAccess = new DataAccess();
                        // Generate invoice
                        ds = dataAccess.Execute(String.Format(@"
                           SELECT FORMAT(a.RegistrationDate,'dd-MMM-yyyy') as RegistrationDate, A.PhoneNo,
                           (SELECT Name FROM tbl_State S WHERE S.StateId = A.StateId) + ',' +
                           (SELECT Name FROM tbl_City S WHERE S.CityId = A.CityId) + ',' +
                           A.Pincode AS address, a.Email, Course, Price
                           FROM tbl_UserAccountPreApprove A
                           INNER JOIN tbl_Courses C WITH (NOLOCK) ON a.CourseId = C.CourseId
                           WHERE UserAccountPreApproveId = {0}", id)); ;
                        // If the invoice query returns no row, the mail still goes out, only
                        // without an attachment. The address value is the state name, city name
                        // and pincode joined with commas.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[0].Rows[0];
                            // The variable named userName holds the formatted RegistrationDate. It
                            // is passed in GenerateInvoicePDF's regDate position, while the
                            // caller's name fills that method's userName slot.
                            string userName = row["RegistrationDate"].ToString();
                            string mobile = row["PhoneNo"].ToString();
                            string address = row["address"].ToString(); 
                            string course = row["Course"].ToString();
                            // Convert.ToDecimal throws on a NULL price, and the method's catch
                            // reports it, so no mail is sent in that case.
                            decimal amount = Convert.ToDecimal(row["Price"]);

                            // GenerateInvoicePDF returns null on any failure, and the mail is then
                            // sent without an invoice.
                            pdfStream = GenerateInvoicePDF(name,userName,mobile, address,email, course, amount);
                            if(pdfStream != null)
                            {
                                // GenerateInvoicePDF already rewinds the stream; resetting again
                                // makes sure the attachment reads the PDF from its first byte.
                                pdfStream.Position = 0; // Reset the stream position before reading

                                // Attach the PDF invoice
                                Attachment attachment = new Attachment(pdfStream, "Invoice.pdf", "application/pdf");
                                mail.Attachments.Add(attachment);
                            }
                        }
                    }

                    //Send
                    smtp.Send(mail);
                }
            }
            catch(Exception ex)
            {
                // Failures in the lookup, the PDF data conversion or SMTP end here as a toast and
                // are not rethrown, so callers cannot tell whether the mail was sent.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Renders an A4 page with 25-point side margins and 30-point top and bottom margins: a
        /// centred title, a blank spacer paragraph, a full-width two-column table of label and
        /// value cells filled row by row, and a closing thank-you line. Any exception returns null
        /// instead of a partial stream.
        /// </summary>
        public MemoryStream GenerateInvoicePDF(string userName, string regDate, string mobile, string address, string email, string courseName, decimal amount)
        {
            try
            {
                var doc = new Document(PageSize.A4, 25f, 25f, 30f, 30f);
                var stream = new MemoryStream();
                var writer = PdfWriter.GetInstance(doc, stream);
                // Without this, closing the document would also close the MemoryStream, and the
                // finished bytes could no longer be read or attached.
                writer.CloseStream = false;

                doc.Open();

                // Title
                var title = new Paragraph("Bright Path Invoice Details");
                title.Alignment = Element.ALIGN_CENTER;
                doc.Add(title);

                doc.Add(new Paragraph(" ")); // spacer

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
                // N2 formats with group separators and two decimals in the current culture; for
                // example, 1500 becomes "₹ 1,500.00" under en-US.
                table.AddCell("₹ " + amount.ToString("N2"));

                doc.Add(table);

                // Footer
                doc.Add(new Paragraph("\nThank you for your purchase!"));

                // Closing the document flushes the PDF into the stream; before this the stream
                // does not yet hold a finished file.
                doc.Close();

                stream.Position = 0;
                return stream;
            }
            catch(Exception ex)
            { return null; }
           
        }

        /// <summary>
        /// Acts only when the page validators pass and an id was stored by the Reject row command.
        /// It sends mode 2 with REJECTED, the remark and that id, reloads the grid, then looks up
        /// the recipient the same way Approve does. status stays 0, so the rejection text is sent
        /// without an invoice.
        /// </summary>
        protected void btnReject_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsValid)
                {
                    if (ViewState["UserAccountPreApproveId"] != null &&
                   Convert.ToInt32(ViewState["UserAccountPreApproveId"]) > 0)
                    {
                        String Email = "";
                        String Name = "";
                        int status = 0;
                        int Id = 0;

                        var query = new Dictionary<string, object>
                        {
                            {"@p_Mode", 2},
                            { "@p_Status", "REJECTED" },
                            { "@p_Remark", Remark.Text },
                            { "@p_UserAccountPreApproveId", ViewState["UserAccountPreApproveId"] }
                        };

                        DataAccess dataAccess = new DataAccess();
                        dataAccess.ExecuteSP("pr_AccountActivation", query);
                        LoadRequests();

                        String sqlEmail = @" SELECT Email,FirstName+' '+LastName 'Name',userAccountPreApproveId  FROM tbl_UserAccountPreApprove WITH (NOLOCK) " +
                        string.Format(" WHERE UserAccountPreApproveId = {0}", ViewState["UserAccountPreApproveId"]);
                        DataSet ds = dataAccess.Execute(sqlEmail);
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[0].Rows[0];
                            Email = row["Email"].ToString();
                            Name = row["Name"].ToString();
                            Id = Convert.ToInt32(row["userAccountPreApproveId"]);
                        }

                        if (Email != "")
                        {
                            SendInvoiceNdEmail(Email, status, Name, Id);
                        }
                        // As with Approve, the success toast does not depend on whether a
                        // recipient was found or the mail went out.
                        ShowMessage("success", "Account activation request rejected successfully !");

                        // Hide modal
                        RemarkView.Attributes["class"] = RemarkView.Attributes["class"] + "modal";
                    }
                }         
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Status is lowercased before the comparison, so "Pending" and "PENDING" both keep the
        /// buttons active. Any other value, including a missing Status, disables both buttons and
        /// appends "disabled" to their CSS class.
        /// </summary>
        protected void Requests_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                var status = DataBinder.Eval(e.Row.DataItem, "Status")?.ToString()?.ToLower();

                var btnApprove = (System.Web.UI.WebControls.Button)e.Row.FindControl("btnApprove");
                var btnReject = (System.Web.UI.WebControls.Button)e.Row.FindControl("btnReject");

                if (status != "pending")
                {
                    if (btnApprove != null) btnApprove.Enabled = false;
                    if (btnReject != null) btnReject.Enabled = false;
                    btnApprove.CssClass = btnApprove.CssClass + " disabled";
                    btnReject.CssClass = btnReject.CssClass + " disabled";
                }
            }
        }

        /// <summary>
        /// Switching the criterion clears every filter input, so a value left from the old
        /// criterion cannot leak into the next query. Setting SelectedValue to "" picks the "All"
        /// item added by the load methods. Only switching back to no criterion reloads the grid at
        /// once; choosing a criterion just shows its input view and waits for Search or a dropdown
        /// change.
        /// </summary>
        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                uxSerachCriteria.Text = string.Empty;
                drpState.SelectedValue = string.Empty;
                drpCity.SelectedValue = string.Empty;
                drpCourses.SelectedValue = string.Empty;

                if (string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    // An index of -1 shows none of the views, so no criterion input is visible.
                    ViewCriteria.ActiveViewIndex = -1;
                    LoadRequests();

                }
                else
                {
                    switch (uxcriteria.SelectedValue)
                    {
                        case "Name":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "Email":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "PhoneNo":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "State":
                            ViewCriteria.SetActiveView(ViewStates);
                            break;
                        case "City":
                            ViewCriteria.SetActiveView(ViewCity);
                            break;
                        case "Pincode":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "RefBy":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "RefByPhoneNo":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                        case "Course":
                            ViewCriteria.SetActiveView(ViewCourses);
                            break;
                        case "UtrNo":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            break;
                    }
                    
                }

            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Reloads with whatever the active criterion input holds.
        /// </summary>
        protected void uSearch_Click(object sender, EventArgs e)
        {
            try 
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Only the text box is emptied; the criterion stays, so a text criterion is then sent as
        /// an empty string rather than dropped.
        /// </summary>
        protected void uxClear_Click(object sender, EventArgs e)
        {
            try
            {
                uxSerachCriteria.Text= string.Empty;
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// The State, City and Course dropdowns reload the grid as soon as their selection changes,
        /// with no Search click needed.
        /// </summary>
        protected void drpState_SelectedIndexChanged(object sender, EventArgs e)
        {
            try 
            { 
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void drpCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void drpCourses_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Binds the Name and StateId columns of the first table. The "All" item with an empty
        /// value is inserted at index 0 only after a non-empty bind; when the query returns no rows
        /// the list stays unbound and has no "All" item.
        /// </summary>
        private void loadState()
        {
            Dictionary<string, object> query = new Dictionary<string, object>
            {
                { "@p_Option", 3 }
            };
            query.Add("@paramvalue", 6);
            DataAccess dataAccess = new DataAccess();
            DataSet ds = dataAccess.ExecuteSP("pr_UsersDetails", query);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpState.DataSource = ds.Tables[0];
                drpState.DataTextField = "Name";
                drpState.DataValueField = "StateId";
                drpState.DataBind();
                drpState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All", ""));
            }
        }

        private void loadCity()
        {
            Dictionary<string, object> query = new Dictionary<string, object>
            {
                { "@p_Option", 3 }
            };
            query.Add("@paramvalue", 5);
            DataAccess dataAccess = new DataAccess();
            DataSet ds = dataAccess.ExecuteSP("pr_UsersDetails", query);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCity.DataSource = ds.Tables[0];
                drpCity.DataTextField = "Name";
                drpCity.DataValueField = "CityId";
                drpCity.DataBind();
                drpCity.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All", ""));
            }
        }

        private void loadCourses()
        {
            DataAccess dataAccess = new DataAccess();
            DataSet ds = dataAccess.Execute("select ProductID,ProductName+'('+Description+')' ProductName   from tbl_products");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCourses.DataSource = ds.Tables[0];
                drpCourses.DataTextField = "ProductName";
                drpCourses.DataValueField = "ProductID";
                drpCourses.DataBind();
                drpCourses.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All", ""));
            }
        }

        /// <summary>
        /// The export uses mode 3 with only the date range and status; the uxcriteria filter that
        /// LoadRequests adds is not sent, so the file can contain rows the grid does not show.
        /// </summary>
        protected void Download_Click(object sender, EventArgs e)
        {
            try
            {
                DataSet ds = new DataSet();
                var query = new Dictionary<string, object>
            {
                { "@p_Mode", 3 },
                { "@p_FromDate", FromDate.Text },
                { "@p_ToDate", ToDate.Text },
                { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
            };
                DataAccess dataAccess = new DataAccess();
                ds = dataAccess.ExecuteSP("pr_AccountActivation", query);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Export export = new Export();
                    export.ToExcel(ds.Tables[0], "Account Activation Request");
                }
                else
                {
                    ShowMessage("error", "No data found to export.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// The grid is bound from code, so changing page means setting PageIndex first and then
        /// rebinding the full result, which the grid cuts down to that page.
        /// </summary>
        protected void Requests_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            try 
            {
                Requests.PageIndex = e.NewPageIndex;
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}

/*
 * Lets the current user submit KYC details and five document images and see the review state, all
 * through pr_KYCDetails. On the first request GetKYCSDetails fetches the user's record with mode 2
 * and sets the status badge, form values, document previews and which inputs stay editable. A
 * postback with event source btnAFUpload, or a uxSave click, runs AadharFrontUpload. It turns five
 * base64 hidden-field values into bytes, requires every one, and saves them with the text fields
 * under mode 1. After a successful save it calls GetKYCSDetails again so the page shows the stored
 * record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using RenneLin.GARNEZOServices;



namespace RenneLin.User
{
    public partial class KycDetails : System.Web.UI.Page
    {
        /// <summary>
        /// The first visit loads the saved record. On a postback only the event source btnAFUpload
        /// is checked here, while uxSave reaches the same submit through its click handler.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                GetKYCSDetails();
            }
            else
            {
                string EventSource = Request[postEventSourceID];
                if (EventSource == "btnAFUpload")
                {
                    AadharFrontUpload();
                }
            }
        }
        /// <summary>
        /// Submits all five documents and every text field in one call, not only the Aadhar front.
        /// Checks run in a fixed order: Aadhar front, Aadhar back, Pan front, Pan back, passbook.
        /// The first blank value stops with its own message and nothing is saved, so a form missing
        /// both Pan images reports only Select Pan Front.
        /// </summary>
        private void AadharFrontUpload()
        {
            try
            {
                byte[] aadharFrontRAW = null; // Aadhar Front Side
                byte[] aadharBackRAW = null;   // Aadhar Back Side
                byte[] panFrontRAW = null; // Pan Front Side
                byte[] panBackRAW = null;   // Pan Back Side
                byte[] passbookRAW = null; //cancelled cheque passbook

                string aadharFrontBase64 = SelectedAadharFront.Value;
                string aadharBackBase64 = SelectedAadharBack.Value;
                string panFrontBase64 = SelectedPanFront.Value;
                string panBackBase64 = SelecedPanBack.Value;
                string passbookBase64 = SelectedPassbook.Value;

                // Each hidden field must hold plain base64 with no data: prefix. Otherwise
                // Convert.FromBase64String throws a FormatException, which the catch reports.
                if (!string.IsNullOrWhiteSpace(aadharFrontBase64))
                    aadharFrontRAW = Convert.FromBase64String(aadharFrontBase64);
                else
                {
                    ShowMessage("error", "Select Aadhar Front");
                    return;
                }

                if (!string.IsNullOrWhiteSpace(aadharBackBase64))
                    aadharBackRAW = Convert.FromBase64String(aadharBackBase64);
                else
                {
                    ShowMessage("error", "Select Aadhar Back");
                    return;
                }

                if (!string.IsNullOrWhiteSpace(panFrontBase64))
                    panFrontRAW = Convert.FromBase64String(panFrontBase64);
                else
                {
                    ShowMessage("error", "Select Pan Front");
                    return;
                }

                if (!string.IsNullOrWhiteSpace(panBackBase64))
                    panBackRAW = Convert.FromBase64String(panBackBase64);
                else
                {
                    ShowMessage("error", "Select Pan Back");
                    return;
                }

                if (!string.IsNullOrWhiteSpace(passbookBase64))
                    passbookRAW = Convert.FromBase64String(passbookBase64);
                else
                {
                    ShowMessage("error", "Select Bank Passbook");
                    return;
                }

                // Mode 1 for the current user's UserAccountId. The five images go as byte arrays,
                // and the text boxes and nominee relation go as entered, with no format checks
                // here.
                Dictionary<string, object> KycDetails = new Dictionary<string, object>
                        {
                            { "@p_Mode", 1 },
                            { "@UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId },
                            { "@AadhaarFrontIMG", aadharFrontRAW },
                            { "@AadhaarBackIMG" , aadharBackRAW },
                            { "@PANFrontIMG"    , panFrontRAW },
                            { "@PANBACKIMG"     , panBackRAW } ,
                            { "@BankAccountIMG" , passbookRAW },
                            { "@AadharNumber"   , uxAadharNumber.Text },
                            { "@Address"        , uxAddress.Text },
                            { "@PANCardNo"      , uxPANCardNo.Text },
                            { "@NOMINEEName"    , uxNomineeName.Text },
                            { "@NomineeRelationid", uxNomineeRelation.SelectedValue },
                            { "@AccountNumber"  , uxAccountNumber.Text },
                            { "@ENTERBANKNAME"  , uxBankName.Text },
                            { "@ENTERBANKHOLDERNAME", uxBankHolderName.Text },
                            { "@IFSCCODE"       ,uxIFSCCode.Text }
                        };

                var da = new DataAccess();
                da.ExecuteSP("pr_KYCDetails", KycDetails);

                // The apostrophe is escaped by hand because this text skips the Replace used in
                // the catch blocks, and ShowMessage wraps it in single quotes.
                ShowMessage("success", "Thanks for submitting your documents we\\'ll verify it and complete your KYC as soon as possible.");
                // Set before the reload, which never touches uxPanLabel.
                uxPanLabel.Text = "PENDING";

                // Reloads the stored record so the badge, locked fields and previews come from the
                // database rather than the posted form.
                GetKYCSDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Queues the page's client showMessage call as a startup script under the fixed key alert,
        /// so only the first message registered in a request is shown.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", script, true);
        }

        /// <summary>
        /// Reads only the first row of the first table that mode 2 returns for the current user.
        /// APPROVED and every other non-REJECTED status both disable all nine inputs and hide the
        /// five select buttons and uxSave. They differ only in badge text, class, message and
        /// document labels. With no row nothing changes, so the form stays open for a first
        /// submission. Failures are caught and shown.
        /// </summary>
        private void GetKYCSDetails()
        {
            byte[] KYCdetail;
            string base64String;
            try
            {
                DataSet ds = new DataSet();

                Dictionary<string, object> KycDetails = new Dictionary<string, object>
                {
                    { "@p_Mode", 2 },
                    { "@UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId }
                };

                DataAccess da = new DataAccess();
                ds = da.ExecuteSP("pr_KYCDetails", KycDetails);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // APPROVED is matched exactly. Other casing or an unknown value falls to the
                    // processing branch.
                    if (ds.Tables[0].Rows[0]["Status"].ToString() == "APPROVED")
                    {
                        KYCStatus.InnerText = "Done";
                        KYCStatus.Attributes["class"] = "status-badge completed";
                        KYCRemarks.InnerText = "Thank you. Your KYC information has been verified and approved.";
                        StatusAadhaarBackSide.Text = StatusAadhaarFrontSide.Text = StatusPanBackSide.Text = StatusPanFrontSide.Text = StatusPassbook.Text = "Accepted";
                        StatusAadhaarBackSide.CssClass = StatusAadhaarFrontSide.CssClass = StatusPanBackSide.CssClass = StatusPanFrontSide.CssClass = StatusPassbook.CssClass = "status-badge completed";
                        uxAadharNumber.Enabled = false;
                        uxPANCardNo.Enabled = false;
                        uxNomineeName.Enabled = false;
                        uxNomineeRelation.Enabled = false;
                        uxBankName.Enabled = false;
                        uxIFSCCode.Enabled = false;
                        uxAccountNumber.Enabled = false;
                        uxBankHolderName.Enabled = false;
                        uxAddress.Enabled = false;
                        // Hiding the select buttons and uxSave leaves no control on the page to
                        // submit again.
                        btnSelectAadharFront.Visible = btnSelectAadharBack.Visible = btnSelectPanFront.Visible = btnSelectPanBack.Visible = btnSelectPassbook.Visible = uxSave.Visible = false;
                    }
                    else if (ds.Tables[0].Rows[0]["Status"].ToString() == "REJECTED")
                    {
                        // Shows the stored Remark, hides the per-document labels and returns
                        // before the fields and previews are filled. The inputs and buttons stay
                        // enabled, so the user can submit again.
                        KYCStatus.InnerText = "Rejected";
                        KYCStatus.Attributes["class"] = "status-badge cancelled";
                        KYCRemarks.InnerText = ds.Tables[0].Rows[0]["Remark"].ToString();
                        StatusAadhaarFrontSide.Visible = StatusAadhaarBackSide.Visible = StatusPanFrontSide.Visible = StatusPanBackSide.Visible = StatusPassbook.Visible = false;
                        return;
                    }
                    else
                    {
                        KYCStatus.InnerText = "Processing";
                        KYCStatus.Attributes["class"] = "status-badge processing";
                        KYCRemarks.InnerText = "Your KYC is Under Verification. Thanks for submitting your documents we'll verify it and complete your KYC as soon as possible.";
                        StatusAadhaarBackSide.Text = StatusAadhaarFrontSide.Text = StatusPanBackSide.Text = StatusPanFrontSide.Text = StatusPassbook.Text = "Under Review";
                        StatusAadhaarBackSide.CssClass = StatusAadhaarFrontSide.CssClass = StatusPanBackSide.CssClass = StatusPanFrontSide.CssClass = StatusPassbook.CssClass = "status-badge processing";
                        uxAadharNumber.Enabled = false;
                        uxPANCardNo.Enabled = false;
                        uxNomineeName.Enabled = false;
                        uxNomineeRelation.Enabled = false;
                        uxBankName.Enabled = false;
                        uxIFSCCode.Enabled = false;
                        uxAccountNumber.Enabled = false;
                        uxBankHolderName.Enabled = false;
                        uxAddress.Enabled = false;
                        btnSelectAadharFront.Visible = btnSelectAadharBack.Visible = btnSelectPanFront.Visible = btnSelectPanBack.Visible = btnSelectPassbook.Visible = uxSave.Visible = false;
                    }
                    // Reached only for approved and processing records, whose inputs are already
                    // disabled.
                    uxAadharNumber.Text = ds.Tables[0].Rows[0]["AadharNumber"].ToString();
                    uxPANCardNo.Text = ds.Tables[0].Rows[0]["PANCardNo"].ToString();
                    uxNomineeName.Text = ds.Tables[0].Rows[0]["NOMINEENAME"].ToString();
                    // If the stored NomineeRelationid is not among the list's values, setting
                    // SelectedValue throws. The catch then shows the error, and the fields and
                    // previews after this line stay unset.
                    uxNomineeRelation.SelectedValue = ds.Tables[0].Rows[0]["NomineeRelationid"].ToString();
                    uxBankName.Text = ds.Tables[0].Rows[0]["ENTERBANKNAME"].ToString();
                    uxIFSCCode.Text = ds.Tables[0].Rows[0]["IFSCCODE"].ToString();
                    uxAccountNumber.Text = ds.Tables[0].Rows[0]["AccountNumber"].ToString();
                    uxBankHolderName.Text = ds.Tables[0].Rows[0]["ENTERBANKHOLDERNAME"].ToString();
                    uxAddress.Text = ds.Tables[0].Rows[0]["Address"].ToString();

                    // DBNull is checked first because casting it to byte[] would throw. Each
                    // stored image is shown inline as a base64 data URL declared as image/jpeg.
                    if (ds.Tables[0].Rows[0]["AadhaarFrontIMG"] != DBNull.Value && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["AadhaarFrontIMG"].ToString()))
                    {
                        KYCdetail = (byte[])ds.Tables[0].Rows[0]["AadhaarFrontIMG"];
                        base64String = Convert.ToBase64String(KYCdetail);
                        ImgAadhaarFrontSide.ImageUrl = "data:image/jpeg;base64," + base64String;
                    }
                    if (ds.Tables[0].Rows[0]["AadhaarBackIMG"] != DBNull.Value && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["AadhaarBackIMG"].ToString()))
                    {
                        KYCdetail = (byte[])ds.Tables[0].Rows[0]["AadhaarBackIMG"];
                        base64String = Convert.ToBase64String(KYCdetail);
                        ImgAadhaarBackSide.ImageUrl = "data:image/jpeg;base64," + base64String;
                    }
                    if (ds.Tables[0].Rows[0]["PANFrontIMG"] != DBNull.Value && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["PANFrontIMG"].ToString()))
                    {
                        KYCdetail = (byte[])ds.Tables[0].Rows[0]["PANFrontIMG"];
                        base64String = Convert.ToBase64String(KYCdetail);
                        ImgPanFrontSide.ImageUrl = "data:image/jpeg;base64," + base64String;
                    }
                    if (ds.Tables[0].Rows[0]["PANBACKIMG"] != DBNull.Value && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["PANBACKIMG"].ToString()))
                    {
                        KYCdetail = (byte[])ds.Tables[0].Rows[0]["PANBACKIMG"];
                        base64String = Convert.ToBase64String(KYCdetail);
                        ImgPanBackSide.ImageUrl = "data:image/jpeg;base64," + base64String;
                    }
                    if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["BankAccountIMG"] != DBNull.Value && !string.IsNullOrWhiteSpace(ds.Tables[0].Rows[0]["BankAccountIMG"].ToString()))
                    {
                        KYCdetail = (byte[])ds.Tables[0].Rows[0]["BankAccountIMG"];
                        base64String = Convert.ToBase64String(KYCdetail);
                        ImgPassbook.ImageUrl = "data:image/jpeg;base64," + base64String;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }

        }
        /// <summary>
        /// Maps the first row's Status to one color for all three labels, matched case-sensitively:
        /// PENDING orange, APPROVED green, REJECTED red, anything else gray. A DataSet without
        /// tables or rows throws on the first lookup, and the catch reports it.
        /// </summary>
        private void ColorSetter(DataSet ds)
        {
            try
            {
                Color textColor;
                if (ds.Tables[0].Rows[0]["Status"].ToString() == "PENDING")
                {
                    textColor = Color.Orange;
                }
                else if (ds.Tables[0].Rows[0]["Status"].ToString() == "APPROVED")
                {
                    textColor = Color.Green;
                }
                else if (ds.Tables[0].Rows[0]["Status"].ToString() == "REJECTED")
                {
                    textColor = Color.Red;
                }
                else
                {
                    textColor = Color.Gray;
                }

                uxAadharLabel.ForeColor = textColor;
                uxBanklabel.ForeColor = textColor;
                uxPanLabel.ForeColor = textColor;
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// The button path to the same validation and save as the btnAFUpload postback.
        /// </summary>
        protected void uxSave_Click(object sender, EventArgs e)
        {
            AadharFrontUpload();
        }
    }
}

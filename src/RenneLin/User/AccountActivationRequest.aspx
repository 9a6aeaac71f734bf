<%@ Page Title="Activation Requests" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AccountActivationRequest.aspx.cs" Inherits="RenneLin.User.AccountActivationRequest" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Account activation requests <asp:Label ID="uxCustomerName" runat="server" /></h2>
    <p>Search by
        <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
            <asp:ListItem Value="">None</asp:ListItem>
            <asp:ListItem Value="Name">Name</asp:ListItem>
            <asp:ListItem Value="Email">Email</asp:ListItem>
            <asp:ListItem Value="PhoneNo">Phone number</asp:ListItem>
            <asp:ListItem Value="State">State</asp:ListItem>
            <asp:ListItem Value="City">City</asp:ListItem>
            <asp:ListItem Value="Pincode">Pincode</asp:ListItem>
            <asp:ListItem Value="RefBy">Referred by</asp:ListItem>
            <asp:ListItem Value="RefByPhoneNo">Referrer's phone number</asp:ListItem>
            <asp:ListItem Value="Course">Course</asp:ListItem>
            <asp:ListItem Value="UtrNo">UTR number</asp:ListItem>
        </asp:DropDownList>
    </p>
    <asp:MultiView ID="ViewCriteria" runat="server">
        <asp:View ID="ViewTextbox" runat="server">
            <asp:Label ID="uxSerachCriteriaLbl" runat="server" Text="Search" />
            <asp:TextBox ID="uxSerachCriteria" runat="server" />
            <asp:Button ID="uSearch" runat="server" Text="Search" OnClick="uSearch_Click" />
            <asp:Button ID="uxClear" runat="server" Text="Clear" OnClick="uxClear_Click" />
        </asp:View>
        <asp:View ID="ViewStates" runat="server">
            <asp:Label ID="Label4" runat="server" Text="State" />
            <asp:DropDownList ID="drpState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpState_SelectedIndexChanged" />
        </asp:View>
        <asp:View ID="ViewCity" runat="server">
            <asp:Label ID="Label5" runat="server" Text="City" />
            <asp:DropDownList ID="drpCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCity_SelectedIndexChanged" />
        </asp:View>
        <asp:View ID="ViewCourses" runat="server">
            <asp:Label ID="Label1" runat="server" Text="Course" />
            <asp:DropDownList ID="drpCourses" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCourses_SelectedIndexChanged" />
        </asp:View>
    </asp:MultiView>
    <p>Status
        <asp:DropDownList ID="Status" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Status_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem Value="PENDING">Pending</asp:ListItem>
            <asp:ListItem Value="APPROVED">Approved</asp:ListItem>
            <asp:ListItem Value="REJECTED">Rejected</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <asp:Button ID="Download" runat="server" Text="Download" OnClick="Download_Click" />
    </p>
    <asp:GridView ID="Requests" runat="server" AllowPaging="true" OnPageIndexChanging="Requests_PageIndexChanging"
        OnRowCommand="Requests_RowCommand" OnRowDataBound="Requests_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Action">
                <ItemTemplate>
                    <asp:Button ID="btnApprove" runat="server" Text="Approve" CommandName="Approve" CommandArgument='<%# Eval("UserAccountPreApproveId") %>' />
                    <asp:Button ID="btnReject" runat="server" Text="Reject" CommandName="Reject" CommandArgument='<%# Eval("UserAccountPreApproveId") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:HyperLinkField HeaderText="Payment" Text="View" Target="_blank" DataNavigateUrlFields="UserAccountPreApproveId"
                DataNavigateUrlFormatString="/User/GetImage?source=PaymentImage&id={0}" />
        </Columns>
    </asp:GridView>
    <div id="RemarkView" runat="server" class="modal">
        <p>Reason for rejection <asp:TextBox ID="Remark" runat="server" TextMode="MultiLine" />
            <asp:RequiredFieldValidator ID="RemarkV" runat="server" ControlToValidate="Remark" ValidationGroup="Reject" ErrorMessage="Enter the reason." Display="Dynamic" /></p>
        <asp:Button ID="Button1" runat="server" Text="Reject" ValidationGroup="Reject" OnClick="btnReject_Click" />
    </div>
</asp:Content>

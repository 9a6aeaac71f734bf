<%@ Page Title="Support" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="SupportUser.aspx.cs" Inherits="RenneLin.User.SupportUser" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Raise a support ticket</h2>
    <p>Full name
        <asp:TextBox ID="uxFullName" runat="server" />
        <asp:RequiredFieldValidator ID="fullnamereq" runat="server" ControlToValidate="uxFullName" ErrorMessage="Enter your full name." Display="Dynamic" />
        <span id="uxFullNamelbl" runat="server"></span>
    </p>
    <p>User ID
        <asp:TextBox ID="uxUserID" runat="server" AutoPostBack="true" OnTextChanged="RefId_TextChanged" />
        <asp:RequiredFieldValidator ID="useridreq" runat="server" ControlToValidate="uxUserID" ErrorMessage="Enter your user ID." Display="Dynamic" />
        <asp:Label ID="userid" runat="server" Visible="false" />
        <span id="uxUserIDlbl" runat="server"></span>
    </p>
    <p>Email
        <asp:TextBox ID="txtEmail" runat="server" />
        <span id="txtEmaillbl" runat="server"></span>
        <asp:RequiredFieldValidator ID="txtEmailreq" runat="server" ControlToValidate="txtEmail" ErrorMessage="Enter your email." Display="Dynamic" />
        <asp:RegularExpressionValidator ID="revEmail" runat="server" ControlToValidate="txtEmail" ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid email." Display="Dynamic" />
    </p>
    <p>Phone
        <asp:TextBox ID="txtPhone" runat="server" />
        <asp:RequiredFieldValidator ID="uxidtxtPhonereq" runat="server" ControlToValidate="txtPhone" ErrorMessage="Enter your phone number." Display="Dynamic" />
        <span id="txtPhonelbl" runat="server"></span>
    </p>
    <div id="uxCoursediv" runat="server">Course
        <asp:DropDownList ID="uxCourse" runat="server" />
        <asp:RequiredFieldValidator ID="uxCoursereq" runat="server" ControlToValidate="uxCourse" ErrorMessage="Select a course." Display="Dynamic" />
        <label id="Label1" runat="server"></label>
    </div>
    <p>Issue
        <asp:TextBox ID="txtIssue" runat="server" TextMode="MultiLine" />
        <span id="txtDescribelbllbl" runat="server"></span>
        <asp:RequiredFieldValidator ID="txtissuelbl2req" runat="server" ControlToValidate="txtIssue" ErrorMessage="Describe your issue." Display="Dynamic" />
    </p>
    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    <asp:Button ID="uxclear" runat="server" Text="Clear" CausesValidation="false" OnClick="uxclear_Click" />

    <h3>My tickets <asp:Label ID="dslable" runat="server" /></h3>
    <asp:GridView ID="uxComplaitnReqestGrid" runat="server" AllowPaging="true" EmptyDataText="No tickets yet."
        OnPageIndexChanging="uxComplaitnReqestGrid_PageIndexChanging" />
</asp:Content>

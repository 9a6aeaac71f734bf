<%@ Page Title="Add / Update Member" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UserSearch.aspx.cs" Inherits="RenneLin.User.UserSearch" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Add / Update Member</h2>
    <p>
        <asp:RadioButton ID="uxUserDetails" runat="server" GroupName="mode" Text="Update member" Checked="true" AutoPostBack="true" OnCheckedChanged="uxUserDetails_CheckedChanged" />
        <asp:RadioButton ID="uxUserAdd" runat="server" GroupName="mode" Text="Add member" AutoPostBack="true" OnCheckedChanged="uxUserAdd_CheckedChanged" />
    </p>
    <asp:MultiView ID="uxMV" runat="server">
        <asp:View ID="uxSearchUser" runat="server">
            <p>
                <input type="text" id="uxSearchtxt" runat="server" placeholder="User id or email" />
                <asp:LinkButton ID="btnSearch" runat="server" Text="Search" CausesValidation="false" OnClick="btnSearch_Click" />
            </p>
        </asp:View>
        <asp:View ID="uxAddUser" runat="server">
            <h3>New member</h3>
        </asp:View>
    </asp:MultiView>
    <p>First name <asp:TextBox ID="txtFirstName" runat="server" />
        <asp:RequiredFieldValidator ID="txtFirstNameV" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Required" Display="Dynamic" />
        <span id="txtFirstNamelbl" runat="server"></span></p>
    <p>Last name <asp:TextBox ID="txtLastName" runat="server" />
        <asp:RequiredFieldValidator ID="txtLastNameV" runat="server" ControlToValidate="txtLastName" ErrorMessage="Required" Display="Dynamic" />
        <span id="txtLastNamelbl" runat="server"></span></p>
    <p>Email <asp:TextBox ID="txtEmail" runat="server" />
        <asp:RequiredFieldValidator ID="txtEmailV" runat="server" ControlToValidate="txtEmail" ErrorMessage="Required" Display="Dynamic" />
        <span id="txtEmaillbl" runat="server"></span></p>
    <p>Phone <asp:TextBox ID="txtPhone" runat="server" />
        <asp:RequiredFieldValidator ID="txtPhoneV" runat="server" ControlToValidate="txtPhone" ErrorMessage="Required" Display="Dynamic" />
        <span id="txtPhonelbl" runat="server"></span></p>
    <p>State <asp:DropDownList ID="uxstate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxstate_SelectedIndexChanged" />
        <asp:RequiredFieldValidator ID="uxstateV" runat="server" ControlToValidate="uxstate" ErrorMessage="Required" Display="Dynamic" />
        <span id="uxstatelbl" runat="server"></span></p>
    <p>City <asp:DropDownList ID="uxCity" runat="server" />
        <asp:RequiredFieldValidator ID="uxCityV" runat="server" ControlToValidate="uxCity" ErrorMessage="Required" Display="Dynamic" />
        <span id="uxcitylbl" runat="server"></span></p>
    <p>Pincode <asp:TextBox ID="txtPincode" runat="server" />
        <asp:RequiredFieldValidator ID="txtPincodeV" runat="server" ControlToValidate="txtPincode" ErrorMessage="Required" Display="Dynamic" />
        <span id="txtPincodelbl" runat="server"></span></p>
    <div id="uxCoursediv" runat="server" visible="false">
        <label id="Label1" runat="server">Course</label>
        <asp:DropDownList ID="uxCourse" runat="server" />
        <asp:RequiredFieldValidator ID="uxCourseV" runat="server" ControlToValidate="uxCourse" ErrorMessage="Required" Display="Dynamic" />
    </div>
    <p>Referral id <asp:TextBox ID="txtRefBy" runat="server" Enabled="false" AutoPostBack="true" OnTextChanged="txtRefBy_TextChanged" />
        <span id="txtRefBylbl" runat="server"></span>
        <asp:RequiredFieldValidator ID="txtRefByV" runat="server" ControlToValidate="txtRefBy" ErrorMessage="Required" Display="Dynamic" /></p>
    <p>Password <asp:TextBox ID="txtPassword" runat="server" />
        <span id="txtPasswordlbl" runat="server"></span>
        <asp:RequiredFieldValidator ID="txtPasswordV" runat="server" ControlToValidate="txtPassword" ErrorMessage="Required" Display="Dynamic" /></p>
    <asp:HiddenField ID="uxuseraccountidhidden" runat="server" />
    <asp:HiddenField ID="uxrefidhidden" runat="server" />
    <asp:Button ID="btnSubmit" runat="server" Text="Update" OnClick="btnSubmit_Click" />
    <asp:Button ID="uxclear" runat="server" Text="Clear" CausesValidation="false" OnClick="uxclear_Click" />
</asp:Content>

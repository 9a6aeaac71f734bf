<%@ Page Title="Login" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="RenneLin.Login" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:UpdateProgress ID="updProgress" runat="server" AssociatedUpdatePanelID="updSignup">
        <ProgressTemplate>Signing in...</ProgressTemplate>
    </asp:UpdateProgress>
    <h2>Sign in</h2>
    <p>
        <asp:TextBox ID="LoginId" runat="server" placeholder="Email or phone" />
        <asp:RequiredFieldValidator ID="LoginIdV" runat="server" ControlToValidate="LoginId" ErrorMessage="Enter your email or phone." Display="Dynamic" />
    </p>
    <p>
        <asp:TextBox ID="LoginPassword" runat="server" TextMode="Password" placeholder="Password" />
        <asp:RequiredFieldValidator ID="LoginPasswordV" runat="server" ControlToValidate="LoginPassword" ErrorMessage="Enter your password." Display="Dynamic" />
    </p>
    <asp:UpdatePanel ID="updSignup" runat="server">
        <ContentTemplate>
            <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>

<%@ Page Title="Member Details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ShowDetails.aspx.cs" Inherits="RenneLin.User.ShowDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2><%: PageHeading %></h2>
    <asp:GridView ID="List1" runat="server" Visible="false" AutoGenerateColumns="true" />
    <asp:GridView ID="List2" runat="server" Visible="false" AutoGenerateColumns="true" />
</asp:Content>

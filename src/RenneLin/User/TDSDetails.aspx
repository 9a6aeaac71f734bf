<%@ Page Title="TDS Details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="TDSDetails.aspx.cs" Inherits="RenneLin.User.TDSDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>TDS Details</h2>
    <asp:Button ID="Download" runat="server" Text="Download" OnClick="Download_Click" />
    <asp:GridView ID="lstTDSDetails" runat="server" AutoGenerateColumns="true" />
</asp:Content>

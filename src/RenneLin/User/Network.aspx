<%@ Page Title="Network" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Network.aspx.cs" Inherits="RenneLin.User.Network" %>

<asp:Content ContentPlaceHolderID="Head" runat="server">
    <style>
        .tree ul { list-style: none; padding-left: 24px; border-left: 1px solid #ccc; }
        .tree .card { display: inline-flex; align-items: center; gap: 6px; margin: 4px 0; }
        .tree .card img { width: 32px; height: 32px; }
        .tree h4, .tree p { margin: 0; }
    </style>
</asp:Content>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Network</h2>
    <table>
        <tr><td>Total Network</td><td><span id="uxTotalNetworklbl" runat="server"></span></td></tr>
        <tr><td>Active Members</td><td><span id="uxActiveMemberslbl" runat="server"></span></td></tr>
        <tr><td>Direct Members</td><td><span id="uxDirectMemberslbl" runat="server"></span></td></tr>
        <tr><td>Growth (last 30 days)</td><td><span id="uxGrowthRatelbl" runat="server"></span></td></tr>
    </table>
    <div class="tree" id="networkTree" runat="server"></div>
</asp:Content>

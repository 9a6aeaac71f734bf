<%@ Page Title="Month End Activity" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="MonthEndActivity.aspx.cs" Inherits="RenneLin.User.MonthEndActivity" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <h2>Month end activity</h2>
    <p>No month end activity is due.</p>
</asp:Content>

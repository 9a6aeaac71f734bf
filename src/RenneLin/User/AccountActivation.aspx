<%@ Page Title="Account Activation" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AccountActivation.aspx.cs" Inherits="RenneLin.User.AccountActivation" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Account activation</h2>
    <p>Request status: <asp:Label ID="Status" runat="server" /> <asp:Label ID="StatusMessage" runat="server" /></p>
    <asp:MultiView ID="ViewAccActivation" runat="server">
        <asp:View ID="ViewPayment" runat="server">
            <p>Plan <input type="text" id="Plan" runat="server" readonly="readonly" /></p>
            <p>Amount <input type="text" id="Amount" runat="server" readonly="readonly" /></p>
            <p>UTR number <input type="text" id="UTRNumber" runat="server" /></p>
            <asp:Button ID="Back" runat="server" Text="Back" OnClick="Back_Click" />
            <asp:Button ID="Activate" runat="server" Text="Send request" OnClick="Activate_Click" />
        </asp:View>
        <asp:View ID="ViewPlan" runat="server">
            <p>Basic Plan: 700 <asp:Button ID="BasicPlan" runat="server" Text="Choose Basic" OnClick="BasicPlan_Click" /></p>
            <p>Pro Plan: 1200 <asp:Button ID="ProPlan" runat="server" Text="Choose Pro" OnClick="ProPlan_Click" /></p>
        </asp:View>
    </asp:MultiView>
</asp:Content>

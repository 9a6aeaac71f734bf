<%@ Page Title="Income" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Income.aspx.cs" Inherits="RenneLin.User.Income" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Income</h2>
    <table>
        <tr><td>Total Earnings</td><td><asp:Label ID="uxTotalEarnings" runat="server" /></td></tr>
        <tr><td>Available Balance</td><td><asp:Label ID="uxAvailableBalance" runat="server" /></td></tr>
        <tr><td>This Month</td><td><asp:Label ID="uxThisMonth" runat="server" /></td></tr>
        <tr><td>Total Withdrawn</td><td><asp:Label ID="uxTotalWithdrawn" runat="server" /></td></tr>
    </table>

    <h3>Income History</h3>
    <div id="uxIncomeTab" runat="server">
        <table>
            <tr><th>Date</th><th>Type</th><th>Level</th><th>From</th><th>Amount</th><th>Remark</th></tr>
            <asp:Repeater ID="rptIncomeList" runat="server">
                <ItemTemplate>
                    <tr>
                        <td><%# HttpUtility.HtmlEncode(Eval("IncomeDate")) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("IncomeType")) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("LevelName")) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("FromUserId")) %> <%# HttpUtility.HtmlEncode(Eval("FromName")) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("Amount", "{0:0.00}")) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("Remark")) %></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
    </div>
    <asp:Label ID="uxIncomeLabel" runat="server" Visible="false" Text="No income found." />

    <h3>Income by Type</h3>
    <table>
        <tr><th>Type</th><th>Amount</th><th>Last Date</th></tr>
        <tr><td>Level</td><td><asp:Label ID="uxLevelAmt" runat="server" /></td><td><asp:Label ID="uxLeveldate" runat="server" /></td></tr>
        <tr><td>Royalty</td><td><asp:Label ID="uxRoyaltyTxt" runat="server" /></td><td><asp:Label ID="uxRoyaltydate" runat="server" /></td></tr>
        <tr><td>Car Fund</td><td><asp:Label ID="uxCarAmtTxt" runat="server" /></td><td><asp:Label ID="uxCardate" runat="server" /></td></tr>
        <tr><td>House Fund</td><td><asp:Label ID="uxHouseAmt" runat="server" /></td><td><asp:Label ID="uxHousedate" runat="server" /></td></tr>
        <tr><td>Travel Fund</td><td><asp:Label ID="uxTravelAmt" runat="server" /></td><td><asp:Label ID="uxTraveldate" runat="server" /></td></tr>
        <tr><td>Awards &amp; Rewards</td><td><asp:Label ID="uxawardsrewardsAmt" runat="server" /></td><td><asp:Label ID="uxawardsrewardsdate" runat="server" /></td></tr>
        <tr><td>Level Achievement Fund</td><td><asp:Label ID="uxLvlAchivement" runat="server" /></td><td><asp:Label ID="uxLvlAchivementdate" runat="server" /></td></tr>
        <tr><td>Franchisee &amp; Product</td><td><asp:Label ID="uxFranchieseproductAmt" runat="server" /></td><td><asp:Label ID="uxFranchieseproductdate" runat="server" /></td></tr>
    </table>
</asp:Content>

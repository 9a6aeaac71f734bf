<%@ Page Title="Dashboard" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Dashboard.aspx.cs" Inherits="RenneLin.User.Dashboard" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Dashboard</h2>
    <p>
        <asp:Label ID="Label1" runat="server" Text="From" AssociatedControlID="FromDate" />
        <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        <asp:Label ID="Label22" runat="server" Text="To" AssociatedControlID="ToDate" />
        <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <a href="#" onclick="__doPostBack('DOWNLOAD', ''); setTimeout(function () { document.getElementById('__EVENTTARGET').value = ''; }, 0); return false;">DOWNLOAD</a>
    </p>
    <table>
        <tr><td><span id="TodaysEarningLbl" runat="server">Today's Earning</span></td><td><asp:Label ID="uxtodayearning" runat="server" /></td></tr>
        <tr><td><span id="LastSevenDaysEarningLbl" runat="server">Last 7 Days Earning</span></td><td><asp:Label ID="uxlast7day" runat="server" /></td></tr>
        <tr><td><span id="LastThirtyDaysEarningLbl" runat="server">Last 30 Days Earning</span></td><td><asp:Label ID="uxlast30day" runat="server" /></td></tr>
        <tr><td><span id="TotalEarningLbl" runat="server">Total Earning</span></td><td><asp:Label ID="uxAllTimeAmt" runat="server" /></td></tr>
        <tr><td>Awards &amp; Rewards</td><td><asp:Label ID="uxawardsrewardsAmt" runat="server" /></td></tr>
        <tr><td>Royalty</td><td><asp:Label ID="uxRoyaltyTxt" runat="server" /></td></tr>
        <tr><td><span id="TotalWithDrawalLbl" runat="server">Total Withdrawal</span></td><td><asp:Label ID="uxTotalWithdrawal" runat="server" /></td></tr>
        <tr><td><span id="AvailableBalanceLbl" runat="server">Available Balance</span></td><td><asp:Label ID="uxAvailableBalance" runat="server" /></td></tr>
    </table>
    <div id="TotalUserView" runat="server" visible="false">Total Users: <asp:Label ID="uxTotalUser" runat="server" /></div>

    <h3>Income</h3>
    <table id="incomeGraph"></table>
    <script>
        // Shows the monthly income that the page hands over: one row per month with its amount and a bar.
        function initializeIncomeGraph(labels, data) {
            var table = document.getElementById('incomeGraph'), max = Math.max.apply(null, data.concat([1]));
            table.innerHTML = '';
            labels.forEach(function (label, i) {
                var row = table.insertRow();
                row.insertCell().textContent = label;
                row.insertCell().textContent = data[i].toFixed(2);
                row.insertCell().innerHTML = '<div style="background:#5e24a0;height:10px;width:' + Math.round(200 * data[i] / max) + 'px"></div>';
            });
        }
    </script>

    <asp:MultiView ID="OtherDtls" runat="server">
        <asp:View ID="ForUser" runat="server">
            <h3>Courses</h3>
            <asp:Repeater ID="Courses" runat="server">
                <ItemTemplate>
                    <div class="course">
                        <img src='<%# Eval("CourseImgFullPath") %>' alt="" width="80" />
                        <a href='/User/upgradePlan?id=<%# Eval("CourseId") %>'><%# HttpUtility.HtmlEncode(Eval("CourseName")) %></a>
                        <%# HttpUtility.HtmlEncode(Eval("Amount", "{0:0.00}")) %> <%# Eval("PurchasedDate") == DBNull.Value ? "" : "(activated " + Eval("PurchasedDate", "{0:yyyy-MM-dd}") + ")" %>
                    </div>
                </ItemTemplate>
            </asp:Repeater>
        </asp:View>
        <asp:View ID="ForAdmin" runat="server">
            <h3>Purchases</h3>
            <asp:PlaceHolder ID="CoursePurchaseCounter" runat="server" />
        </asp:View>
    </asp:MultiView>
</asp:Content>

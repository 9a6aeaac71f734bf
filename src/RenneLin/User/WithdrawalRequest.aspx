<%@ Page Title="Withdrawal Requests" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="WithdrawalRequest.aspx.cs" Inherits="RenneLin.User.WithdrawalRequest" %>
<asp:Content ContentPlaceHolderID="Head" runat="server">
    <style>
        .status-badge.completed { color: #155724; }
        .status-badge.cancelled { color: #721c24; }
        .status-badge.pending { color: #856404; }
    </style>
    <script>
        // Complete and Cancel post back; the next page load mails the member through the invoice handler
        // when the page reports success.
        function act(target, id, status) {
            sessionStorage.setItem('withdrawalInvoice', 'id=' + id + '&status=' + status);
            __doPostBack(target, id);
        }
        function Approve(id) {
            event.preventDefault();
            if (confirm('Complete withdrawal request ' + id + '?')) act('ApproveRequest', id, 1);
        }
        function AskCancelRemark(id) {
            event.preventDefault();
            document.getElementById('cancelModal').dataset.id = id;
            document.getElementById('Remark').value = '';
            document.getElementById('cancelModal').classList.add('active');
        }
        function confirmCancel() {
            act('CancelRequest', document.getElementById('cancelModal').dataset.id, 0);
        }
        function exportRequests() {
            __doPostBack('DOWNLOAD', '');
            setTimeout(function () { theForm.__EVENTTARGET.value = ''; theForm.__EVENTARGUMENT.value = ''; }, 0);
        }
        window.addEventListener('load', function () {
            var query = sessionStorage.getItem('withdrawalInvoice');
            sessionStorage.removeItem('withdrawalInvoice');
            if (query && document.getElementById('message').className == 'success')
                fetch('/Withdrawalinvoice.ashx?' + query);
        });
    </script>
</asp:Content>
<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Withdrawal Requests <asp:Label ID="uxCustomerName" runat="server" /></h2>
    <p>
        Search by
        <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
            <asp:ListItem Value="">-- Select --</asp:ListItem>
            <asp:ListItem Value="1">User Id</asp:ListItem>
            <asp:ListItem Value="2">Full Name</asp:ListItem>
            <asp:ListItem Value="3">Account Number</asp:ListItem>
            <asp:ListItem Value="4">Bank Name</asp:ListItem>
            <asp:ListItem Value="5">IFSC Code</asp:ListItem>
            <asp:ListItem Value="6">Status</asp:ListItem>
            <asp:ListItem Value="7">Date Search</asp:ListItem>
            <asp:ListItem Value="8">Phone No</asp:ListItem>
        </asp:DropDownList>
    </p>
    <asp:MultiView ID="ViewCriteria" runat="server" ActiveViewIndex="-1">
        <asp:View ID="ViewTextbox" runat="server">
            <div id="uxtextcriteria" runat="server">
                <asp:Label ID="Label2" runat="server" />
                <asp:TextBox ID="uxSerachCriteriatxt" runat="server" />
            </div>
            <asp:Button ID="uSearch" runat="server" Text="Search" OnClick="uSearch_Click" />
            <asp:Button ID="uxClear" runat="server" Text="Clear" OnClick="uxClear_Click" />
        </asp:View>
    </asp:MultiView>
    <p>
        <asp:Label ID="Label1" runat="server" Text="Status" />
        <asp:DropDownList ID="uxstatus" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxstatus_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>PENDING</asp:ListItem>
            <asp:ListItem>COMPLETE</asp:ListItem>
            <asp:ListItem>CANCEL</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <button type="button" onclick="exportRequests()">Export</button>
    </p>
    <table>
        <thead>
            <tr>
                <th>#</th><th>Request Date</th><th>User Id</th><th>Name (as per passbook)</th><th>Phone</th><th>Bank</th>
                <th>IFSC</th><th>Account No</th><th>Opening</th><th>Debit</th><th>Closing</th><th>Service Charge</th>
                <th>TDS</th><th>Credited</th><th>Remark</th><th>Request Id</th><th>Response Date</th><th>Status</th><th>Actions</th>
            </tr>
        </thead>
        <tbody id="RequestList" runat="server" ClientIDMode="Static"></tbody>
    </table>

    <div id="cancelModal" class="modal">
        <h3>Cancel withdrawal request</h3>
        Remark <input type="text" id="Remark" runat="server" ClientIDMode="Static" />
        <button type="button" onclick="confirmCancel()">Cancel Request</button>
        <button type="button" onclick="document.getElementById('cancelModal').classList.remove('active')">Close</button>
    </div>
</asp:Content>

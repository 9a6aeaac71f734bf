<%@ Page Title="KYC Requests" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="KYCRequest.aspx.cs" Inherits="RenneLin.User.KYCRequest" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>KYC requests</h2>
    <p>Status
        <asp:DropDownList ID="Status" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Status_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>PENDING</asp:ListItem>
            <asp:ListItem>APPROVED</asp:ListItem>
            <asp:ListItem>REJECTED</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <button type="button" onclick="__doPostBack('DOWNLOAD', '')">Export</button>
    </p>
    <table border="1">
        <thead>
            <tr>
                <th>#</th><th>Request Date</th><th>User Id</th><th>Name</th><th>Aadhar No</th><th>PAN No</th>
                <th>Nominee Name</th><th>Nominee Relation</th><th>Bank Name</th><th>IFSC</th><th>Account No</th>
                <th>Holder Name</th><th>Address</th><th>Aadhar Front</th><th>Aadhar Back</th><th>PAN Front</th>
                <th>PAN Back</th><th>Passbook</th><th>Status</th><th>Action Date</th><th>Remark</th><th>Actions</th>
            </tr>
        </thead>
        <tbody id="IncomeList" runat="server"></tbody>
    </table>

    <div id="rejectModal" class="modal">
        <p>Rejection remark <input type="text" id="Remark" runat="server" clientidmode="Static" /></p>
        <button type="button" onclick="confirmReject()">Reject</button>
        <button type="button" onclick="document.getElementById('rejectModal').className = 'modal'">Cancel</button>
    </div>

    <script>
        // The row buttons have no type, so each click would also submit the form: cancel that first.
        var kycRejectId;
        function ProcessKycRequest(status, id) {
            event.preventDefault();
            document.getElementById('Remark').value = '';
            __doPostBack('ApproveKycRequest', id);
        }
        function AskRejectionRemark(status, id) {
            event.preventDefault();
            kycRejectId = id;
            document.getElementById('rejectModal').className = 'modal active';
        }
        function confirmReject() {
            if (!document.getElementById('Remark').value.trim()) { showMessage('error', 'Enter the rejection remark.'); return; }
            __doPostBack('RejectKycRequest', kycRejectId);
        }
    </script>
</asp:Content>

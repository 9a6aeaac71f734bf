<%@ Page Title="Withdrawal" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="WithdrawPayment.aspx.cs" Inherits="RenneLin.User.WithdrawPayment" %>
<asp:Content ContentPlaceHolderID="Head" runat="server">
    <style>
        .status-badge.completed { color: #155724; }
        .status-badge.cancelled { color: #721c24; }
        .status-badge.pending { color: #856404; }
    </style>
    <script>
        function printVoucher(id) {
            fetch('/api/VoucherDetails/' + id).then(function (r) { return r.json(); }).then(function (v) {
                var rows = [['Name', v.Name], ['User Id', v.UserId], ['Rank', v.Rank], ['Date', v.Date],
                    ['Amount', v.Amount], ['TDS (5%)', v.TDSAmount], ['Service Charge (5%)', v.ServiceTax],
                    ['Credited Amount', v.CreditAmount]];
                var body = document.getElementById('voucherBody');
                body.innerHTML = '';
                rows.forEach(function (x) {
                    var tr = body.insertRow();
                    tr.insertCell().textContent = x[0];
                    tr.insertCell().textContent = x[1];
                });
                document.getElementById('voucherModal').classList.add('active');
            });
        }
    </script>
</asp:Content>
<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Withdraw Payment</h2>
    <p>
        Amount <asp:TextBox ID="Amount" runat="server" />
        <asp:RequiredFieldValidator ID="AmountV" runat="server" ControlToValidate="Amount" ErrorMessage="Enter the amount." Display="Dynamic" ForeColor="Red" />
    </p>
    <p>Remark <asp:TextBox ID="Remark" runat="server" /></p>
    <asp:Button ID="btnWithdraw" runat="server" Text="Withdraw" OnClick="btnWithdraw_Click" />

    <h3>Requests</h3>
    <asp:Label ID="uxDataLabel" runat="server" />
    <asp:GridView ID="PaymentHistory" runat="server" AutoGenerateColumns="false" OnRowDataBound="PaymentHistory_RowDataBound">
        <Columns>
            <asp:BoundField DataField="PaymentRequestId" HeaderText="Request Id" />
            <asp:BoundField DataField="RequestDate" HeaderText="Request Date" />
            <asp:BoundField DataField="Amount" HeaderText="Amount" />
            <asp:BoundField DataField="ServiceCharge" HeaderText="Service Charge" />
            <asp:BoundField DataField="TDS" HeaderText="TDS" />
            <asp:BoundField DataField="CreditedAmount" HeaderText="Credited" />
            <asp:BoundField DataField="Remark" HeaderText="Remark" />
            <asp:TemplateField HeaderText="Status">
                <ItemTemplate><asp:Label ID="Status" runat="server" Text='<%# Eval("Status") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="ResponseDate" HeaderText="Response Date" />
            <asp:BoundField DataField="RejectionRemark" HeaderText="Admin Remark" />
            <asp:TemplateField HeaderText="Voucher">
                <ItemTemplate>
                    <button type="button" id="btnPrintVoucher" runat="server" visible="false"
                        onclick='<%# "printVoucher(" + Eval("PaymentRequestId") + ")" %>'>Voucher</button>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <div id="voucherModal" class="modal">
        <h3>Withdrawal Voucher</h3>
        <table><tbody id="voucherBody"></tbody></table>
        <button type="button" onclick="window.print()">Print</button>
        <button type="button" onclick="document.getElementById('voucherModal').classList.remove('active')">Close</button>
    </div>
</asp:Content>

<%@ Page Title="Cart" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ViewCart.aspx.cs" Inherits="RenneLin.User.ViewCart" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Cart</h2>
    <table>
        <thead><tr><th>Product</th><th>Price</th><th>Quantity</th><th>Total</th></tr></thead>
        <tbody id="cartBody"></tbody>
    </table>
    <p>Total: <span id="cartTotal">0.00</span></p>
    <asp:HiddenField ID="hfCartData" runat="server" ClientIDMode="Static" />
    <asp:Button ID="btnBuyNow" runat="server" Text="Buy Now" CausesValidation="false" OnClientClick="return fillCart();" OnClick="btnBuyNow_Click" />

    <asp:MultiView ID="MViewPaymentCart" runat="server">
        <asp:View ID="ViewPaymentCart" runat="server">
            <h3>Payment</h3>
            <p>Items <input type="text" id="Plan" runat="server" ClientIDMode="Static" readonly="readonly" size="60" /></p>
            <p>Amount <input type="text" id="Amount" runat="server" ClientIDMode="Static" readonly="readonly" /></p>
            <p>UTR number <input type="text" id="UTRNumber" runat="server" />
                <asp:RequiredFieldValidator ID="UTRNumberV" runat="server" ControlToValidate="UTRNumber" ErrorMessage="Enter the UTR number." Display="Dynamic" /></p>
            <p>Payment screenshot <asp:FileUpload ID="PaymentSS" runat="server" accept="image/*" />
                <asp:RequiredFieldValidator ID="PaymentSSV" runat="server" ControlToValidate="PaymentSS" ErrorMessage="Upload the payment screenshot." Display="Dynamic" /></p>
            <asp:Button ID="Back" runat="server" Text="Back" CausesValidation="false" OnClick="Back_Click" />
            <asp:Button ID="Activate" runat="server" Text="Activate" OnClick="Activate_Click" />
        </asp:View>
    </asp:MultiView>
    <script>
        function getCart() { return JSON.parse(localStorage.getItem('cart') || '[]'); }
        function fillCart() {
            var cart = getCart();
            if (!cart.length) { showMessage('error', 'Your cart is empty.'); return false; }
            document.getElementById('hfCartData').value = JSON.stringify(cart);
            return true;
        }
        document.addEventListener('DOMContentLoaded', function () {
            var body = document.getElementById('cartBody'), total = 0, names = [];
            getCart().forEach(function (i) {
                var row = body.insertRow();
                [i.ProductName, i.Price.toFixed(2), i.Quantity, (i.Price * i.Quantity).toFixed(2)].forEach(function (v) {
                    row.insertCell().textContent = v;
                });
                total += i.Price * i.Quantity;
                names.push(i.ProductName + ' x ' + i.Quantity);
            });
            document.getElementById('cartTotal').textContent = total.toFixed(2);
            if (document.getElementById('Plan')) {
                document.getElementById('Plan').value = names.join(', ');
                document.getElementById('Amount').value = total.toFixed(2);
            }
        });
    </script>
</asp:Content>

<%@ Page Title="Products" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Product.aspx.cs" Inherits="RenneLin.User.Product" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <h2>Products</h2>
    <p><a href="/User/ViewCart">View cart (<span id="cartCount">0</span>)</a></p>
    <div id="products"></div>
    <script>
        function getCart() { return JSON.parse(localStorage.getItem('cart') || '[]'); }
        function showCount() {
            document.getElementById('cartCount').textContent = getCart().reduce(function (n, i) { return n + i.Quantity; }, 0);
        }
        function addToCart(id) {
            var p = productList.filter(function (x) { return x.ProductID === id; })[0];
            var cart = getCart(), item = cart.filter(function (x) { return x.ProductId === id; })[0];
            if (item) item.Quantity++;
            else cart.push({ ProductId: id, ProductName: p.ProductName, Price: p.Price, Quantity: 1 });
            localStorage.setItem('cart', JSON.stringify(cart));
            showCount();
            showMessage('success', p.ProductName + ' added to the cart.');
        }
        document.addEventListener('DOMContentLoaded', function () {
            var box = document.getElementById('products');
            (window.productList || []).forEach(function (p) {
                var div = document.createElement('div');
                var img = document.createElement('img');
                img.src = (p.ImagePath || '').replace(/^~\//, '/');
                img.alt = '';
                img.style.maxHeight = '120px';
                var text = document.createElement('p');
                text.textContent = p.ProductName + ' - ' + p.Price.toFixed(2) + ' ';
                var button = document.createElement('button');
                button.type = 'button';
                button.textContent = 'Add to cart';
                button.onclick = function () { addToCart(p.ProductID); };
                text.appendChild(button);
                div.appendChild(img);
                div.appendChild(text);
                box.appendChild(div);
            });
            showCount();
        });
    </script>
</asp:Content>

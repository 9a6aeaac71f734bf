<%@ Page Title="Site Content" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="SiteContent.aspx.cs" Inherits="RenneLin.User.SiteContent" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Site content</h2>
    <p>Phone <asp:TextBox ID="PhoneNo" runat="server" /></p>
    <p>WhatsApp <asp:TextBox ID="WhatsappNo" runat="server" /></p>
    <p>Email <asp:TextBox ID="Email" runat="server" /></p>
    <p>Facebook <asp:TextBox ID="FacebookURL" runat="server" /></p>
    <p>Instagram <asp:TextBox ID="InstagramURL" runat="server" /></p>
    <p>YouTube <asp:TextBox ID="YoutubeURL" runat="server" /></p>
    <p>Address <asp:TextBox ID="Address" runat="server" TextMode="MultiLine" /></p>

    <h3>Testimonial cards</h3>
    <table>
        <thead><tr><th>Card</th><th>Customer</th><th>YouTube</th><th>Sequence</th><th></th></tr></thead>
        <tbody id="cards"></tbody>
    </table>
    <p>
        <input type="hidden" id="cardId" value="0" />
        Customer <input type="text" id="cardCustomer" />
        YouTube <input type="text" id="cardYoutube" />
        Sequence <input type="number" id="cardSequence" />
        Card image <input type="file" id="cardImage" accept="image/*" />
        <button type="button" onclick="saveCard()">Save card</button>
        <button type="button" onclick="resetCard()">New card</button>
    </p>

    <h3>Course image</h3>
    <p>
        File name <input type="text" id="courseName" placeholder="basic-plan.png" />
        <input type="file" id="courseImage" accept="image/*" />
        <button type="button" onclick="uploadCourseImage()">Upload</button>
    </p>

    <script>
        var api = '/api/Site_Testimonials';
        function val(id) { return document.getElementById(id).value; }

        function loadCards() {
            fetch(api).then(function (r) { return r.json(); }).then(function (cards) {
                var body = document.getElementById('cards');
                body.innerHTML = '';
                cards.forEach(function (c) {
                    var tr = body.insertRow();
                    var img = document.createElement('img');
                    img.src = c.CardPath; img.height = 60;
                    tr.insertCell().appendChild(img);
                    [c.CustomerName, c.YoutubeURL, c.SequenceNo].forEach(function (t) { tr.insertCell().textContent = t; });
                    var actions = tr.insertCell();
                    actions.appendChild(button('Edit', function () { editCard(c); }));
                    actions.appendChild(button('Delete', function () { deleteCard(c.TestimonialCardId); }));
                });
            });
        }
        function button(text, onclick) {
            var b = document.createElement('button');
            b.type = 'button'; b.textContent = text; b.onclick = onclick;
            return b;
        }
        function editCard(c) {
            document.getElementById('cardId').value = c.TestimonialCardId;
            document.getElementById('cardCustomer').value = c.CustomerName;
            document.getElementById('cardYoutube').value = c.YoutubeURL;
            document.getElementById('cardSequence').value = c.SequenceNo;
        }
        function resetCard() {
            ['cardCustomer', 'cardYoutube', 'cardSequence', 'cardImage'].forEach(function (id) { document.getElementById(id).value = ''; });
            document.getElementById('cardId').value = '0';
        }
        function answer(r) {
            return r.json().then(function (d) {
                showMessage(r.ok ? 'success' : 'error', d.message || d.ExceptionMessage || d.Message);
                if (r.ok) { resetCard(); loadCards(); }
            });
        }
        function saveCard() {
            var file = document.getElementById('cardImage').files[0];
            if (!file) { showMessage('error', 'Choose the card image.'); return; }
            var reader = new FileReader();
            reader.onload = function () {
                var id = parseInt(val('cardId'), 10) || 0;
                fetch(api, {
                    method: id ? 'PUT' : 'POST',
                    headers: { 'Content-Type': 'application/json' },
                    body: JSON.stringify({ Id: id, CustomerName: val('cardCustomer'), YoutubeURL: val('cardYoutube'),
                        SequenceNo: parseInt(val('cardSequence'), 10) || 0, Base64Card: reader.result.split(',')[1] })
                }).then(answer);
            };
            reader.readAsDataURL(file);
        }
        function deleteCard(id) {
            if (confirm('Delete this card?')) fetch(api + '/' + id, { method: 'DELETE' }).then(answer);
        }
        function uploadCourseImage() {
            var data = new FormData();
            data.append('file', document.getElementById('courseImage').files[0] || '');
            data.append('CourseName', val('courseName'));
            fetch('/UploadImage.ashx', { method: 'POST', body: data }).then(function (r) { return r.json(); }).then(function (d) {
                showMessage(d.status === 'success' ? 'success' : 'error', d.status === 'success' ? 'Saved ' + d.fileName : d.message);
            });
        }
        loadCards();
    </script>
</asp:Content>

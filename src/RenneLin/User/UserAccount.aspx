<%@ Page Title="My Account" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UserAccount.aspx.cs" Inherits="RenneLin.User.UserAccount" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <h2>My Account</h2>
    <img id="profileImg" alt="Profile image" width="120" style="display:none" />
    <table id="profile"></table>
    <h3>Profile image</h3>
    <p><input type="file" id="profileFile" accept="image/*" /> <button type="button" onclick="uploadImage()">Upload</button></p>
    <h3>Change password</h3>
    <p>Current password <input type="password" id="currentPassword" /></p>
    <p>New password <input type="password" id="newPassword" /></p>
    <p><button type="button" onclick="changePassword()">Change password</button></p>
    <script>
        var userAccountId = <%= RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId %>;
        var fields = [['UserId', 'User id'], ['FirstName', 'First name'], ['LastName', 'Last name'], ['Email', 'Email'],
            ['PhoneNo', 'Phone'], ['RegistrationDate', 'Registered'], ['State', 'State'], ['City', 'City'],
            ['Pincode', 'Pincode'], ['Address', 'Address'], ['ProductName', 'Course'], ['Rank', 'Rank'],
            ['RefByUser', 'Referred by'], ['RefByUserName', 'Referrer name']];

        function api(method, url, body, done) {
            var xhr = new XMLHttpRequest();
            xhr.open(method, url);
            xhr.setRequestHeader('Content-Type', 'application/json');
            xhr.onload = function () {
                var answer = {};
                try { answer = JSON.parse(xhr.responseText); } catch (e) { }
                if (xhr.status === 200) {
                    done(answer);
                } else {
                    showMessage('error', answer.message || answer.Message || 'Something went wrong, please try again.');
                }
            };
            xhr.send(body ? JSON.stringify(body) : null);
        }

        function loadProfile() {
            api('GET', '/api/UserDetails/' + userAccountId, null, function (user) {
                var table = document.getElementById('profile');
                table.innerHTML = '';
                fields.forEach(function (f) {
                    var row = table.insertRow();
                    row.insertCell().textContent = f[1];
                    row.insertCell().textContent = user[f[0]];
                });
                var img = document.getElementById('profileImg');
                if (user.ProfileImg) {
                    img.src = user.ProfileImg.replace('~', '');
                    img.style.display = '';
                }
            });
        }

        function uploadImage() {
            var file = document.getElementById('profileFile').files[0];
            if (!file) {
                showMessage('error', 'Choose an image first.');
                return;
            }
            var reader = new FileReader();
            reader.onload = function () {
                api('POST', '/api/UserDetails', { Id: userAccountId, Base64ProfileImg: reader.result.split(',')[1] }, function (answer) {
                    showMessage('success', answer.message);
                    loadProfile();
                });
            };
            reader.readAsDataURL(file);
        }

        function changePassword() {
            api('PUT', '/api/ResetPassword', {
                CurrentPassword: document.getElementById('currentPassword').value,
                Password: document.getElementById('newPassword').value,
                UserAccountid: String(userAccountId)
            }, function (answer) {
                showMessage('success', answer.message);
                document.getElementById('currentPassword').value = '';
                document.getElementById('newPassword').value = '';
            });
        }

        loadProfile();
    </script>
</asp:Content>

<%@ Page Title="Users" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UsersDetails.aspx.cs" Inherits="RenneLin.User.UsersDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Users <asp:Label ID="uxCustomerName" runat="server" /></h2>
    <p>
        Search by
        <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem Value="1">UserId</asp:ListItem>
            <asp:ListItem Value="2">RefBy</asp:ListItem>
            <asp:ListItem Value="3">PhoneNo</asp:ListItem>
            <asp:ListItem Value="4">Pincode</asp:ListItem>
            <asp:ListItem Value="5">City</asp:ListItem>
            <asp:ListItem Value="6">State</asp:ListItem>
            <asp:ListItem Value="7">Course</asp:ListItem>
            <asp:ListItem Value="8">Email</asp:ListItem>
            <asp:ListItem Value="9">Name</asp:ListItem>
        </asp:DropDownList>
        <asp:MultiView ID="ViewCriteria" runat="server" ActiveViewIndex="-1">
            <asp:View ID="ViewRefBy" runat="server">
                <asp:Label ID="uxSecondLabel" runat="server" Text="Referred by" />
                <asp:DropDownList ID="drpRefBy" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpRefBy_SelectedIndexChanged" />
            </asp:View>
            <asp:View ID="ViewStates" runat="server">
                <asp:Label ID="Label4" runat="server" Text="State" />
                <asp:DropDownList ID="drpState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpState_SelectedIndexChanged" />
            </asp:View>
            <asp:View ID="uxCoursevw" runat="server">
                <asp:Label ID="Label6" runat="server" Text="Course" />
                <asp:DropDownList ID="uxCourse" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxCourse_SelectedIndexChanged" />
            </asp:View>
            <asp:View ID="ViewCity" runat="server">
                <asp:Label ID="Label5" runat="server" Text="City" />
                <asp:DropDownList ID="drpCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCity_SelectedIndexChanged" />
            </asp:View>
            <asp:View ID="ViewTextbox" runat="server">
                <asp:Label ID="Label2" runat="server" Text="Text" />
                <asp:TextBox ID="uxSerachCriteriatxt" runat="server" />
                <asp:Button ID="uSearch" runat="server" Text="Search" OnClick="uSearch_Click" />
                <asp:Button ID="uxClear" runat="server" Text="Clear" OnClick="uxClear_Click" />
            </asp:View>
        </asp:MultiView>
    </p>
    <p>
        <asp:Label ID="Label3" runat="server" Text="Status" />
        <asp:DropDownList ID="drpStatus" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpStatus_SelectedIndexChanged" />
        <asp:Label ID="Label1" runat="server" Text="From" />
        <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        <asp:Label ID="Label22" runat="server" Text="To" />
        <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <button type="button" onclick="__doPostBack('DOWNLOAD', ''); setTimeout(function () { theForm.__EVENTTARGET.value = ''; theForm.__EVENTARGUMENT.value = ''; }, 0);">Download</button>
    </p>
    <table border="1">
        <thead>
            <tr>
                <th>#</th><th>Reg. Date</th><th>Name</th><th>UserId</th><th>Phone</th><th>Email</th><th>Product</th>
                <th>RefBy User</th><th>RefBy Name</th><th>RefBy Phone</th><th>RefBy Email</th><th>Referral Course</th>
                <th>State</th><th>City</th><th>Address</th><th>Pincode</th><th>Level</th><th>Up-line</th><th>Team</th>
                <th>Income</th><th>Active</th>
            </tr>
        </thead>
        <tbody id="UsersList" runat="server"></tbody>
    </table>
    <script>
        function ChangeStatus(id) {
            var box = event.target;
            var xhr = new XMLHttpRequest();
            xhr.open('PUT', '/api/UserDetails/' + id);
            xhr.onload = function () {
                if (xhr.status === 200) {
                    showMessage('success', JSON.parse(xhr.responseText).message);
                } else {
                    xhr.onerror();
                }
            };
            xhr.onerror = function () {
                box.checked = !box.checked;
                showMessage('error', 'Status could not be changed.');
            };
            xhr.send();
        }
    </script>
</asp:Content>

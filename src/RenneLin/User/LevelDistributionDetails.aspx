<%@ Page Title="Level Distribution" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="LevelDistributionDetails.aspx.cs" Inherits="RenneLin.User.LevelDistributionDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Level Distribution</h2>
    <asp:Label ID="uxCustomerName" runat="server" Text="Search by" AssociatedControlID="uxcriteria" />
    <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
        <asp:ListItem Value="" Text="All" />
        <asp:ListItem Value="Name" />
        <asp:ListItem Value="Email" />
        <asp:ListItem Value="PhoneNo" Text="Phone No" />
        <asp:ListItem Value="State" />
        <asp:ListItem Value="City" />
        <asp:ListItem Value="Pincode" />
        <asp:ListItem Value="RefBy" Text="Referred By" />
        <asp:ListItem Value="RefByPhoneNo" Text="Referrer Phone No" />
        <asp:ListItem Value="Course" />
        <asp:ListItem Value="UserID" Text="User ID" />
    </asp:DropDownList>
    <asp:MultiView ID="ViewCriteria" runat="server">
        <asp:View ID="ViewCourses" runat="server">
            <asp:Label ID="Label1" runat="server" Text="Course" AssociatedControlID="drpCourses" />
            <asp:DropDownList ID="drpCourses" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCourses_SelectedIndexChanged" />
        </asp:View>
        <asp:View ID="ViewTextbox" runat="server">
            <asp:Label ID="uxSerachCriteriaLbl" runat="server" Text="Search" AssociatedControlID="uxSerachCriteria" />
            <asp:TextBox ID="uxSerachCriteria" runat="server" />
            <asp:Button ID="uSearch" runat="server" Text="Search" OnClick="uSearch_Click" />
            <asp:Button ID="uxClear" runat="server" Text="Clear" OnClick="uxClear_Click" />
        </asp:View>
        <asp:View ID="ViewStates" runat="server">
            <asp:Label ID="Label4" runat="server" Text="State" AssociatedControlID="drpState" />
            <asp:DropDownList ID="drpState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpState_SelectedIndexChanged" />
        </asp:View>
        <asp:View ID="ViewCity" runat="server">
            <asp:Label ID="Label5" runat="server" Text="City" AssociatedControlID="drpCity" />
            <asp:DropDownList ID="drpCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCity_SelectedIndexChanged" />
        </asp:View>
    </asp:MultiView>
    From <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
    To <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
    <a href="#" onclick="__doPostBack('DOWNLOAD', ''); setTimeout(function () { document.getElementById('__EVENTTARGET').value = ''; }, 0); return false;">Download</a>
    <asp:GridView ID="Details" runat="server" AutoGenerateColumns="true" />
</asp:Content>

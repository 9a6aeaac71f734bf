<%@ Page Title="Account Summary" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UserSummery.aspx.cs" Inherits="RenneLin.User.UserSummery" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Account Summary</h2>
    <asp:Panel ID="Filter" runat="server">
        <asp:Label ID="uxCustomerName" runat="server" Text="Search by" AssociatedControlID="uxcriteria" />
        <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
            <asp:ListItem Value="" Text="All" />
            <asp:ListItem Value="Name" />
            <asp:ListItem Value="Email" />
            <asp:ListItem Value="PhoneNo" Text="Phone No" />
            <asp:ListItem Value="State" />
            <asp:ListItem Value="City" />
            <asp:ListItem Value="Pincode" />
            <asp:ListItem Value="RefBy" Text="Referred By (User ID or phone)" />
            <asp:ListItem Value="Course" />
        </asp:DropDownList>
        <asp:MultiView ID="ViewCriteria" runat="server">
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
            <asp:View ID="ViewCourses" runat="server">
                <asp:Label ID="Label1" runat="server" Text="Course" AssociatedControlID="drpCourses" />
                <asp:DropDownList ID="drpCourses" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpCourses_SelectedIndexChanged" />
            </asp:View>
        </asp:MultiView>
        Status
        <asp:DropDownList ID="Status" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Status_SelectedIndexChanged">
            <asp:ListItem Value="" Text="All" />
            <asp:ListItem Value="1" Text="Active" />
            <asp:ListItem Value="0" Text="Inactive" />
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
    </asp:Panel>
    <asp:Button ID="Download" runat="server" Text="Download" OnClick="Download_Click" />
    <asp:MultiView ID="UserSummer" runat="server">
        <asp:View ID="ForUser" runat="server">
            <asp:GridView ID="UserSummeryLst1" runat="server" AutoGenerateColumns="true" />
        </asp:View>
        <asp:View ID="ForAdmin" runat="server">
            <asp:GridView ID="UserSummeryLst2" runat="server" AutoGenerateColumns="true" />
        </asp:View>
    </asp:MultiView>
</asp:Content>

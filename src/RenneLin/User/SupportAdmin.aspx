<%@ Page Title="Support Tickets" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="SupportAdmin.aspx.cs" Inherits="RenneLin.User.SupportAdmin" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Support tickets <asp:Label ID="uxCustomerName" runat="server" /></h2>
    <p>Search by
        <asp:DropDownList ID="uxcriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxcriteria_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="All" />
            <asp:ListItem Value="1" Text="User ID" />
            <asp:ListItem Value="3" Text="Mobile" />
            <asp:ListItem Value="7" Text="Course" />
            <asp:ListItem Value="8" Text="Email" />
        </asp:DropDownList>
    </p>
    <asp:MultiView ID="ViewCriteria" runat="server" ActiveViewIndex="-1">
        <asp:View ID="uxCoursevw" runat="server">
            <asp:Label ID="Label6" runat="server" Text="Course" />
            <asp:DropDownList ID="uxCourse" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxCourse_SelectedIndexChanged" />
        </asp:View>
        <asp:View ID="ViewTextbox" runat="server">
            <asp:Label ID="Label2" runat="server" Text="Value" />
            <asp:TextBox ID="uxSerachCriteriatxt" runat="server" />
            <asp:Button ID="uSearch" runat="server" Text="Search" OnClick="uSearch_Click" />
            <asp:Button ID="uxClear" runat="server" Text="Clear" OnClick="uxClear_Click" />
        </asp:View>
    </asp:MultiView>
    <p>From <asp:TextBox ID="FromDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <asp:Label ID="dslable" runat="server" />
    </p>
    <asp:GridView ID="uxComplaitnReqestGrid" runat="server" AllowPaging="true" EmptyDataText="No tickets."
        OnPageIndexChanging="uxComplaitnReqestGrid_PageIndexChanging" OnRowDataBound="uxComplaitnReqestGrid_RowDataBound"
        OnRowCommand="uxComplaitnReqestGrid_RowCommand">
        <Columns>
            <asp:TemplateField HeaderText="Action">
                <ItemTemplate>
                    <asp:Button ID="btnApprove" runat="server" Text="Solved" CommandName="SOLVED" CommandArgument='<%# Eval("TicketId") %>' />
                    <asp:Button ID="btnReject" runat="server" Text="Not solved" CommandName="NOTSOLVED" CommandArgument='<%# Eval("TicketId") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <div id="remarkModal" class="modal">
        <p>Why is this ticket not solved?</p>
        <asp:HiddenField ID="uxhidden" runat="server" />
        <input type="text" id="Remark" runat="server" />
        <button type="button" onclick="__doPostBack('REJECT', '')">Submit</button>
        <button type="button" onclick="document.getElementById('remarkModal').classList.remove('active')">Cancel</button>
    </div>
    <script>
        function openModal() { document.getElementById('remarkModal').classList.add('active'); }
    </script>
</asp:Content>

<%@ Page Title="KYC" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="KycDetails.aspx.cs" Inherits="RenneLin.User.KycDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>KYC <span id="KYCStatus" runat="server" class="status-badge">Not submitted</span></h2>
    <p id="KYCRemarks" runat="server">Upload your documents and bank details to complete your KYC.</p>

    <h3>Aadhaar <asp:Label ID="uxAadharLabel" runat="server" /></h3>
    <p>Aadhaar number <asp:TextBox ID="uxAadharNumber" runat="server" /></p>
    <h3>PAN <asp:Label ID="uxPanLabel" runat="server" /></h3>
    <p>PAN number <asp:TextBox ID="uxPANCardNo" runat="server" /></p>
    <h3>Nominee and bank <asp:Label ID="uxBanklabel" runat="server" /></h3>
    <p>Nominee name <asp:TextBox ID="uxNomineeName" runat="server" /></p>
    <p>Nominee relation
        <asp:DropDownList ID="uxNomineeRelation" runat="server">
            <asp:ListItem Value="1">Father</asp:ListItem>
            <asp:ListItem Value="2">Mother</asp:ListItem>
            <asp:ListItem Value="3">Spouse</asp:ListItem>
            <asp:ListItem Value="4">Son</asp:ListItem>
            <asp:ListItem Value="5">Daughter</asp:ListItem>
            <asp:ListItem Value="6">Brother</asp:ListItem>
            <asp:ListItem Value="7">Sister</asp:ListItem>
            <asp:ListItem Value="8">Other</asp:ListItem>
        </asp:DropDownList>
    </p>
    <p>Bank name <asp:TextBox ID="uxBankName" runat="server" /></p>
    <p>IFSC code <asp:TextBox ID="uxIFSCCode" runat="server" /></p>
    <p>Account number <asp:TextBox ID="uxAccountNumber" runat="server" /></p>
    <p>Account holder name <asp:TextBox ID="uxBankHolderName" runat="server" /></p>
    <p>Address <asp:TextBox ID="uxAddress" runat="server" TextMode="MultiLine" /></p>

    <h3>Documents</h3>
    <%-- The stored images are set at each load as data URLs; kept out of ViewState, which would double the page. --%>
    <div>Aadhaar front <asp:Label ID="StatusAadhaarFrontSide" runat="server" /><br />
        <asp:Image ID="ImgAadhaarFrontSide" runat="server" ClientIDMode="Static" Width="200" AlternateText="" EnableViewState="false" />
        <button id="btnSelectAadharFront" runat="server" type="button" onclick="pickDoc('SelectedAadharFront', 'ImgAadhaarFrontSide')">Select</button></div>
    <div>Aadhaar back <asp:Label ID="StatusAadhaarBackSide" runat="server" /><br />
        <asp:Image ID="ImgAadhaarBackSide" runat="server" ClientIDMode="Static" Width="200" AlternateText="" EnableViewState="false" />
        <button id="btnSelectAadharBack" runat="server" type="button" onclick="pickDoc('SelectedAadharBack', 'ImgAadhaarBackSide')">Select</button></div>
    <div>PAN front <asp:Label ID="StatusPanFrontSide" runat="server" /><br />
        <asp:Image ID="ImgPanFrontSide" runat="server" ClientIDMode="Static" Width="200" AlternateText="" EnableViewState="false" />
        <button id="btnSelectPanFront" runat="server" type="button" onclick="pickDoc('SelectedPanFront', 'ImgPanFrontSide')">Select</button></div>
    <div>PAN back <asp:Label ID="StatusPanBackSide" runat="server" /><br />
        <asp:Image ID="ImgPanBackSide" runat="server" ClientIDMode="Static" Width="200" AlternateText="" EnableViewState="false" />
        <button id="btnSelectPanBack" runat="server" type="button" onclick="pickDoc('SelecedPanBack', 'ImgPanBackSide')">Select</button></div>
    <div>Bank passbook or cancelled cheque <asp:Label ID="StatusPassbook" runat="server" /><br />
        <asp:Image ID="ImgPassbook" runat="server" ClientIDMode="Static" Width="200" AlternateText="" EnableViewState="false" />
        <button id="btnSelectPassbook" runat="server" type="button" onclick="pickDoc('SelectedPassbook', 'ImgPassbook')">Select</button></div>

    <asp:HiddenField ID="SelectedAadharFront" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="SelectedPassbook" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="SelecedPanBack" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="SelectedPanFront" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="SelectedAadharBack" runat="server" ClientIDMode="Static" />
    <p><asp:Button ID="uxSave" runat="server" Text="Submit KYC" OnClick="uxSave_Click" /></p>
    <asp:FileUpload ID="Document" runat="server" ClientIDMode="Static" accept="image/*" style="display:none" />

    <script>
        // One file input serves every card: the image is read as a data URL, previewed, and kept as plain
        // base64 (prefix stripped) in the card's hidden field; the input is cleared so no file is posted.
        var kycTarget, kycFile = document.getElementById('Document');
        function pickDoc(field, img) { kycTarget = [field, img]; kycFile.click(); }
        kycFile.onchange = function () {
            var file = kycFile.files[0], reader = new FileReader(), target = kycTarget;
            if (!file) return;
            reader.onload = function () {
                document.getElementById(target[0]).value = reader.result.split(',')[1];
                document.getElementById(target[1]).src = reader.result;
            };
            reader.readAsDataURL(file);
            kycFile.value = '';
        };
        // After a postback the hidden fields still hold the chosen images: show them again.
        [['SelectedAadharFront', 'ImgAadhaarFrontSide'], ['SelectedAadharBack', 'ImgAadhaarBackSide'],
         ['SelectedPanFront', 'ImgPanFrontSide'], ['SelecedPanBack', 'ImgPanBackSide'], ['SelectedPassbook', 'ImgPassbook']]
            .forEach(function (p) {
                var value = document.getElementById(p[0]).value;
                if (value) document.getElementById(p[1]).src = 'data:image/jpeg;base64,' + value;
            });
    </script>
</asp:Content>

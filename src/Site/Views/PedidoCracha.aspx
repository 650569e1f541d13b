<%@ Page Language="C#" AutoEventWireup="true" Inherits="SDI.Views.PedidoCracha" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>SDI - Pedido de Crachá</title>
    <link href="../Styles/Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form" runat="server">
        <div class="pagina">
            <h2>Pedido de Crachá</h2>
            <table>
                <tr><td>Nome:</td><td><asp:Label ID="lblNome" runat="server" /></td></tr>
                <tr><td>CPF:</td><td><asp:Label ID="lblCpf" runat="server" /></td></tr>
                <tr><td>Empresa:</td><td><asp:Label ID="lblEmpresa" runat="server" /></td></tr>
                <tr><td>Embarcação:</td><td><asp:Label ID="lblEmbarcacao" runat="server" /></td></tr>
            </table>
            <h2>Badge Request</h2>
            <table>
                <tr><td>Name:</td><td><asp:Label ID="lblName" runat="server" /></td></tr>
                <tr><td>Passport:</td><td><asp:Label ID="lblPassport" runat="server" /></td></tr>
                <tr><td>Company:</td><td><asp:Label ID="lblCompany" runat="server" /></td></tr>
                <tr><td>Ship:</td><td><asp:Label ID="lblShip" runat="server" /></td></tr>
            </table>
        </div>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="Site.Security.Login" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>SDI - Sistema de Declaração de Ingresso</title>
    <link href="../Styles/Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="login">
            <asp:Image ID="Image2" runat="server" ImageUrl="~/Images/logo.png" AlternateText="Logo" />
            <h2>SDI - Sistema de Declaração de Ingresso</h2>
            <asp:Panel ID="Panel1" runat="server" DefaultButton="btnOk">
                <table>
                    <tr>
                        <td><asp:Label ID="lblLogin" runat="server" Text="Usuário:" AssociatedControlID="txtLogin" /></td>
                        <td><asp:TextBox ID="txtLogin" runat="server" MaxLength="50" /></td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblSenha" runat="server" Text="Senha:" AssociatedControlID="txtSenha" /></td>
                        <td><asp:TextBox ID="txtSenha" runat="server" TextMode="Password" MaxLength="50" /></td>
                    </tr>
                    <tr>
                        <td></td>
                        <td><asp:Button ID="btnOk" runat="server" Text="Entrar" OnClick="AutenticarUsuario" /></td>
                    </tr>
                </table>
                <asp:Label ID="lblMensagem" runat="server" CssClass="lblMensagemErro" />
            </asp:Panel>
        </div>
    </form>
</body>
</html>

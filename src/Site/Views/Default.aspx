<%@ Page Language="C#" MasterPageFile="~/Template/Layout.master" AutoEventWireup="true" Inherits="Site.Views.Default" Title="SDI - Início" %>

<asp:Content ID="Content1" ContentPlaceHolderID="content" runat="server">
    <div class="pagina">
        <h2>Bem-vindo ao SDI - Sistema de Declaração de Ingresso</h2>
        <p>Escolha no menu acima a tela com que deseja trabalhar.</p>
    </div>
</asp:Content>

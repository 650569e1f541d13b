<%@ Page Language="C#" MasterPageFile="~/Template/Layout.master" AutoEventWireup="true" Inherits="SDI.Views.ControleDeclaracaoIngresso" EnableEventValidation="false" Title="SDI - Controle de Declaração de Ingresso" %>

<asp:Content ID="Content1" ContentPlaceHolderID="content" runat="server">
    <asp:UpdatePanel ID="upPrincipal" runat="server">
        <ContentTemplate>
            <div class="pagina">
                <h2>Controle de Declaração de Ingresso</h2>

                <fieldset id="fsMensagem" runat="server" visible="false">
                    <asp:LinkButton ID="lnkFake" runat="server" />
                    <asp:Label ID="lblMensagem" runat="server" />
                </fieldset>

                <fieldset id="fsFiltro" runat="server">
                    <legend>Filtro</legend>
                    <table>
                        <tr>
                            <td>Data inicial:</td>
                            <td><asp:TextBox ID="txtDataInicial" runat="server" MaxLength="10" Width="80" placeholder="dd/mm/aaaa" AutoPostBack="true" OnTextChanged="ValidarData" /></td>
                            <td>Data final:</td>
                            <td><asp:TextBox ID="txtDataFinal" runat="server" MaxLength="10" Width="80" placeholder="dd/mm/aaaa" AutoPostBack="true" OnTextChanged="ValidarData" /></td>
                            <td><asp:Label ID="lblValData" runat="server" CssClass="lblMensagemErro" /></td>
                        </tr>
                        <tr id="trProjeto" runat="server">
                            <td>Empresa:</td>
                            <td>
                                <asp:DropDownList ID="ddlEmpresa" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LimparCamposOpi">
                                    <asp:ListItem Value="0" Text="JALVITRA" />
                                    <asp:ListItem Value="1" Text="FENMELOR" />
                                    <asp:ListItem Value="2" Text="CYRIFEN" />
                                </asp:DropDownList>
                            </td>
                            <td>OPI:</td>
                            <td colspan="2">
                                <asp:TextBox ID="txtCodOpi" runat="server" MaxLength="8" Width="80" AutoPostBack="true" OnTextChanged="ObterOpi" />
                                <asp:TextBox ID="txtDescOpi" runat="server" ReadOnly="true" Width="250" />
                                <asp:ImageButton ID="btnPesquisarOpi" runat="server" ImageUrl="~/Images/pesquisar.png" AlternateText="Pesquisar OPI" ToolTip="Pesquisar OPI" OnClick="AbrirPopUpPesquisaOpi" />
                            </td>
                        </tr>
                    </table>
                    <asp:Button ID="btnPesquisar" runat="server" Text="PESQUISAR" OnClick="PreencherGridIngressante" />
                </fieldset>

                <fieldset id="fsGridIngressante" runat="server">
                    <legend>Declarações</legend>
                    <asp:Label ID="lblGridIngressante" runat="server" />
                    <asp:GridView ID="grdIngressante" runat="server" AutoGenerateColumns="false" DataSourceID="DSIngressante" CssClass="grid">
                        <Columns>
                            <asp:TemplateField>
                                <ItemTemplate>
                                    <asp:CheckBox ID="chkSeleciona" runat="server" />
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:BoundField DataField="id" HeaderText="Declaração" />
                            <asp:BoundField DataField="id_ingressante" HeaderText="Ingressante" />
                            <asp:BoundField DataField="nome" HeaderText="Nome" />
                            <asp:BoundField DataField="empresa_prest" HeaderText="Empresa prestadora" />
                            <asp:BoundField DataField="tipo" HeaderText="Tipo" />
                            <asp:BoundField DataField="estrangeiro" HeaderText="Estrangeiro" />
                            <asp:BoundField DataField="empresa" HeaderText="Empresa" />
                            <asp:BoundField DataField="opi" HeaderText="OPI" />
                            <asp:BoundField DataField="data_inicial" HeaderText="Data inicial" />
                            <asp:BoundField DataField="data_final" HeaderText="Data final" />
                            <asp:TemplateField HeaderText="Documentos">
                                <ItemTemplate>
                                    <asp:ImageButton ID="btnContrato" runat="server" ImageUrl="~/Images/contrato.png" AlternateText="Abrir contrato" ToolTip="Abrir contrato" CommandArgument='<%# Eval("id_ingressante") %>' OnClick="AbrirContrato" />
                                    <asp:ImageButton ID="btnQualificacaoCivil" runat="server" ImageUrl="~/Images/qualificacao.png" AlternateText="Abrir qualificação civil" ToolTip="Abrir qualificação civil" CommandArgument='<%# Eval("id_ingressante") %>' OnClick="AbrirQualificacaoCivil" />
                                    <asp:ImageButton ID="btnPedidoCracha" runat="server" ImageUrl="~/Images/cracha.png" AlternateText="Pedido de crachá" ToolTip="Pedido de crachá" CommandArgument='<%# Eval("id_ingressante") %>' OnClick="AbrirPedidoCracha" />
                                    <asp:ImageButton ID="btnHistorico" runat="server" ImageUrl="~/Images/historico.png" AlternateText="Histórico" ToolTip="Histórico" CommandArgument='<%# Eval("id") %>' OnClick="AbrirPopUpHistorico" />
                                </ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                    <asp:SqlDataSource ID="DSIngressante" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:SDI %>" ProviderName="<%$ ConnectionStrings:SDI.ProviderName %>"
                        SelectCommand="select '' id, '' id_ingressante, '' nome, '' empresa_prest, '' tipo, '' estrangeiro, '' empresa, '' opi, '' data_inicial, '' data_final from dual where 1=0" />
                </fieldset>

                <fieldset id="fsOperacao" runat="server" visible="false">
                    <asp:Button ID="btnAprovar" runat="server" Text="APROVAR" Width="100" OnClick="Aprovar" />
                    <asp:Button ID="btnAbrirPopUpMotivoReprovacao" runat="server" Text="REPROVAR" Width="100" OnClick="AbrirPopUpMotivoReprovacao" />
                </fieldset>
            </div>

            <asp:Label ID="lblNullOpi" runat="server" />
            <asp:Label ID="lblNullPopUpMotivoReprovacao" runat="server" />
            <asp:Label ID="lblNullPopUpHistorico" runat="server" />

            <asp:Panel ID="pnlPesquisaOpi" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharMPEOpi" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Fechar" ToolTip="Fechar" />
                <h3>Pesquisar OPI</h3>
                <asp:DropDownList ID="ddlCriterioOpi" runat="server">
                    <asp:ListItem Value="0" Text="Contém" />
                    <asp:ListItem Value="1" Text="Começa com" />
                    <asp:ListItem Value="2" Text="Igual a" />
                </asp:DropDownList>
                <asp:TextBox ID="txtPalavraChaveOpi" runat="server" placeholder="Embarcação" />
                <asp:ImageButton ID="btnPesquisarOpiModal" runat="server" ImageUrl="~/Images/pesquisar.png" AlternateText="Pesquisar" ToolTip="Pesquisar" OnClick="PreencherGridResultadoPesquisaOpi" />
                <br />
                <asp:Label ID="lblMensagemGridOpi" runat="server" />
                <asp:GridView ID="grdResultadoOpi" runat="server" AutoGenerateColumns="false" DataSourceID="DSResultadoPesquisaOpi" CssClass="grid" OnRowDataBound="AtribuirEventoOnClick" OnSelectedIndexChanged="TranferirOpiSelecionadaParaCampo">
                    <Columns>
                        <asp:BoundField DataField="proposta" HeaderText="Proposta" />
                        <asp:BoundField DataField="ncc" HeaderText="NCC" />
                        <asp:BoundField DataField="embarcacao" HeaderText="Embarcação" />
                        <asp:BoundField DataField="dt_abertura" HeaderText="Abertura" />
                    </Columns>
                </asp:GridView>
                <asp:SqlDataSource ID="DSResultadoPesquisaOpi" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:SDI %>" ProviderName="<%$ ConnectionStrings:SDI.ProviderName %>"
                    SelectCommand="select proposta, ncc, embarcacao, dt_abertura from opi where 1=0" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="mpPesquisaOpi" runat="server" TargetControlID="lblNullOpi" PopupControlID="pnlPesquisaOpi" BackgroundCssClass="modalBackground" />

            <asp:Panel ID="pnlPopUpMotivoReprovacao" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharPopUpMotivoReprovacao" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Fechar" ToolTip="Fechar" />
                <h3>Motivo da reprovação</h3>
                <asp:TextBox ID="txtMotivoReprovacao" runat="server" TextMode="MultiLine" Rows="4" Columns="60" />
                <br />
                <asp:ImageButton ID="btnReprovar" runat="server" ImageUrl="~/Images/reprovar.png" AlternateText="Reprovar" ToolTip="Reprovar as declarações selecionadas" OnClick="Reprovar" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="PopUpMotivoReprovacao" runat="server" TargetControlID="lblNullPopUpMotivoReprovacao" PopupControlID="pnlPopUpMotivoReprovacao" BackgroundCssClass="modalBackground" />

            <asp:Panel ID="pnlPopUpHistorico" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharHistorico" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Fechar" ToolTip="Fechar" />
                <h3>Histórico</h3>
                <asp:GridView ID="grdHistorico" runat="server" AutoGenerateColumns="false" DataSourceID="DSHistorico" CssClass="grid">
                    <Columns>
                        <asp:BoundField DataField="descricao" HeaderText="Descrição" />
                        <asp:BoundField DataField="resp" HeaderText="Responsável" />
                        <asp:BoundField DataField="data" HeaderText="Data" />
                    </Columns>
                </asp:GridView>
                <asp:SqlDataSource ID="DSHistorico" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:SDI %>" ProviderName="<%$ ConnectionStrings:SDI.ProviderName %>"
                    SelectCommand="select descricao, '' resp, '' data from sdi_historico_di where 1=0" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="PopUpHistorico" runat="server" TargetControlID="lblNullPopUpHistorico" PopupControlID="pnlPopUpHistorico" BackgroundCssClass="modalBackground" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>

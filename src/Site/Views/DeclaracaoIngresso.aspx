<%@ Page Language="C#" MasterPageFile="~/Template/Layout.master" AutoEventWireup="true" Inherits="SDI.Views.DeclaracaoIngresso" EnableEventValidation="false" Title="SDI - Declaração de Ingresso" %>

<asp:Content ID="Content1" ContentPlaceHolderID="content" runat="server">
    <script type="text/javascript">
        function LimparSelecao() {
            var caixas = document.querySelectorAll("input[type=checkbox][id*='chkSelecionaFuncionario']");
            for (var i = 0; i < caixas.length; i++) {
                caixas[i].checked = false;
            }
        }
    </script>
    <asp:UpdatePanel ID="upPrincipal" runat="server">
        <Triggers>
            <asp:PostBackTrigger ControlID="btnSalvarIngressante" />
        </Triggers>
        <ContentTemplate>
            <div class="pagina">
                <h2>Declaração de Ingresso</h2>
                <asp:Button ID="btnForcePostback" runat="server" Style="display: none" />
                <asp:ImageButton ID="btnNovo" runat="server" ImageUrl="~/Images/novo.png" AlternateText="Nova declaração" ToolTip="Nova declaração" OnClick="NovoDI" />
                <asp:ImageButton ID="btnSalvar" runat="server" ImageUrl="~/Images/salvar.png" AlternateText="Salvar declaração" ToolTip="Salvar declaração" OnClick="SalvarDI" />

                <fieldset id="fsMensagem" runat="server" visible="false">
                    <asp:LinkButton ID="lnkFake" runat="server" />
                    <asp:Label ID="lblMensagem" runat="server" />
                </fieldset>

                <fieldset id="fsCabecalhoDI" runat="server">
                    <legend>Declaração</legend>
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
                </fieldset>

                <fieldset id="fsGridIngressante" runat="server" visible="false">
                    <legend>Ingressantes</legend>
                    <asp:ImageButton ID="btnIncluirIngressante" runat="server" ImageUrl="~/Images/incluir.png" AlternateText="Incluir ingressantes" ToolTip="Incluir ingressantes" OnClick="AbrirPopUpIncluirIngressante" />
                    <asp:Label ID="lblGridIngressante" runat="server" />
                    <asp:GridView ID="grdIngressante" runat="server" AutoGenerateColumns="false" CssClass="grid">
                        <Columns>
                            <asp:BoundField DataField="id" HeaderText="Código" HtmlEncode="false" />
                            <asp:BoundField DataField="nome" HeaderText="Nome" HtmlEncode="false" />
                            <asp:BoundField DataField="empresa" HeaderText="Empresa" HtmlEncode="false" />
                            <asp:BoundField DataField="tipo" HeaderText="Tipo" HtmlEncode="false" />
                            <asp:BoundField DataField="estrangeiro" HeaderText="Estrangeiro" HtmlEncode="false" />
                            <asp:TemplateField HeaderText="Documentos">
                                <ItemTemplate>
                                    <asp:ImageButton ID="btnContrato" runat="server" ImageUrl="~/Images/contrato.png" AlternateText="Abrir contrato" ToolTip="Abrir contrato" CommandArgument='<%# Eval("id") %>' OnClick="AbrirContrato" />
                                    <asp:ImageButton ID="btnQualificacaoCivil" runat="server" ImageUrl="~/Images/qualificacao.png" AlternateText="Abrir qualificação civil" ToolTip="Abrir qualificação civil" CommandArgument='<%# Eval("id") %>' OnClick="AbrirQualificacaoCivil" />
                                    <asp:ImageButton ID="btnPedidoCracha" runat="server" ImageUrl="~/Images/cracha.png" AlternateText="Pedido de crachá" ToolTip="Pedido de crachá" CommandArgument='<%# Eval("id") %>' OnClick="AbrirPedidoCracha" />
                                    <asp:ImageButton ID="btnRemover" runat="server" ImageUrl="~/Images/remover.png" AlternateText="Remover da lista" ToolTip="Remover da lista" CommandArgument='<%# Eval("id") %>' OnClick="RemoverIngressanteDaLista" />
                                </ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </fieldset>
            </div>

            <asp:Label ID="lblNullOpi" runat="server" />
            <asp:Label ID="lblNullIncluirIngressante" runat="server" />
            <asp:Label ID="lblNullCadastroIngressante" runat="server" />
            <asp:Label ID="lblNullCadastroEmpresa" runat="server" />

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

            <asp:Panel ID="pnlPopUpIncluirIngressante" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharPopUpIncluirIngressante" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Fechar" ToolTip="Fechar" />
                <h3>Incluir ingressantes</h3>
                <table>
                    <tr>
                        <td>Tipo:</td>
                        <td>
                            <asp:DropDownList ID="ddlTipoIngressanteInclusao" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ValidarSelecaoTipoIngressante">
                                <asp:ListItem Value="0" Text="Selecione" />
                                <asp:ListItem Value="P" Text="PRESTADOR DE SERVIÇO" />
                                <asp:ListItem Value="T" Text="TRIPULANTE" />
                                <asp:ListItem Value="V" Text="VISITANTE" />
                            </asp:DropDownList>
                        </td>
                    </tr>
                    <tr id="trEmpresaPrestadoraIncluirIngressante" runat="server" visible="false">
                        <td>Empresa prestadora:</td>
                        <td>
                            <asp:DropDownList ID="ddlEmpresaPrestadoraIncluirIngressante" runat="server" />
                            <asp:ImageButton ID="btnAbrirPopUpCadastroEmpresaInclusao" runat="server" ImageUrl="~/Images/empresa.png" AlternateText="Cadastrar empresa" ToolTip="Cadastrar empresa" OnClick="AbrirPopUpCadastroEmpresa" />
                        </td>
                    </tr>
                    <tr>
                        <td>Nome:</td>
                        <td>
                            <asp:TextBox ID="txtNomeIngressanteInclusao" runat="server" Width="250" />
                            <asp:Button ID="btnPesquisarIngressante" runat="server" Text="PESQUISAR" OnClick="PesquisarIngressante" />
                            <asp:ImageButton ID="btnAdicionarIngressante" runat="server" ImageUrl="~/Images/adicionar.png" AlternateText="Cadastrar ingressante" ToolTip="Cadastrar ingressante" OnClick="AbrirPopUpCadastroIngressante" />
                        </td>
                    </tr>
                </table>
                <asp:GridView ID="grdPopUpIncluirIngressante" runat="server" AutoGenerateColumns="false" DataSourceID="DSPopUpIncluirIngressante" CssClass="grid">
                    <Columns>
                        <asp:TemplateField>
                            <ItemTemplate>
                                <asp:CheckBox ID="chkSelecionaFuncionario" runat="server" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="id_ingressante" HeaderText="Código" />
                        <asp:BoundField DataField="nome" HeaderText="Nome" />
                        <asp:BoundField DataField="desc_empresa" HeaderText="Empresa" />
                        <asp:BoundField DataField="tipo" HeaderText="Tipo" />
                        <asp:BoundField DataField="estrangeiro" HeaderText="Estrangeiro" />
                    </Columns>
                </asp:GridView>
                <asp:SqlDataSource ID="DSPopUpIncluirIngressante" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:SDI %>" ProviderName="<%$ ConnectionStrings:SDI.ProviderName %>"
                    SelectCommand="select i.id_ingressante, i.nome, '' desc_empresa, i.tipo, i.estrangeiro from sdi_ingressante i where 1=0" />
                <asp:Label ID="lblMensagemIncluirIngressante" runat="server" />
                <br />
                <asp:Button ID="btnIncluirIngressanteSelecionado" runat="server" Text="INCLUIR SELECIONADOS" Visible="false" OnClick="IncluirIngressanteNoGrid" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="PopUpIncluirIngressante" runat="server" TargetControlID="lblNullIncluirIngressante" PopupControlID="pnlPopUpIncluirIngressante" BackgroundCssClass="modalBackground" />

            <asp:Panel ID="pnlPopUpCadastroIngressante" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharPopUpCadastroIngressante" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Cancelar cadastro" ToolTip="Cancelar cadastro" OnClick="CancelarCadastroIngressante" />
                <h3>Cadastro de ingressante</h3>
                <table>
                    <tr id="trId" runat="server" visible="false">
                        <td>Código:</td>
                        <td><asp:TextBox ID="txtId" runat="server" ReadOnly="true" Text="0" /></td>
                    </tr>
                    <tr>
                        <td id="tdRotuloTipo" runat="server" width="60">Tipo:</td>
                        <td>
                            <asp:DropDownList ID="ddlTipoIngressanteCadastro" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ValidarSelecaoTipoIngressanteCadastro">
                                <asp:ListItem Value="0" Text="Selecione" />
                                <asp:ListItem Value="P" Text="PRESTADOR DE SERVIÇO" />
                                <asp:ListItem Value="T" Text="TRIPULANTE" />
                                <asp:ListItem Value="V" Text="VISITANTE" />
                            </asp:DropDownList>
                            <asp:CheckBox ID="chkEstrangeiro" runat="server" AutoPostBack="true" OnCheckedChanged="ValidarSelecaoEstrangeiro" Visible="false" />
                            <asp:Label ID="lblEstrangeiro" runat="server" Text="Estrangeiro" AssociatedControlID="chkEstrangeiro" Visible="false" />
                        </td>
                    </tr>
                    <tr id="trNome" runat="server" visible="false">
                        <td>Nome:</td>
                        <td><asp:TextBox ID="txtNomeIngressanteCadastro" runat="server" Width="300" /></td>
                    </tr>
                    <tr id="trEmpresaPrestadoraCadastroIngressante" runat="server" visible="false">
                        <td>Empresa prestadora:</td>
                        <td>
                            <asp:DropDownList ID="ddlEmpresaPrestadoraCadastroIngressante" runat="server" />
                            <asp:ImageButton ID="btnAbrirPopUpCadastroEmpresaCadastroIngressante" runat="server" ImageUrl="~/Images/empresa.png" AlternateText="Cadastrar empresa" ToolTip="Cadastrar empresa" OnClick="AbrirPopUpCadastroEmpresa" />
                        </td>
                    </tr>
                    <tr id="trCpf" runat="server" visible="false">
                        <td>CPF:</td>
                        <td><asp:TextBox ID="txtCpf" runat="server" MaxLength="14" placeholder="000.000.000-00" /></td>
                    </tr>
                    <tr id="trCtps" runat="server" visible="false">
                        <td>CTPS:</td>
                        <td>Número <asp:TextBox ID="txtCTPSNumero" runat="server" Width="80" /> Série <asp:TextBox ID="txtCTPSSerie" runat="server" Width="60" /></td>
                    </tr>
                    <tr id="trPassaporte" runat="server" visible="false">
                        <td>Passaporte:</td>
                        <td>Número <asp:TextBox ID="txtPassaporteNumero" runat="server" Width="80" /> Emissão <asp:TextBox ID="txtPassaporteDataEmissao" runat="server" MaxLength="10" Width="80" /> Validade <asp:TextBox ID="txtPassaporteValidade" runat="server" MaxLength="10" Width="80" /></td>
                    </tr>
                    <tr id="trCnh" runat="server" visible="false">
                        <td>CNH:</td>
                        <td>Número <asp:TextBox ID="txtCNHNumero" runat="server" Width="80" /> Emissão <asp:TextBox ID="txtCNHDataEmissao" runat="server" MaxLength="10" Width="80" /> Validade <asp:TextBox ID="txtCNHValidade" runat="server" MaxLength="10" Width="80" /></td>
                    </tr>
                    <tr id="trAso" runat="server" visible="false">
                        <td>ASO:</td>
                        <td>Número <asp:TextBox ID="txtASONumero" runat="server" Width="80" /> Emissão <asp:TextBox ID="txtASODataEmissao" runat="server" MaxLength="10" Width="80" AutoPostBack="true" OnTextChanged="AdicionarValidadeASO" /> Validade <asp:TextBox ID="txtASOValidade" runat="server" MaxLength="10" Width="80" /></td>
                    </tr>
                    <tr id="trCertificadoNR33" runat="server" visible="false">
                        <td>Certificado NR-33:</td>
                        <td>Número <asp:TextBox ID="txtCertificadoNR33Numero" runat="server" Width="80" /> Emissão <asp:TextBox ID="txtCertificadoNR33DataEmissao" runat="server" MaxLength="10" Width="80" /> Validade <asp:TextBox ID="txtCertificadoNR33Validade" runat="server" MaxLength="10" Width="80" /></td>
                    </tr>
                    <tr id="trContrato" runat="server" visible="false">
                        <td>Contrato:</td>
                        <td><asp:FileUpload ID="fuContrato" runat="server" /></td>
                    </tr>
                    <tr id="trQualificacaoCivil" runat="server" visible="false">
                        <td>Qualificação civil:</td>
                        <td><asp:FileUpload ID="fuQualificacaoCivil" runat="server" /></td>
                    </tr>
                </table>
                <asp:Label ID="lblMensagemCadastroIngressante" runat="server" CssClass="lblMensagemErro" />
                <br />
                <asp:Button ID="btnSalvarIngressante" runat="server" Text="SALVAR" Visible="false" OnClick="SalvarCadastroIngressante" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="PopUpCadastroIngressante" runat="server" TargetControlID="lblNullCadastroIngressante" PopupControlID="pnlPopUpCadastroIngressante" BackgroundCssClass="modalBackground" />

            <asp:Panel ID="pnlPopUpCadastroEmpresa" runat="server" CssClass="popup">
                <asp:ImageButton ID="btnFecharPopUpCadastroEmpresa" runat="server" ImageUrl="~/Images/fechar.png" AlternateText="Cancelar cadastro" ToolTip="Cancelar cadastro" OnClick="CancelarCadastroEmpresa" />
                <h3>Cadastro de empresa</h3>
                <table>
                    <tr id="trTipoEmpresa" runat="server">
                        <td>Tipo:</td>
                        <td>
                            <asp:DropDownList ID="ddlTipoEmpresa" runat="server">
                                <asp:ListItem Value="0" Text="Selecione" />
                                <asp:ListItem Value="P" Text="PRESTADORA DE SERVIÇO" />
                                <asp:ListItem Value="F" Text="FORNECEDORA" />
                                <asp:ListItem Value="O" Text="OUTRA" />
                            </asp:DropDownList>
                        </td>
                    </tr>
                    <tr><td>Nome:</td><td><asp:TextBox ID="txtNomeEmpresa" runat="server" Width="250" /></td></tr>
                    <tr><td>Razão social:</td><td><asp:TextBox ID="txtRazaoSocial" runat="server" Width="250" /></td></tr>
                    <tr><td>CNPJ:</td><td><asp:TextBox ID="txtCNPJ" runat="server" MaxLength="18" placeholder="00.000.000/0000-00" /></td></tr>
                    <tr><td>Responsável:</td><td><asp:TextBox ID="txtResponsavel" runat="server" Width="250" /></td></tr>
                    <tr><td>Telefone:</td><td><asp:TextBox ID="txtTelefone" runat="server" /></td></tr>
                    <tr><td>E-mail:</td><td><asp:TextBox ID="txtEmail" runat="server" Width="250" /></td></tr>
                </table>
                <asp:Label ID="lblMensagemCadastroEmpresa" runat="server" CssClass="lblMensagemErro" />
                <br />
                <asp:Button ID="btnSalvarEmpresa" runat="server" Text="SALVAR" OnClick="SalvarCadastroEmpresa" />
            </asp:Panel>
            <ajaxToolkit:ModalPopupExtender ID="PopUpCadastroEmpresa" runat="server" TargetControlID="lblNullCadastroEmpresa" PopupControlID="pnlPopUpCadastroEmpresa" BackgroundCssClass="modalBackground" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>

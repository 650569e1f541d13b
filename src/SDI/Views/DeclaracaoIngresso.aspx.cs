/*
 * Runs a Web Forms page where a logged-in user builds a declaração de ingresso. The user picks a
 * date range and an OPI, assembles a list of ingressantes in grdIngressante, and saves one pending
 * record per person for that period. Four modal popups run on the same page: OPI search,
 * ingressante search and inclusion, ingressante registration, and company registration. Each
 * postback from inside a popup must call its Show again or the popup closes. The working list has
 * no backing store: it is read back from the grid's rendered cells into a new DataTable and
 * rebound whenever it changes. Session carries the logged user, which popup opened company
 * registration, the uploaded file controls, and the values handed to PedidoCracha.aspx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DAL.Entity;
using Site.Controllers;
using System.Data;
using System.Net.Mail;
using System.Net;
using DAL.Entity.SDI;
using System.IO;

namespace SDI.Views
{
    /// <summary>
    /// Code-behind whose state between requests lives only in control view state, the grids'
    /// rendered rows and Session. Handlers with (sender, EventArgs) wrap the work in try/catch and
    /// turn exceptions into on-screen text. The parameterless overloads hold the logic and throw,
    /// so several handlers can reuse them and choose where the message is shown.
    /// </summary>
    public class DeclaracaoIngresso : System.Web.UI.Page
    {
        /// <summary>
        /// Several handlers only toggle visibility or focus. Any control they change must sit
        /// inside an update region that the postback refreshes, or the change is not seen.
        /// </summary>
        protected UpdatePanel upPrincipal;
        protected Button btnForcePostback;
        protected ImageButton btnNovo;
        protected ImageButton btnSalvar;
        protected HtmlGenericControl fsMensagem;
        /// <summary>
        /// Mensagem and MensagemErro focus this control last. Because the later Focus call is the
        /// one that takes effect, this link, not the label, ends up focused.
        /// </summary>
        protected LinkButton lnkFake;
        protected Label lblMensagem;
        protected HtmlGenericControl fsCabecalhoDI;
        protected TextBox txtDataInicial;
        protected TextBox txtDataFinal;
        /// <summary>
        /// Receives the messages from ValidarData, so date errors and the OPI errors raised through
        /// ValidarData appear here rather than in the banner.
        /// </summary>
        protected Label lblValData;
        protected HtmlTableRow trProjeto;
        protected DropDownList ddlEmpresa;
        protected TextBox txtCodOpi;
        protected TextBox txtDescOpi;
        protected ImageButton btnPesquisarOpi;
        /// <summary>
        /// ObterOpi shows this block only when both dates and a valid OPI are present. ValidarData
        /// and ObterOpi hide it again when a date or the OPI code is missing.
        /// </summary>
        protected HtmlGenericControl fsGridIngressante;
        protected ImageButton btnIncluirIngressante;
        protected Label lblGridIngressante;
        /// <summary>
        /// Holds the declaration's working list. Cells 0 to 4 must stay id, nome, empresa, tipo and
        /// estrangeiro in that order, because every rebuild and SalvarDI read them by index.
        /// </summary>
        protected GridView grdIngressante;
        protected Panel pnlPesquisaOpi;
        protected ImageButton btnFecharMPEOpi;
        protected DropDownList ddlCriterioOpi;
        protected TextBox txtPalavraChaveOpi;
        protected ImageButton btnPesquisarOpiModal;
        protected Label lblMensagemGridOpi;
        protected GridView grdResultadoOpi;
        /// <summary>
        /// PreencherGridResultadoPesquisaOpi replaces this source's SelectCommand and parameters on
        /// every search, so nothing set on it elsewhere survives a search.
        /// </summary>
        protected SqlDataSource DSResultadoPesquisaOpi;
        protected Label lblNullOpi;
        /// <summary>
        /// The OPI search popup. Handlers that post back from inside it call Show again to keep it
        /// open.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender mpPesquisaOpi;
        protected Label lblNullIncluirIngressante;
        protected Label lblNullCadastroIngressante;
        protected Label lblNullCadastroEmpresa;
        protected Panel pnlPopUpIncluirIngressante;
        protected ImageButton btnFecharPopUpIncluirIngressante;
        protected DropDownList ddlTipoIngressanteInclusao;
        protected HtmlTableRow trEmpresaPrestadoraIncluirIngressante;
        protected DropDownList ddlEmpresaPrestadoraIncluirIngressante;
        protected ImageButton btnAbrirPopUpCadastroEmpresaInclusao;
        protected TextBox txtNomeIngressanteInclusao;
        protected ImageButton btnAdicionarIngressante;
        /// <summary>
        /// IncluirIngressanteNoGrid reads cell 1 of each row as the ingressante id. It also expects
        /// a CheckBox named chkSelecionaFuncionario in every row.
        /// </summary>
        protected GridView grdPopUpIncluirIngressante;
        /// <summary>
        /// PesquisarIngressante rebuilds this source's query and parameters before each bind.
        /// </summary>
        protected SqlDataSource DSPopUpIncluirIngressante;
        protected Label lblMensagemIncluirIngressante;
        protected Button btnPesquisarIngressante;
        protected Button btnIncluirIngressanteSelecionado;
        /// <summary>
        /// The search and inclusion popup. It is also reopened when the registration or company
        /// popups are cancelled or saved from it.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender PopUpIncluirIngressante;
        protected Panel pnlPopUpCadastroIngressante;
        protected ImageButton btnFecharPopUpCadastroIngressante;
        protected HtmlTableRow trId;
        /// <summary>
        /// LimparFormCadastroIngressante sets this to "0"; no method in this class reads it back.
        /// </summary>
        protected TextBox txtId;
        protected HtmlTableCell tdRotuloTipo;
        protected DropDownList ddlTipoIngressanteCadastro;
        protected CheckBox chkEstrangeiro;
        protected Label lblEstrangeiro;
        protected HtmlTableRow trNome;
        protected TextBox txtNomeIngressanteCadastro;
        protected HtmlTableRow trEmpresaPrestadoraCadastroIngressante;
        protected DropDownList ddlEmpresaPrestadoraCadastroIngressante;
        protected ImageButton btnAbrirPopUpCadastroEmpresaCadastroIngressante;
        protected HtmlTableRow trCpf;
        protected TextBox txtCpf;
        protected HtmlTableRow trCtps;
        protected TextBox txtCTPSNumero;
        protected TextBox txtCTPSSerie;
        protected HtmlTableRow trPassaporte;
        protected TextBox txtPassaporteNumero;
        protected TextBox txtPassaporteDataEmissao;
        protected TextBox txtPassaporteValidade;
        protected HtmlTableRow trCnh;
        protected TextBox txtCNHNumero;
        protected TextBox txtCNHDataEmissao;
        protected TextBox txtCNHValidade;
        protected HtmlTableRow trAso;
        protected TextBox txtASONumero;
        protected TextBox txtASODataEmissao;
        protected TextBox txtASOValidade;
        protected HtmlTableRow trCertificadoNR33;
        protected TextBox txtCertificadoNR33Numero;
        protected TextBox txtCertificadoNR33DataEmissao;
        protected TextBox txtCertificadoNR33Validade;
        protected HtmlTableRow trContrato;
        /// <summary>
        /// This field is assigned as well as read. ValidarCamposCadastroIngressante and the catch
        /// in SalvarCadastroIngressante can swap in the FileUpload kept in Session["fuContrato"].
        /// </summary>
        protected FileUpload fuContrato;
        protected HtmlTableRow trQualificacaoCivil;
        protected FileUpload fuQualificacaoCivil;
        protected Label lblMensagemCadastroIngressante;
        protected Button btnSalvarIngressante;
        /// <summary>
        /// The ingressante registration popup, reached from the inclusion popup and returned to
        /// after company registration when the session flag is false.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender PopUpCadastroIngressante;
        protected Panel pnlPopUpCadastroEmpresa;
        protected ImageButton btnFecharPopUpCadastroEmpresa;
        protected HtmlTableRow trTipoEmpresa;
        protected DropDownList ddlTipoEmpresa;
        protected TextBox txtNomeEmpresa;
        protected TextBox txtRazaoSocial;
        protected TextBox txtCNPJ;
        protected TextBox txtResponsavel;
        protected TextBox txtTelefone;
        protected TextBox txtEmail;
        protected Label lblMensagemCadastroEmpresa;
        protected Button btnSalvarEmpresa;
        /// <summary>
        /// The company registration popup. Session["CadastroEmpresaDaInclusao"] records which popup
        /// opened it so that cancel and save can return there.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender PopUpCadastroEmpresa;

        /// <summary>
        /// Runs its setup only on the first GET; postbacks rely on view state. It fills both
        /// company lists and then, if a user is in session, pre-fills the OPI fields.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // Runs before the session check, so the company lists are filled even when the
                    // session has expired and the redirect script is queued.
                    CarregarListaEmpresa();

                    if (SessaoUsuarioAtiva())
                    {
                        Opi opi = null;
                        DAL.Entity.Usuario usuario = (DAL.Entity.Usuario)Session["Usuario"];
                        // Only the first OPI linked to the user is used to pre-fill the header. A
                        // user with no links keeps empty OPI fields and must search for one.
                        IList lista = new OpiUsuarioCtrl().ListarPorIdUsuario(usuario.Id);

                        if (lista.Count > 0)
                        {
                            OpiUsuario opiUsuario = (OpiUsuario)lista[0];

                            opi = new OpiCtrl().ObterPorId(opiUsuario.IdOpi);

                            if (opi != null)
                            {
                                // The OPI's company code must match one of ddlEmpresa's item
                                // values for this selection to apply.
                                ddlEmpresa.SelectedValue = opi.CodEmpresa.ToString();
                                txtCodOpi.Text = opi.Ncc;
                                txtDescOpi.Text = opi.Embarcacao.ToUpper();
                            }
                            else
                            {
                                // A link that points to a missing OPI is reported through the
                                // catch below as a banner error, not silently ignored.
                                throw new Exception("A OPI " + opiUsuario.IdOpi + " associada ao seu usuário não foi localizada. Por favor, entre em contato com o setor responsável.");
                            }
                        }
                    }
                    else
                    {
                        ExibirMensagemSessaoExpirada();
                    }

                    txtDataInicial.Focus();
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Opens the stored contract file in a new window. The row's ImageButton carries the
        /// ingressante id in CommandArgument, and the path comes from the record saved by
        /// SalvarCadastroIngressante.
        /// </summary>
        protected void AbrirContrato(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                string id = (sender as ImageButton).CommandArgument;

                if (id != "")
                {
                    Ingressante ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(id));

                    if (ingressante != null)
                    {
                        // PathContrato is an app-relative path such as "~/Upload/Contrato/42.pdf".
                        // For a visitor it was never set, because SalvarCadastroIngressante stores
                        // files only for types other than "V".
                        ResponseHelper.Redirect(Response, ingressante.PathContrato, "_blank", "menubar=0,scrollbars=1,width=930,height=740,top=10,resizable=yes");
                    }
                    else
                    {
                        throw new Exception("Registro não localizado.");
                    }
                }
                else
                {
                    throw new Exception("Não foi possível compreender o identificador deste registro. Por favor, tente novamente e, se o problema persistir, entre em contato com o administrador do sistema.");
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Same flow as AbrirContrato but for PathQualificacaoCivil. An empty CommandArgument
        /// reaches Convert.ToInt32 directly, and the resulting FormatException message is shown by
        /// the catch.
        /// </summary>
        protected void AbrirQualificacaoCivil(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                string id = (sender as ImageButton).CommandArgument;

                Ingressante ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(id));

                if (ingressante != null)
                {
                    ResponseHelper.Redirect(Response, ingressante.PathQualificacaoCivil, "_blank", "menubar=0,scrollbars=1,width=930,height=740,top=10,resizable=yes");
                }
                else
                {
                    throw new Exception("Registro não localizado.");
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Hands the selected ingressante and the vessel description to PedidoCracha.aspx through
        /// Session, then opens that page in a new window.
        /// </summary>
        protected void AbrirPedidoCracha(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                string id = (sender as ImageButton).CommandArgument;

                if (id != "")
                {
                    Ingressante ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(id));

                    if (ingressante != null)
                    {
                        // Session["Ingressante"] and Session["Embarcacao"] must be set before the
                        // redirect, since the opened page is a separate request that can only see
                        // them there.
                        Session["Ingressante"] = ingressante;
                        // Takes the description from the text box, so it reflects whatever OPI is
                        // currently shown in the header.
                        Session["Embarcacao"] = txtDescOpi.Text;

                        ResponseHelper.Redirect(Response, "~/Views/PedidoCracha.aspx", "_blank", "menubar=0,scrollbars=1,width=930,height=740,top=10,resizable=yes");
                    }
                    else
                    {
                        throw new Exception("Registro não localizado.");
                    }
                }
                else
                {
                    throw new Exception("Não foi possível compreender o identificador deste registro. Por favor, tente novamente e, se o problema persistir, entre em contato com o administrador do sistema.");
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Shared handler for both "add company" buttons. The sender's ID decides which popup the
        /// user returns to after the company form is saved or cancelled.
        /// </summary>
        protected void AbrirPopUpCadastroEmpresa(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                lblMensagemCadastroEmpresa.Text = null;
                LimparFormCadastroEmpresa();

                // Any sender other than btnAbrirPopUpCadastroEmpresaInclusao, including the button
                // in the registration popup, sets the flag to false.
                if ((sender as ImageButton).ID == "btnAbrirPopUpCadastroEmpresaInclusao")
                {
                    Session["CadastroEmpresaDaInclusao"] = true;
                }
                else
                {
                    Session["CadastroEmpresaDaInclusao"] = false;
                }

                PopUpCadastroEmpresa.Show();
                ddlTipoEmpresa.Focus();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Resets the OPI search popup. The keyword is cleared and the grid rebound before showing,
        /// so the grid reflects the data source's current query.
        /// </summary>
        protected void AbrirPopUpPesquisaOpi(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                lblMensagemGridOpi.Text = null;

                txtPalavraChaveOpi.Text = null;
                grdResultadoOpi.DataBind();

                mpPesquisaOpi.Show();
                txtCodOpi.Focus();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Resets the inclusion popup to "no type, no company, no name". The include button is
        /// hidden until a search returns rows.
        /// </summary>
        protected void AbrirPopUpIncluirIngressante(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                lblMensagemIncluirIngressante.Text = null;

                // "0" is the "Selecione" item and means no filter throughout this page.
                ddlTipoIngressanteInclusao.SelectedValue = "0";
                ddlEmpresaPrestadoraIncluirIngressante.SelectedValue = "0";
                trEmpresaPrestadoraIncluirIngressante.Visible = false;
                txtNomeIngressanteInclusao.Text = null;

                grdPopUpIncluirIngressante.DataBind();

                PopUpIncluirIngressante.Show();
                txtNomeIngressanteInclusao.Focus();
                // Only PesquisarIngressante shows this button again, after a search returns rows,
                // so the selection step cannot run on an empty result.
                btnIncluirIngressanteSelecionado.Visible = false;
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Opens the registration popup pre-filled from the inclusion popup's current filters. The
        /// user can register a person the search did not find without typing the type, company or
        /// name again.
        /// </summary>
        protected void AbrirPopUpCadastroIngressante(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                // The form is cleared before copying, so stale values from an earlier registration
                // never mix with the new filters.
                LimparFormCadastroIngressante(true, true);

                if (ddlTipoIngressanteInclusao.SelectedValue != "0")
                {
                    ddlTipoIngressanteCadastro.SelectedValue = ddlTipoIngressanteInclusao.SelectedValue;
                    // Calls the parameterless overload to set row visibility for the copied type.
                    // The handler overload would clear the form again.
                    ValidarSelecaoTipoIngressanteCadastro();

                    // The company is copied only for type "P"; only that type shows and requires a
                    // company row.
                    if (ddlTipoIngressanteCadastro.SelectedValue == "P")
                    {
                        if (ddlEmpresaPrestadoraIncluirIngressante.SelectedValue != "0")
                        {
                            ddlEmpresaPrestadoraCadastroIngressante.SelectedValue = ddlEmpresaPrestadoraIncluirIngressante.SelectedValue;
                        }
                        else
                        {
                            ddlEmpresaPrestadoraCadastroIngressante.Focus();
                        }
                    }
                }
                else
                {
                    ddlTipoIngressanteCadastro.Focus();
                }

                // The name is copied only if it has a non-space character. It is upper-cased to
                // match how SalvarCadastroIngressante stores names.
                if (txtNomeIngressanteInclusao.Text.Replace(" ", "").Length > 0)
                {
                    txtNomeIngressanteCadastro.Text = txtNomeIngressanteInclusao.Text.ToUpper();
                }
                else
                {
                    txtNomeIngressanteCadastro.Focus();
                }

                PopUpCadastroIngressante.Show();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// RowDataBound handler that makes a whole data row clickable. Clicking posts back
        /// "Select$n" for row n, which the GridView treats as a select command and handles like a
        /// Select button.
        /// </summary>
        protected void AtribuirEventoOnClick(object sender, GridViewRowEventArgs e)
        {
            try
            {
                // Header, footer and pager rows are skipped because they have no row index to
                // select.
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    e.Row.Attributes["onclick"] = Page.ClientScript.GetPostBackClientHyperlink(sender as GridView, "Select$" + e.Row.RowIndex);
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Fills the ASO validity with the emission date plus one year, using the current culture
        /// to parse and to format. A 29 February emission moves to 28 February, since
        /// DateTime.AddYears clamps to the month's last day.
        /// </summary>
        protected void AdicionarValidadeASO(object sender, EventArgs e)
        {
            try
            {
                lblMensagemCadastroIngressante.Text = null;

                if (DataValida(txtASODataEmissao.Text))
                {
                    txtASOValidade.Text = Convert.ToDateTime(txtASODataEmissao.Text).AddYears(1).ToShortDateString();
                }
                else
                {
                    throw new Exception("A data de emissão do ASO é inválida. Por favor, tente novamente.");
                }
            }
            catch (Exception erro)
            {
                lblMensagemCadastroIngressante.Text = erro.Message;
            }

            // Outside the try so the registration popup stays open on both success and error.
            PopUpCadastroIngressante.Show();
        }

        /// <summary>
        /// Closes the company form and reopens the popup that opened it. If the session flag is
        /// missing, for example after a session reset, no popup is reopened.
        /// </summary>
        protected void CancelarCadastroEmpresa(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                PopUpCadastroEmpresa.Hide();

                if (Session["CadastroEmpresaDaInclusao"] != null)
                {
                    if ((bool)Session["CadastroEmpresaDaInclusao"])
                    {
                        PopUpIncluirIngressante.Show();
                    }
                    else
                    {
                        PopUpCadastroIngressante.Show();
                    }
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Always returns to the inclusion popup, the only popup that opens this form.
        /// </summary>
        protected void CancelarCadastroIngressante(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                PopUpCadastroIngressante.Hide();
                PopUpIncluirIngressante.Show();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Binds both company dropdowns to the full company list and puts "Selecione"/"0" first. It
        /// must be rerun after a company is added, because the lists are not refreshed otherwise.
        /// </summary>
        protected void CarregarListaEmpresa()
        {
            //Empresa prestadora - popup incluir ingressante
            ddlEmpresaPrestadoraIncluirIngressante.Items.Clear();
            // The source is cleared before the fields and the new list are set, so the later
            // DataBind uses only the fresh list.
            ddlEmpresaPrestadoraIncluirIngressante.DataSource = null;
            ddlEmpresaPrestadoraIncluirIngressante.DataValueField = "Id";
            ddlEmpresaPrestadoraIncluirIngressante.DataTextField = "Nome";
            ddlEmpresaPrestadoraIncluirIngressante.DataSource = new EmpresaCtrl().ListarTodos();
            ddlEmpresaPrestadoraIncluirIngressante.DataBind();
            // The sentinel goes in after DataBind, since binding replaces the items. Inserting at
            // index 0 keeps it at the top.
            ddlEmpresaPrestadoraIncluirIngressante.Items.Insert(0, new ListItem("Selecione", "0"));
            ddlEmpresaPrestadoraIncluirIngressante.SelectedValue = "0";

            //Empresa prestadora - popup cadastrar ingressante
            ddlEmpresaPrestadoraCadastroIngressante.Items.Clear();
            ddlEmpresaPrestadoraCadastroIngressante.DataSource = null;
            ddlEmpresaPrestadoraCadastroIngressante.DataValueField = "Id";
            ddlEmpresaPrestadoraCadastroIngressante.DataTextField = "Nome";
            ddlEmpresaPrestadoraCadastroIngressante.DataSource = new EmpresaCtrl().ListarTodos();
            ddlEmpresaPrestadoraCadastroIngressante.DataBind();
            ddlEmpresaPrestadoraCadastroIngressante.Items.Insert(0, new ListItem("Selecione", "0"));
            ddlEmpresaPrestadoraCadastroIngressante.SelectedValue = "0";
        }

        /// <summary>
        /// Returns whether the trimmed text parses as a date under the current culture. Only the
        /// parse outcome is used, not the parsed value.
        /// </summary>
        protected bool DataValida(string Data)
        {
            DateTime Resultado = DateTime.MinValue;

            if (!DateTime.TryParse(Data.Trim(), out Resultado))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends an HTML notification to every user returned by UsuarioPerfilCtrl().ListarTodos(3)
        /// that has a non-empty e-mail. Recipients are lower-cased before they are added.
        /// </summary>
        protected void EnviarEmail(string Titulo, string Mensagem)
        {
            try
            {
                using (MailMessage email = new MailMessage())
                using (SmtpClient smtp = new SmtpClient())
                {
                    // The SMTP password is read from the SenhaSmtpMail app setting; the sender
                    // account is fixed here.
                    NetworkCredential credenciais = new NetworkCredential("ti@mail.example", System.Configuration.ConfigurationManager.AppSettings["SenhaSmtpMail"]);

                    email.From = new MailAddress("ti@mail.example");

                    IList lista = new UsuarioPerfilCtrl().ListarTodos(3);

                    if (lista.Count > 0)
                    {
                        foreach (UsuarioPerfil item in lista)
                        {
                            var objusu = new UsuarioDadosPessoaisCtrl().ObterPorId(item.IdUsuario);

                            if (objusu.Email != null && objusu.Email != string.Empty)
                            {
                                email.To.Add(objusu.Email.ToLower());
                            }
                        }
                    }

                    email.Priority = MailPriority.Normal;
                    email.IsBodyHtml = true;
                    email.Subject = "SDI - Sistema de Declaração de Ingresso";
                    // Titulo and Mensagem are joined with no separator and sent as HTML, so any
                    // markup in either is rendered.
                    email.Body = Titulo + Mensagem;
                    // Subject and body use ISO-8859-1 so accented Portuguese characters are
                    // encoded in that charset.
                    email.SubjectEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
                    email.BodyEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");

                    smtp.Host = "smtp.mail.example";
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = credenciais;
                    // Port 587 with explicit credentials; UseDefaultCredentials must be false or
                    // the given credentials are not used.
                    smtp.Port = 587;

                    smtp.Send(email);
                }
            }
            catch (Exception err)
            {
                // Failures whose message contains "Caixa de correio não disponível." or "Relay
                // access denied" are dropped. Any other failure is rethrown with the inner
                // exception appended, and SalvarDI shows it after its records are already saved.
                if (!err.Message.Contains("Caixa de correio não disponível.") && !err.Message.Contains("Relay access denied"))
                {
                    throw new Exception(err.Message + err.InnerException);
                }
            }
        }

        protected void ExibirMensagemSessaoExpirada()
        {
            // Queues a client alert and a redirect to the login page. Server code after this call
            // still runs to the end of the handler.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "redirect", "alert('Sua sessão expirou!'); window.location='../Security/Login.aspx';", true);
        }

        /// <summary>
        /// Merges the rows checked in the inclusion popup into grdIngressante. Rows whose id is
        /// already listed are counted as ignored; new ones get the company name and a descriptive
        /// type label.
        /// </summary>
        protected void IncluirIngressanteNoGrid(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                int Incluidos = 0, Ignorados = 0;
                bool ExisteNaGrid = false;
                Ingressante ingressante = null;

                IngressanteCtrl ingressanteCtrl = new IngressanteCtrl();

                // Same first six columns as RemoverIngressanteDaLista. They must match the bound
                // fields of grdIngressante.
                DataTable dt = new DataTable();

                dt.Columns.Add("id");
                dt.Columns.Add("nome");
                dt.Columns.Add("empresa");
                dt.Columns.Add("tipo");
                dt.Columns.Add("estrangeiro");
                dt.Columns.Add("estado");

                DataRow linha;

                for (int i = 0; i < grdPopUpIncluirIngressante.Rows.Count; i++)
                {
                    CheckBox SelecionaRegistro = (CheckBox)grdPopUpIncluirIngressante.Rows[i].FindControl("chkSelecionaFuncionario");

                    //Recupera os itens já selecionados na grid
                    if (grdIngressante.Rows.Count > 0)
                    {
                        foreach (GridViewRow row in grdIngressante.Rows)
                        {
                            linha = dt.NewRow();

                            linha["id"] = row.Cells[0].Text;
                            linha["nome"] = row.Cells[1].Text;
                            linha["empresa"] = row.Cells[2].Text;
                            linha["tipo"] = row.Cells[3].Text;
                            linha["estrangeiro"] = row.Cells[4].Text;
                            linha["estado"] = string.Empty;

                            dt.Rows.Add(linha);
                        }

                        grdIngressante.DataSource = null;
                        grdIngressante.DataBind();
                    }

                    if (SelecionaRegistro.Checked)
                    {
                        // Cell 1 of the popup grid holds the id. A missing or non-numeric cell
                        // makes Convert.ToInt32 throw, and the message goes to the popup label.
                        ingressante = ingressanteCtrl.ObterPorId(Convert.ToInt32(grdPopUpIncluirIngressante.Rows[i].Cells[1].Text));
                        ExisteNaGrid = false;

                        if (dt.Rows.Count > 0)
                        {
                            // The loop does not stop at the first match, so each matching row
                            // increases Ignorados.
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                if (dt.Rows[j]["id"].ToString().Trim() == ingressante.Id.ToString())
                                {
                                    ExisteNaGrid = true;
                                    Ignorados++;
                                }
                            }
                        }

                        if (!ExisteNaGrid)
                        {
                            linha = dt.NewRow();

                            linha["id"] = ingressante.Id;
                            linha["nome"] = ingressante.Nome;
                            // A company id of 0 means no company, for example a visitor or crew
                            // member, and leaves the column blank.
                            linha["empresa"] = ingressante.IdEmpresa != 0 ? new EmpresaCtrl().ObterPorId(ingressante.IdEmpresa).Nome : string.Empty;

                            string desc_tipo = string.Empty;

                            // Maps the stored type letter to a label: 'P' gives PRESTADOR DE
                            // SERVIÇO, 'T' gives TRIPULANTE, and any other letter gives VISITANTE.
                            if (ingressante.Tipo == 'P')
                            {
                                desc_tipo = "PRESTADOR DE SERVIÇO";
                            }
                            else if (ingressante.Tipo == 'T')
                            {
                                desc_tipo = "TRIPULANTE";
                            }
                            else
                            {
                                desc_tipo = "VISITANTE";
                            }

                            linha["tipo"] = desc_tipo;
                            linha["estrangeiro"] = ingressante.Estrangeiro.ToString();
                            linha["estado"] = string.Empty;

                            dt.Rows.Add(linha);
                            Incluidos++;
                        }
                    }
                }

                // Runs the page's client-side LimparSelecao function after the response loads.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "LimparSelecao", "LimparSelecao();", true);

                // The grid is rebound before the zero-count check. If nothing new was added, the
                // previous list is still restored.
                grdIngressante.DataSource = dt;
                grdIngressante.DataBind();

                // Example: three people checked and one already listed gives "2 ... incluídos(s).
                // 1 ignorado(s)." If all checked people were already listed, Incluidos stays 0 and
                // the "nothing selected" message is shown.
                if (Incluidos > 0)
                {
                    lblGridIngressante.Text = null;
                    lblMensagemIncluirIngressante.Text = Incluidos + " ingressantes(s) incluídos(s). " + Ignorados + " ignorado(s).";
                }
                else
                {
                    throw new Exception("Você não selecionou nenhum registro. Por favor, tente novamente.");
                }

                PopUpIncluirIngressante.Show();
            }
            catch (Exception err)
            {
                lblMensagemIncluirIngressante.Text = err.Message;
                PopUpIncluirIngressante.Show();
            }
        }

        /// <summary>
        /// Clears the OPI code and description only; the dates and the ingressante list are kept.
        /// </summary>
        protected void LimparCamposOpi(object sender, EventArgs e)
        {
            txtCodOpi.Text = null;
            txtDescOpi.Text = null;
            txtCodOpi.Focus();
        }

        /// <summary>
        /// Resets the company form to the "0" type item and empty text; the message label is
        /// cleared by the callers.
        /// </summary>
        protected void LimparFormCadastroEmpresa()
        {
            ddlTipoEmpresa.SelectedValue = "0";
            txtNomeEmpresa.Text = null;
            txtRazaoSocial.Text = null;
            txtCNPJ.Text = null;
            txtResponsavel.Text = null;
            txtTelefone.Text = null;
            txtEmail.Text = null;
        }

        /// <summary>
        /// Clears the registration form. ResetTipoPreposto keeps or clears the chosen type, and
        /// ResetEmpresa keeps or clears and hides the company row.
        /// </summary>
        protected void LimparFormCadastroIngressante(bool ResetTipoPreposto, bool ResetEmpresa)
        {
            txtId.Text = "0";

            // ValidarSelecaoTipoIngressanteCadastro passes false here, so changing the type does
            // not reset the type that was just picked.
            if (ResetTipoPreposto)
                ddlTipoIngressanteCadastro.SelectedValue = "0";

            txtNomeIngressanteCadastro.Text = string.Empty;

            if (ResetEmpresa)
                trEmpresaPrestadoraCadastroIngressante.Visible = false;

            if (ResetEmpresa)
                ddlEmpresaPrestadoraCadastroIngressante.SelectedValue = "0";

            chkEstrangeiro.Checked = false;
            txtCpf.Text = string.Empty;

            txtCTPSNumero.Text = string.Empty;
            txtCTPSSerie.Text = string.Empty;

            txtPassaporteNumero.Text = string.Empty;
            txtPassaporteDataEmissao.Text = string.Empty;
            txtPassaporteValidade.Text = string.Empty;

            txtCNHNumero.Text = string.Empty;
            txtCNHDataEmissao.Text = string.Empty;
            txtCNHValidade.Text = string.Empty;

            txtASONumero.Text = string.Empty;
            txtASODataEmissao.Text = string.Empty;
            txtASOValidade.Text = string.Empty;

            txtCertificadoNR33Numero.Text = string.Empty;
            txtCertificadoNR33DataEmissao.Text = string.Empty;
            txtCertificadoNR33Validade.Text = string.Empty;

            // Clears only the controls' HTML attributes; the uploads kept in Session["fuContrato"]
            // and Session["fuQualificacaoCivil"] remain.
            fuContrato.Attributes.Clear();
            fuQualificacaoCivil.Attributes.Clear();
        }

        protected void LimparMensagem()
        {
            fsMensagem.Visible = false;
            lblMensagem.Text = "";
            lblMensagem.CssClass = "";
        }

        /// <summary>
        /// Shows an informational banner; it differs from MensagemErro only in the CSS class.
        /// </summary>
        protected void Mensagem(string Mensagem)
        {
            fsMensagem.Visible = true;
            lblMensagem.Focus();
            lblMensagem.Text = Mensagem;
            lblMensagem.CssClass = "lblMensagem";
            lnkFake.Focus();
        }

        protected void MensagemErro(string Mensagem)
        {
            fsMensagem.Visible = true;
            lblMensagem.Focus();
            lblMensagem.Text = Mensagem;
            lblMensagem.CssClass = "lblMensagemErro";
            lnkFake.Focus();
        }

        /// <summary>
        /// Clears the banner and the registration form for a new declaration. The dates, the OPI
        /// and the current list in grdIngressante are left as they are.
        /// </summary>
        protected void NovoDI(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                //Limpa form de cadastro do ingressante
                LimparFormCadastroIngressante(true, true);
                txtDataInicial.Focus();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Validates the 8-character OPI code against the selected company and the user's access.
        /// It fills the vessel description and reveals the list block when both dates are set. It
        /// throws instead of catching, so each caller decides where the error text is shown.
        /// </summary>
        protected void ObterOpi()
        {
            LimparMensagem();

            txtDescOpi.Text = null;

            // The length is checked before spaces are removed. Any other length clears both OPI
            // fields and hides the list block.
            if (txtCodOpi.Text.Length == 8)
            {
                if (SessaoUsuarioAtiva())
                {
                    // The lookup key is the company value followed by the code without spaces. For
                    // example, company value "A" and code "1234 567" give "A1234567".
                    string Ncc = ddlEmpresa.SelectedValue + txtCodOpi.Text.Replace(" ", "");

                    DAL.Entity.Usuario Usuario = (DAL.Entity.Usuario)Session["Usuario"];

                    DAL.Entity.SDI.UsuarioPerfil VinculoPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);
                    Opi opi = new OpiCtrl().ObterPorId(Ncc);

                    if (opi != null)
                    {
                        // Users with profile 2 or 5 must also have an OpiUsuario link for this
                        // Ncc. Other profiles may use any OPI that exists.
                        if (VinculoPerfil.IdPerfil == 2 || VinculoPerfil.IdPerfil == 5)//se for embarcação ou prestador
                        {
                            OpiUsuario opiusuario = new OpiUsuarioCtrl().ObterPorOpiUsuario(Ncc, Usuario.Id);

                            if (opiusuario == null)
                            {
                                // The code is cleared before throwing, so the rejected OPI is not
                                // kept in the field.
                                txtCodOpi.Text = null;
                                throw new Exception("Seu usuário não está associado à esta OPI. Por favor, tente novamente.");
                            }
                        }

                        txtDescOpi.Text = opi.Embarcacao.ToUpper();

                        // Focus moves to the first empty date. The list block opens only when both
                        // dates are filled.
                        if (txtDataInicial.Text == string.Empty)
                        {
                            txtDataInicial.Focus();
                        }
                        else if (txtDataFinal.Text == string.Empty)
                        {
                            txtDataFinal.Focus();
                        }
                        else
                        {
                            fsGridIngressante.Visible = true;
                            lblGridIngressante.Text = "Sua declaração de ingresso não possui ingressantes ainda.";
                        }
                    }
                    else
                    {
                        throw new Exception("OPI não localizada. Ela pode não existir para a empresa selecionada. Por favor, tente novamente.");
                    }
                }
                else
                {
                    ExibirMensagemSessaoExpirada();
                }
            }
            else
            {
                txtCodOpi.Text = string.Empty;
                txtDescOpi.Text = string.Empty;

                if (fsGridIngressante.Visible)
                {
                    fsGridIngressante.Visible = false;
                }
            }
        }

        /// <summary>
        /// Handler wrapper that shows ObterOpi's errors in the page banner.
        /// </summary>
        protected void ObterOpi(object sender, EventArgs e)
        {
            try
            {
                ObterOpi();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// The inner catch puts search errors in the popup's own label. The finally block reopens
        /// the popup on every outcome, including "nothing found".
        /// </summary>
        protected void PesquisarIngressante(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    lblMensagemIncluirIngressante.Text = null;
                    PesquisarIngressante();
                }
                catch (Exception erro)
                {
                    lblMensagemIncluirIngressante.Text = erro.Message;
                }
            }
            finally
            {
                PopUpIncluirIngressante.Show();
            }
        }

        /// <summary>
        /// Builds the search query from the popup filters using named parameters. "where 1=1" lets
        /// each filter be appended as an "and" clause, and zero rows throws so the caller can show
        /// the message.
        /// </summary>
        protected void PesquisarIngressante()
        {
            // Parameters are cleared first, because the data source keeps them between requests
            // and a second search would otherwise add duplicate names.
            DSPopUpIncluirIngressante.SelectParameters.Clear();
            DSPopUpIncluirIngressante.SelectCommand = "select i.id_ingressante, i.nome, e.nome desc_empresa, i.tipo, i.estrangeiro from sdi_ingressante i left outer join empresa e on e.id_empresa = i.id_empresa where 1=1";

            if (ddlTipoIngressanteInclusao.SelectedValue != "0")
            {
                DSPopUpIncluirIngressante.SelectCommand += " and i.tipo = @tipo";
                DSPopUpIncluirIngressante.SelectParameters.Add("tipo", ddlTipoIngressanteInclusao.SelectedValue);
            }

            // The company filter applies only to type "P"; for other types the company dropdown is
            // hidden and ignored.
            if (ddlTipoIngressanteInclusao.SelectedValue == "P")
            {
                if (ddlEmpresaPrestadoraIncluirIngressante.SelectedValue != "0")
                {
                    DSPopUpIncluirIngressante.SelectCommand += " and i.id_empresa = @id_empresa";
                    DSPopUpIncluirIngressante.SelectParameters.Add("id_empresa", ddlEmpresaPrestadoraIncluirIngressante.SelectedValue);
                }
            }

            if (txtNomeIngressanteInclusao.Text != string.Empty)
            {
                // Case-insensitive "contains" match. The stored name is upper-cased in SQL and the
                // parameter in code, so "silva" finds "JOÃO SILVA".
                DSPopUpIncluirIngressante.SelectCommand += " and upper(i.nome) like concat('%', @nome, '%')";
                DSPopUpIncluirIngressante.SelectParameters.Add("nome", txtNomeIngressanteInclusao.Text.ToUpper());
            }

            DSPopUpIncluirIngressante.SelectCommand += " order by i.nome";

            // DataBind runs the query now, so Rows.Count below reflects this search.
            grdPopUpIncluirIngressante.DataBind();

            if (grdPopUpIncluirIngressante.Rows.Count > 0)
            {
                lblMensagemIncluirIngressante.Text = grdPopUpIncluirIngressante.Rows.Count + " registro(s) encontrado(s).";
                btnIncluirIngressanteSelecionado.Visible = true;
            }
            else
            {
                btnIncluirIngressanteSelecionado.Visible = false;
                throw new Exception("Nenhum registro foi encontrado.");
            }
        }

        /// <summary>
        /// Searches OPIs of the selected company, optionally limited to the user's linked OPIs and
        /// filtered by vessel name. The grid is rebound, the count shown and the popup kept open;
        /// zero rows throws so the caller shows the message.
        /// </summary>
        protected void PreencherGridResultadoPesquisaOpi()
        {
            DSResultadoPesquisaOpi.SelectParameters.Clear();
            // cod_empresa is always added; palavra_chave is added only when a keyword is present.
            // Both must match the @ names in the SQL built below.
            DSResultadoPesquisaOpi.SelectParameters.Add("cod_empresa", ddlEmpresa.SelectedValue);

            string sql = "select proposta, ncc, embarcacao, date_format(dt_abertura, '%d/%m/%Y') dt_abertura from opi where cod_empresa = @cod_empresa";

            DAL.Entity.Usuario Usuario = (DAL.Entity.Usuario)Session["Usuario"];

            DAL.Entity.SDI.UsuarioPerfil VinculoPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);

            // Profiles 2 and 5 see only OPIs linked to them in opi_usuario; other profiles see
            // every OPI of the company.
            if (VinculoPerfil.IdPerfil == 2 || VinculoPerfil.IdPerfil == 5)//se for embarcação ou prestador
            {
                sql += " and id_opi in (select id_opi from opi_usuario where id_usuario = " + Usuario.Id + ")";
            }

            if (txtPalavraChaveOpi.Text.Length > 0)
            {
                DSResultadoPesquisaOpi.SelectParameters.Add("palavra_chave", txtPalavraChaveOpi.Text.ToUpper());

                // Criterion "0" matches the keyword anywhere, "1" matches it at the start, and any
                // other value requires an exact match. For keyword "MAR", these match "ALMAR",
                // "MARE" and only "MAR" respectively.
                if (ddlCriterioOpi.SelectedValue == "0")
                {
                    sql += " and upper(embarcacao) like concat('%', @palavra_chave, '%')";
                }
                else if (ddlCriterioOpi.SelectedValue == "1")
                {
                    sql += " and upper(embarcacao) like concat(@palavra_chave, '%')";
                }
                else
                {
                    sql += " and upper(embarcacao) = @palavra_chave";
                }
            }

            DSResultadoPesquisaOpi.SelectCommand = sql;
            grdResultadoOpi.DataBind();

            if (grdResultadoOpi.Rows.Count == 0)
            {
                throw new Exception("Nenhum registro foi encontrado.");
            }

            lblMensagemGridOpi.Text = grdResultadoOpi.Rows.Count + " registro(s) encontrado(s).";
            mpPesquisaOpi.Show();
        }

        /// <summary>
        /// Runs the search only with an active session. Errors go to the popup label and the popup
        /// is reopened, so the user stays in the search dialog.
        /// </summary>
        protected void PreencherGridResultadoPesquisaOpi(object sender, EventArgs e)
        {
            try
            {
                if (SessaoUsuarioAtiva())
                {
                    PreencherGridResultadoPesquisaOpi();
                }
                else
                {
                    ExibirMensagemSessaoExpirada();
                }
            }
            catch (Exception erro)
            {
                lblMensagemGridOpi.Text = erro.Message;
                mpPesquisaOpi.Show();
            }
        }

        /// <summary>
        /// Rebuilds the list without the row whose id equals the button's CommandArgument. An empty
        /// argument leaves the list as it is.
        /// </summary>
        protected void RemoverIngressanteDaLista(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                string id = (sender as ImageButton).CommandArgument;

                if (id != "")
                {
                    DataTable dt = new DataTable();

                    dt.Columns.Add("id");
                    dt.Columns.Add("nome");
                    dt.Columns.Add("empresa");
                    dt.Columns.Add("tipo");
                    dt.Columns.Add("estrangeiro");
                    dt.Columns.Add("estado");

                    DataRow linha;

                    foreach (GridViewRow row in grdIngressante.Rows)
                    {
                        // The comparison is an exact string match on cell 0, so the
                        // CommandArgument must be formatted exactly like the id cell.
                        if (id != row.Cells[0].Text)
                        {
                            linha = dt.NewRow();
                            linha["id"] = row.Cells[0].Text;
                            linha["nome"] = row.Cells[1].Text;
                            // GridView renders an empty cell as "&nbsp;". Removing it keeps blank
                            // companies blank instead of turning them into literal text on rebind.
                            linha["empresa"] = row.Cells[2].Text.Replace("&nbsp;", "");
                            linha["tipo"] = row.Cells[3].Text;
                            linha["estrangeiro"] = row.Cells[4].Text;
                            linha["estado"] = string.Empty;

                            dt.Rows.Add(linha);
                        }
                    }

                    grdIngressante.DataSource = dt;
                    grdIngressante.DataBind();
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Saves one pending DeclaracaoIngresso per listed ingressante for the header's period and
        /// OPI. Anyone already registered in that period is skipped and named in the result, and
        /// approvers are e-mailed when at least one record was saved.
        /// </summary>
        protected void SalvarDI(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                if (SessaoUsuarioAtiva())
                {
                    lblGridIngressante.Text = string.Empty;

                    DAL.Entity.Usuario Usuario = (DAL.Entity.Usuario)Session["Usuario"];

                    //gravando o(s) ingressante(s)
                    //enviar email

                    if (grdIngressante.Rows.Count > 0)
                    {
                        DeclaracaoIngressoCtrl DICtrl = new DeclaracaoIngressoCtrl();
                        int count = 0, ignorados = 0;
                        string nomesIgnorados = string.Empty;

                        for (int i = 0; i < grdIngressante.Rows.Count; i++)
                        {
                            // Both dates are converted with the current culture and must hold
                            // valid dates; an empty or invalid date throws and the message appears
                            // in the banner.
                            if (DICtrl.IngressanteRegistrado(Convert.ToInt32(grdIngressante.Rows[i].Cells[0].Text.Trim()), Convert.ToDateTime(txtDataInicial.Text), Convert.ToDateTime(txtDataFinal.Text)))
                            {
                                nomesIgnorados += grdIngressante.Rows[i].Cells[1].Text;

                                if (i < grdIngressante.Rows.Count - 1)
                                {
                                    nomesIgnorados += ", ";
                                }
                                else
                                {
                                    nomesIgnorados += ".";
                                }

                                ignorados++;

                                // Skipped rows are not counted in count and create no record.
                                continue;
                            }

                            DAL.Entity.SDI.DeclaracaoIngresso DI = new DAL.Entity.SDI.DeclaracaoIngresso();

                            DI.IdIngressante = Convert.ToInt32(grdIngressante.Rows[i].Cells[0].Text.Trim());
                            // The declaration stores the company as a single character, so
                            // ddlEmpresa values must be exactly one character long or
                            // Convert.ToChar throws.
                            DI.Empresa = Convert.ToChar(ddlEmpresa.SelectedValue);
                            DI.OPI = txtCodOpi.Text;
                            DI.DataInicial = Convert.ToDateTime(txtDataInicial.Text);
                            DI.DataFinal = Convert.ToDateTime(txtDataFinal.Text);
                            DI.Estado = 0;//0-pendente|1-aprovada|2-reprovada
                            DI.IdUsuario = Usuario.Id;

                            // A failed save stops the loop with an error. Records already saved
                            // stay saved, and the grid is not cleared, so resubmitting skips them
                            // through IngressanteRegistrado.
                            if (!new DeclaracaoIngressoCtrl().Gravar(DI))
                            {
                                throw new Exception("Não foi possível armazenar o registro de declaração de ingresso do ingressante " + grdIngressante.Rows[i].Cells[1].Text.Trim() + ". Por favor, tente novamente e, se o problema persistir, entre em contato com o administrador do sistema.");
                            }

                            count++;
                        }

                        // The list is emptied only after every row was processed, so a successful
                        // submit starts a new empty list with the same dates and OPI.
                        grdIngressante.DataSource = null;
                        grdIngressante.DataBind();

                        LimparFormCadastroIngressante(true, true);

                        lblGridIngressante.Text = count + " registro(s) armazenado(s) com sucesso! ";

                        if (ignorados > 0)
                        {
                            // Ends with an HTML strong tag, so this label must render its text as
                            // HTML.
                            lblGridIngressante.Text += ignorados + " ingressante(s) não foi(ram) registrado(s) nesta declaração de ingresso por já ter(em) sido registrado(s) para esta data e ainda estar(em) pendente(s) de aprovação. Por favor, solicite o cancelamento destes para registrá-los posteriormente. Ingressante(s) não registrado(s): <strong>" + nomesIgnorados + "</strong>";
                        }

                        // The date uses DateTime.Now.Date's default string, which includes a
                        // midnight time part.
                        if (count > 0) EnviarEmail("Novo(s) registro(s) pendente(s) de aprovação!", count + " declaração(ões) de ingresso registrada(s) pelo usuário " + Usuario.Login + " em " + System.DateTime.Now.Date + " e aguardando aprovação.");

                        txtDataInicial.Focus();
                    }
                    else
                    {
                        throw new Exception("Você precisa incluir ingressantes na lista para submeter uma declaração. Por favor, tente novamente.");
                    }
                }
                else
                {
                    ExibirMensagemSessaoExpirada();
                }
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Validates and saves a new company, reloads both company lists so the new one appears,
        /// then selects it in whichever popup opened the form and returns there. Any error keeps
        /// the company popup open with its message.
        /// </summary>
        protected void SalvarCadastroEmpresa(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                lblMensagemCadastroEmpresa.Text = null;

                ValidarCamposCadastroEmpresa();

                EmpresaCtrl controller = new EmpresaCtrl();
                DAL.Entity.Empresa empresa = new DAL.Entity.Empresa();

                empresa.Nome = txtNomeEmpresa.Text.ToUpper();
                empresa.RazaoSocial = txtRazaoSocial.Text.ToUpper();
                empresa.CNPJ = txtCNPJ.Text;
                empresa.Responsavel = txtResponsavel.Text.ToUpper();
                empresa.Telefone = txtTelefone.Text;
                empresa.Email = txtEmail.Text.ToLower();
                empresa.Tipo = Convert.ToChar(ddlTipoEmpresa.SelectedValue);
                // GravarComRetorno returns the saved entity with its Id; null means the save
                // failed.
                empresa = controller.GravarComRetorno(empresa);

                if (empresa == null)
                {
                    throw new Exception("Não foi possível gravar a empresa. Por favor, tente novamente e, se o problema persistir, entre em contato com o administrador do sistema.");
                }

                PopUpCadastroEmpresa.Hide();
                // Must run before the SelectedValue assignments below, because the new Id is not
                // in the lists until they are reloaded.
                CarregarListaEmpresa();

                if (Session["CadastroEmpresaDaInclusao"] != null)
                {
                    if ((bool)Session["CadastroEmpresaDaInclusao"])
                    {
                        ddlEmpresaPrestadoraIncluirIngressante.SelectedValue = empresa.Id.ToString();
                        PopUpIncluirIngressante.Show();
                    }
                    else
                    {
                        ddlEmpresaPrestadoraCadastroIngressante.SelectedValue = empresa.Id.ToString();
                        PopUpCadastroIngressante.Show();
                    }
                }
            }
            catch (Exception erro)
            {
                lblMensagemCadastroEmpresa.Text = erro.Message;
                PopUpCadastroEmpresa.Show();
            }
        }

        /// <summary>
        /// Validates and saves a new ingressante, stores its contract and civil-qualification files
        /// under names based on the new Id, and appends the person to grdIngressante. Any error
        /// keeps the registration popup open with its message.
        /// </summary>
        protected void SalvarCadastroIngressante(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                lblMensagemCadastroIngressante.Text = null;

                ValidarCamposCadastroIngressante();

                Ingressante ingressante = new Ingressante();
                IngressanteCtrl ingressanteCtrl = new IngressanteCtrl();
                string NomeArquivo = string.Empty;

                // The type value must be one character ("P", "T" or "V"), since it is stored as a
                // char.
                ingressante.Tipo = Convert.ToChar(ddlTipoIngressanteCadastro.SelectedValue);
                ingressante.Nome = txtNomeIngressanteCadastro.Text.ToUpper();

                // The CPF is stored for every type, including foreigners, where it may be empty
                // because only the passport is then required.
                ingressante.CPF = txtCpf.Text;

                if (chkEstrangeiro.Checked)
                {
                    ingressante.Estrangeiro = 'S';
                    // Document numbers are converted to int, so a non-numeric or too-long entry
                    // throws here after validation passed, and the catch shows the message.
                    ingressante.PassaporteNumero = Convert.ToInt32(txtPassaporteNumero.Text);
                    ingressante.PassaporteDataEmissao = Convert.ToDateTime(txtPassaporteDataEmissao.Text);
                    ingressante.PassaporteDataValidade = Convert.ToDateTime(txtPassaporteValidade.Text);
                }
                else
                {
                    ingressante.Estrangeiro = 'N';
                }

                // Type "T" stores only CTPS data. Type "P" also stores the company, ASO and NR-33
                // data, and "V" stores none of these.
                if (ddlTipoIngressanteCadastro.SelectedValue == "T")
                {
                    ingressante.CTPSNumero = Convert.ToInt32(txtCTPSNumero.Text);
                    ingressante.CTPSSerie = txtCTPSSerie.Text;
                }
                else if (ddlTipoIngressanteCadastro.SelectedValue == "P")
                {
                    ingressante.IdEmpresa = Convert.ToInt32(ddlEmpresaPrestadoraCadastroIngressante.SelectedValue);

                    ingressante.CTPSNumero = Convert.ToInt32(txtCTPSNumero.Text);
                    ingressante.CTPSSerie = txtCTPSSerie.Text;

                    ingressante.ASONumero = Convert.ToInt32(txtASONumero.Text);
                    ingressante.ASODataEmissao = Convert.ToDateTime(txtASODataEmissao.Text);
                    ingressante.ASODataValidade = Convert.ToDateTime(txtASOValidade.Text);

                    ingressante.NR33Numero = Convert.ToInt32(txtCertificadoNR33Numero.Text);
                    ingressante.NR33DataEmissao = Convert.ToDateTime(txtCertificadoNR33DataEmissao.Text);
                    ingressante.NR33DataValidade = Convert.ToDateTime(txtCertificadoNR33Validade.Text);
                }

                // The first save assigns the Id that the file names below depend on; the second
                // save, after the files, stores the paths.
                ingressante = ingressanteCtrl.GravarComRetorno(ingressante);

                if (ingressante == null)
                    throw new Exception("Houve um erro ao tentar armazenar este registro. Por favor, tente novamente e, se o problema persistir, entre em contato com o administrador do sistema.");

                // Visitors upload no files. For "P" and "T", ValidarCamposCadastroIngressante has
                // already required both uploads.
                if (ddlTipoIngressanteCadastro.SelectedValue != "V")
                {
                    // The file is named by Id plus the original extension. Id 42 with "rg.PDF"
                    // becomes "42.PDF" in ~/Upload/Contrato, replacing any earlier file with that
                    // name.
                    NomeArquivo = ingressante.Id.ToString() + Path.GetExtension(fuContrato.PostedFile.FileName);
                    ingressante.PathContrato = "~/Upload/Contrato/" + NomeArquivo;
                    fuContrato.PostedFile.SaveAs(Server.MapPath("~/Upload/Contrato") + "\\" + NomeArquivo);

                    NomeArquivo = ingressante.Id.ToString() + Path.GetExtension(fuQualificacaoCivil.PostedFile.FileName);
                    ingressante.PathQualificacaoCivil = "~/Upload/QualificacaoCivil/" + NomeArquivo;
                    fuQualificacaoCivil.PostedFile.SaveAs(Server.MapPath("~/Upload/QualificacaoCivil") + "\\" + NomeArquivo);
                }

                // Persists PathContrato and PathQualificacaoCivil on the record created above; the
                // return value is not checked.
                ingressanteCtrl.Gravar(ingressante);

                //PREENCHENTO OS REGISTROS NA GRID
                DataTable dt = new DataTable();

                dt.Columns.Add("id");
                dt.Columns.Add("nome");
                dt.Columns.Add("empresa");
                dt.Columns.Add("tipo");
                dt.Columns.Add("estrangeiro");
                // This table adds contrato, qualificacao_civil and pedido_cracha columns that the
                // other rebuilds omit; these are always empty here.
                dt.Columns.Add("contrato");
                dt.Columns.Add("qualificacao_civil");
                dt.Columns.Add("pedido_cracha");
                dt.Columns.Add("estado");

                DataRow linha;

                // Existing rows are read back from the rendered cells before the new person is
                // appended at the end.
                if (grdIngressante.Rows.Count != 0)
                {
                    foreach (GridViewRow row in grdIngressante.Rows)
                    {
                        linha = dt.NewRow();
                        linha["id"] = row.Cells[0].Text;
                        linha["nome"] = row.Cells[1].Text;
                        linha["empresa"] = row.Cells[2].Text;
                        linha["tipo"] = row.Cells[3].Text;
                        linha["estrangeiro"] = row.Cells[4].Text;
                        linha["contrato"] = string.Empty;
                        linha["qualificacao_civil"] = string.Empty;
                        linha["pedido_cracha"] = string.Empty;
                        linha["estado"] = string.Empty;

                        dt.Rows.Add(linha);
                    }

                    grdIngressante.DataSource = null;
                    grdIngressante.DataBind();
                }

                linha = dt.NewRow();
                linha["id"] = ingressante.Id;
                linha["nome"] = ingressante.Nome;
                linha["empresa"] = ingressante.IdEmpresa != 0 ? new EmpresaCtrl().ObterPorId(ingressante.IdEmpresa).Nome : string.Empty;
                // Uses the dropdown's display text as the type label. It matches the labels
                // written by IncluirIngressanteNoGrid only if the dropdown's item texts use the
                // same wording.
                linha["tipo"] = ddlTipoIngressanteCadastro.SelectedItem.Text;
                linha["estrangeiro"] = chkEstrangeiro.Checked ? "S" : "N";
                linha["contrato"] = string.Empty;
                linha["qualificacao_civil"] = string.Empty;
                linha["pedido_cracha"] = string.Empty;
                linha["estado"] = string.Empty;

                dt.Rows.Add(linha);

                grdIngressante.DataSource = dt;
                grdIngressante.DataBind();
            }
            catch (Exception erro)
            {
                // Restores the kept uploads into the fields so the next save attempt can find
                // them, since the browser does not resend files after a postback.
                if (Session["fuQualificacaoCivil"] != null)
                {
                    fuQualificacaoCivil = (FileUpload)Session["fuQualificacaoCivil"];
                }

                if (Session["fuContrato"] != null)
                {
                    fuContrato = (FileUpload)Session["fuContrato"];
                }

                lblMensagemCadastroIngressante.Text = erro.Message;
                PopUpCadastroIngressante.Show();
            }
        }

        /// <summary>
        /// A user counts as logged in whenever Session["Usuario"] is set.
        /// </summary>
        protected bool SessaoUsuarioAtiva()
        {
            if (Session["Usuario"] != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the clicked OPI's ncc (cell 1) into the code field and runs the normal OPI
        /// validation. Errors show in the banner, and the search popup is not reopened.
        /// </summary>
        protected void TranferirOpiSelecionadaParaCampo(object sender, EventArgs e)
        {
            try
            {
                txtCodOpi.Text = grdResultadoOpi.SelectedRow.Cells[1].Text;
                ObterOpi();
            }
            catch (Exception erro)
            {
                MensagemErro(erro.Message);
            }
        }

        /// <summary>
        /// Checks both dates whenever either changes. Anything not exactly 10 characters is
        /// cleared, an invalid date or a final date before the initial one is rejected, and the OPI
        /// lookup runs when both dates and a code are set.
        /// </summary>
        protected void ValidarData(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();

                lblValData.Text = string.Empty;

                // Only complete 10-character entries are parsed; partial text is discarded without
                // a message.
                if (txtDataInicial.Text.Length == 10)
                {
                    if (!DataValida(txtDataInicial.Text))
                    {
                        txtDataInicial.Text = null;
                        txtDataInicial.Focus();
                        throw new Exception("Data inicial inválida!");
                    }
                    else if (txtDataFinal.Text == string.Empty)
                    {
                        txtDataFinal.Focus();
                    }
                    else if (txtCodOpi.Text != string.Empty)
                    {
                        txtCodOpi.Focus();
                    }
                }
                else
                {
                    txtDataInicial.Text = string.Empty;
                }

                if (txtDataFinal.Text.Length == 10)
                {
                    if (!DataValida(txtDataFinal.Text))
                    {
                        txtDataFinal.Text = null;
                        txtDataFinal.Focus();
                        throw new Exception("Data final inválida!");
                    }
                    else if (txtDataInicial.Text == string.Empty)
                    {
                        txtDataInicial.Focus();
                    }
                }
                else
                {
                    txtDataFinal.Text = string.Empty;
                }

                if (txtDataInicial.Text != string.Empty && txtDataFinal.Text != string.Empty)
                {
                    // Equal dates pass, so a one-day period is allowed.
                    if (Convert.ToDateTime(txtDataInicial.Text) > Convert.ToDateTime(txtDataFinal.Text))
                    {
                        txtDataFinal.Text = null;
                        txtDataFinal.Focus();
                        throw new Exception("A data final não pode ser menor que a data inicial!");
                    }
                    else if (txtCodOpi.Text != string.Empty)
                    {
                        // Errors from ObterOpi are caught below and shown in lblValData, not in
                        // the page banner.
                        ObterOpi();
                    }
                    else
                    {
                        txtCodOpi.Focus();
                    }
                }
                else
                {
                    fsGridIngressante.Visible = false;
                }
            }
            catch (Exception erro)
            {
                lblValData.Text = erro.Message;
            }
        }

        /// <summary>
        /// Checks the company form in order and throws on the first problem. Name and legal name
        /// are required, the CNPJ must be 18 characters and pass Validacao.CNPJValido, and an
        /// e-mail is checked only when one was typed.
        /// </summary>
        protected void ValidarCamposCadastroEmpresa()
        {
            if (txtNomeEmpresa.Text.Trim().Length == 0)
            {
                throw new Exception("Informe o nome da empresa.");
            }

            if (txtRazaoSocial.Text.Trim().Length == 0)
            {
                throw new Exception("Informe a razão social da empresa.");
            }

            // Length 18 is checked first, so the check-digit validation only ever receives
            // 18-character input.
            if (txtCNPJ.Text.Trim().Length != 18)
            {
                throw new Exception("CNPJ inválido.");
            }

            if (!Validacao.CNPJValido(txtCNPJ.Text))
            {
                throw new Exception("CNPJ inválido.");
            }

            if (txtEmail.Text.Trim().Length != 0)
            {
                if (!Validacao.EmailValido(txtEmail.Text.Trim().ToLower()))
                {
                    throw new Exception("E-mail inválido.");
                }
            }
        }

        /// <summary>
        /// Checks the registration form in order and throws the first failing rule's message.
        /// Before any check it keeps uploaded files across postbacks: a newly posted file is stored
        /// in Session and an empty field is replaced by the stored one.
        /// </summary>
        protected void ValidarCamposCadastroIngressante()
        {
            string extensao = string.Empty;

            // Must run before the file checks below. Otherwise a postback without a new file would
            // fail the "select the file" check even though a file was chosen earlier.
            if (fuContrato.HasFile)
            {
                Session["fuContrato"] = fuContrato;
            }
            else if (!fuContrato.HasFile && Session["fuContrato"] != null)
            {
                fuContrato = (FileUpload)Session["fuContrato"];
            }

            if (fuQualificacaoCivil.HasFile)
            {
                Session["fuQualificacaoCivil"] = fuQualificacaoCivil;
            }
            else if (!fuQualificacaoCivil.HasFile && Session["fuQualificacaoCivil"] != null)
            {
                fuQualificacaoCivil = (FileUpload)Session["fuQualificacaoCivil"];
            }

            if (ddlTipoIngressanteCadastro.SelectedValue == "0")
            {
                throw new Exception("Informe o tipo do ingressante.");
            }

            if (txtNomeIngressanteCadastro.Text.Replace(" ", "").Length == 0)
            {
                throw new Exception("Por favor, informe o nome do ingressante.");
            }

            // Names must be unique among all ingressantes. The lookup uses the upper-cased name,
            // the same form that is stored.
            if (new IngressanteCtrl().ObterPorNome(txtNomeIngressanteCadastro.Text.ToUpper()) != null)
            {
                throw new Exception("Um registro foi encontrato na base de dados com o mesmo nome utilizado. Por favor, tente novamente.");
            }

            // The CPF must be unique too, but only when one was typed, because foreigners may
            // leave it blank.
            if (txtCpf.Text.Trim().Length > 0 && new IngressanteCtrl().ObterPorCPF(txtCpf.Text) != null)
            {
                throw new Exception("O CPF informado já está em uso. Por favor, tente novamente.");
            }

            if (chkEstrangeiro.Checked)//prestador, tripulante e visitante estrangeiro
            {
                if (txtPassaporteNumero.Text.Replace(" ", "").Length == 0 || txtPassaporteDataEmissao.Text.Replace(" ", "").Length == 0 || txtPassaporteValidade.Text.Replace(" ", "").Length == 0)
                {
                    throw new Exception("Para um estrangeiro, todos os campos de passaporte são obrigatórios. Por favor, preencha-os corretamente.");
                }
                else if (!DataValida(txtPassaporteDataEmissao.Text))
                {
                    throw new Exception("A data de emissão informada para o passaporte é inválida.");
                }
                else if (!DataValida(txtPassaporteValidade.Text))
                {
                    throw new Exception("A data de validade informada para o passaporte é inválida.");
                }
                else if (Convert.ToDateTime(txtPassaporteValidade.Text) < Convert.ToDateTime(txtDataFinal.Text))//verifica se o passaporte tá ta validade
                {
                    throw new Exception("Passaporte fora da validade necessária!");
                }
            }
            else//precisa ser cpf válido
            {
                // Nationals must give a CPF that passes Validacao.CPFValido, for every type
                // including visitors.
                if (!Validacao.CPFValido(txtCpf.Text))
                {
                    throw new Exception("Por favor, informe o CPF corretamente.");
                }
            }

            if (ddlTipoIngressanteCadastro.SelectedValue == "T")//tripulante nacional e estrangeiro
            {
                if (txtCTPSNumero.Text.Replace(" ", "").Length == 0 || txtCTPSSerie.Text.Replace(" ", "").Length == 0)
                {
                    throw new Exception("Todos os campos de CTPS são obrigatórios. Por favor, preencha-os corretamente.");
                }

                // A file is required and must be non-empty. Its extension, compared upper-case,
                // must be JPG, JPEG, BMP, PNG or PDF.
                if (!fuContrato.HasFile || fuContrato.PostedFile == null || fuContrato.PostedFile.ContentLength == 0)
                {
                    throw new Exception("Por favor, selecione o arquivo do contrato.");
                }

                extensao = Path.GetExtension(fuContrato.FileName).ToUpper();
                if (extensao != ".JPG" && extensao != ".JPEG" && extensao != ".BMP" && extensao != ".PNG" && extensao != ".PDF")
                {
                    throw new Exception("Somente arquivos de imagem ou em formato PDF são permitidos.");
                }

                if (!fuQualificacaoCivil.HasFile || fuQualificacaoCivil.PostedFile == null || fuQualificacaoCivil.PostedFile.ContentLength == 0)
                {
                    throw new Exception("Por favor, selecione o arquivo de qualificação civil.");
                }

                extensao = Path.GetExtension(fuQualificacaoCivil.FileName).ToUpper();
                if (extensao != ".JPG" && extensao != ".JPEG" && extensao != ".BMP" && extensao != ".PNG" && extensao != ".PDF")
                {
                    throw new Exception("Somente arquivos de imagem ou em formato PDF são permitidos.");
                }
            }
            else if (ddlTipoIngressanteCadastro.SelectedValue == "P")//prestador nacional e estrangeiro
            {
                // "0" is the "Selecione" item, so a provider must have a real company chosen.
                if (ddlEmpresaPrestadoraCadastroIngressante.SelectedValue == "0")
                {
                    throw new Exception("Por favor, informe a empresa prestadora.");
                }

                if (txtCTPSNumero.Text.Replace(" ", "").Length == 0 || txtCTPSSerie.Text.Replace(" ", "").Length == 0)
                {
                    throw new Exception("Todos os campos de CTPS são obrigatórios. Por favor, preencha-os corretamente.");
                }

                if (txtASONumero.Text.Replace(" ", "").Length == 0 || txtASODataEmissao.Text.Replace(" ", "").Length == 0 || txtASOValidade.Text.Replace(" ", "").Length == 0)
                {
                    throw new Exception("Todos os campos de ASO são obrigatórios. Por favor, preencha-os corretamente.");
                }
                else if (!DataValida(txtASODataEmissao.Text))
                {
                    throw new Exception("A data de emissão informada para o ASO é inválida.");
                }
                else if (!DataValida(txtASOValidade.Text))
                {
                    throw new Exception("A data de validade informada para o ASO é inválida.");
                }
                else if (Convert.ToDateTime(txtASOValidade.Text) < Convert.ToDateTime(txtDataFinal.Text))//verifica se o ASO tá ta validade
                {
                    throw new Exception("ASO fora da validade!");
                }

                if (txtCertificadoNR33Numero.Text.Replace(" ", "").Length == 0 || txtCertificadoNR33DataEmissao.Text.Replace(" ", "").Length == 0 || txtCertificadoNR33Validade.Text.Replace(" ", "").Length == 0)
                {
                    throw new Exception("Todos os campos de Certificado NR-33 são obrigatórios. Por favor, preencha-os corretamente.");
                }
                else if (!DataValida(txtCertificadoNR33DataEmissao.Text))
                {
                    throw new Exception("A data de emissão informada para o Certificado NR-33 é inválida.");
                }
                else if (!DataValida(txtCertificadoNR33Validade.Text))
                {
                    throw new Exception("A data de validade informada para o Certificado NR-33 é inválida.");
                }
                else if (Convert.ToDateTime(txtCertificadoNR33Validade.Text) < Convert.ToDateTime(txtDataFinal.Text))//verifica se o NR33 tá ta validade
                {
                    throw new Exception("Certificado NR-33 fora da validade!");
                }

                if (!fuContrato.HasFile || fuContrato.PostedFile == null || fuContrato.PostedFile.ContentLength == 0)
                {
                    throw new Exception("Por favor, selecione o arquivo do contrato.");
                }

                extensao = Path.GetExtension(fuContrato.FileName).ToUpper();
                if (extensao != ".JPG" && extensao != ".JPEG" && extensao != ".BMP" && extensao != ".PNG" && extensao != ".PDF")
                {
                    throw new Exception("Somente arquivos de imagem ou em formato PDF são permitidos.");
                }

                if (!fuQualificacaoCivil.HasFile || fuQualificacaoCivil.PostedFile == null || fuQualificacaoCivil.PostedFile.ContentLength == 0)
                {
                    throw new Exception("Por favor, selecione o arquivo de qualificação civil.");
                }

                extensao = Path.GetExtension(fuQualificacaoCivil.FileName).ToUpper();
                if (extensao != ".JPG" && extensao != ".JPEG" && extensao != ".BMP" && extensao != ".PNG" && extensao != ".PDF")
                {
                    throw new Exception("Somente arquivos de imagem ou em formato PDF são permitidos.");
                }
            }
        }

        /// <summary>
        /// Shows the passport row only when the foreigner box is checked and keeps the popup open.
        /// </summary>
        protected void ValidarSelecaoEstrangeiro(object sender, EventArgs e)
        {
            if (chkEstrangeiro.Checked)
            {
                trPassaporte.Visible = true;
            }
            else
            {
                trPassaporte.Visible = false;
            }

            PopUpCadastroIngressante.Show();
        }

        /// <summary>
        /// On a type change it clears the rest of the form, keeping only the chosen type, and sets
        /// the visible rows for that type. Errors stay in the popup label.
        /// </summary>
        protected void ValidarSelecaoTipoIngressanteCadastro(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                lblMensagemCadastroIngressante.Text = null;

                // Passing false keeps the type just selected; passing true for the company hides
                // and resets it, and the overload below shows it again for "P".
                LimparFormCadastroIngressante(false, true);
                ValidarSelecaoTipoIngressanteCadastro();
                PopUpCadastroIngressante.Show();
            }
            catch (Exception erro)
            {
                lblMensagemCadastroIngressante.Text = erro.Message;
            }
        }

        /// <summary>
        /// Hides every row first, then reveals the rows for the chosen type. "P" shows company,
        /// CTPS, ASO, NR-33 and both files; "T" shows CTPS and both files; "V" shows only name,
        /// foreigner flag and CPF.
        /// </summary>
        protected void ValidarSelecaoTipoIngressanteCadastro()
        {
            // The label column is narrow while no type is chosen and widens to 120 once the form
            // rows appear.
            tdRotuloTipo.Width = "60";
            trEmpresaPrestadoraCadastroIngressante.Visible = false;
            trNome.Visible = false;
            lblEstrangeiro.Visible = false;
            chkEstrangeiro.Visible = false;
            trCpf.Visible = false;
            trCtps.Visible = false;
            // The passport row starts hidden for every type. It only appears after the foreigner
            // box is checked, which LimparFormCadastroIngressante has just cleared.
            trPassaporte.Visible = false;
            trCnh.Visible = false;
            trAso.Visible = false;
            trCertificadoNR33.Visible = false;
            trContrato.Visible = false;
            trQualificacaoCivil.Visible = false;
            btnSalvarIngressante.Visible = false;

            if (ddlTipoIngressanteCadastro.SelectedValue != "0")
            {
                tdRotuloTipo.Width = "120";

                switch (ddlTipoIngressanteCadastro.SelectedValue)
                {
                    case "P":
                        trEmpresaPrestadoraCadastroIngressante.Visible = true;
                        trNome.Visible = true;
                        lblEstrangeiro.Visible = true;
                        chkEstrangeiro.Visible = true;
                        trCpf.Visible = true;
                        trCtps.Visible = true;
                        trCnh.Visible = false;
                        trAso.Visible = true;
                        trCertificadoNR33.Visible = true;
                        trContrato.Visible = true;
                        trQualificacaoCivil.Visible = true;
                        break;
                    case "T":
                        trEmpresaPrestadoraCadastroIngressante.Visible = false;
                        trNome.Visible = true;
                        lblEstrangeiro.Visible = true;
                        chkEstrangeiro.Visible = true;
                        trCpf.Visible = true;
                        trCtps.Visible = true;
                        trCnh.Visible = false;
                        trAso.Visible = false;
                        trCertificadoNR33.Visible = false;
                        trContrato.Visible = true;
                        trQualificacaoCivil.Visible = true;
                        break;
                    case "V":
                        trEmpresaPrestadoraCadastroIngressante.Visible = false;
                        trNome.Visible = true;
                        lblEstrangeiro.Visible = true;
                        chkEstrangeiro.Visible = true;
                        trCpf.Visible = true;
                        trCtps.Visible = false;
                        trCnh.Visible = false;
                        trAso.Visible = false;
                        trCertificadoNR33.Visible = false;
                        trContrato.Visible = false;
                        trQualificacaoCivil.Visible = false;
                        break;
                }

                // The save button appears for any non-"0" type, including a value that no case
                // handles.
                btnSalvarIngressante.Visible = true;
                txtNomeIngressanteCadastro.Focus();
            }
        }

        /// <summary>
        /// Applies the type filter change in the inclusion popup. The popup is reopened in the
        /// finally block whatever happens.
        /// </summary>
        protected void ValidarSelecaoTipoIngressante(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    lblMensagemIncluirIngressante.Text = null;
                    ValidarSelecaoTipoIngressante();
                }
                catch (Exception erro)
                {
                    lblMensagemIncluirIngressante.Text = erro.Message;
                }
            }
            finally
            {
                PopUpIncluirIngressante.Show();
            }
        }

        protected void ValidarSelecaoTipoIngressante()
        {
            // Any type change resets the company filter, so a company chosen for "P" is not
            // applied to another type's search.
            ddlEmpresaPrestadoraIncluirIngressante.SelectedValue = "0";

            if (ddlTipoIngressanteInclusao.SelectedValue == "P")
            {
                trEmpresaPrestadoraIncluirIngressante.Visible = true;
                ddlEmpresaPrestadoraIncluirIngressante.Focus();
            }
            else
            {
                trEmpresaPrestadoraIncluirIngressante.Visible = false;
                txtNomeIngressanteInclusao.Focus();
            }
        }
    }
}

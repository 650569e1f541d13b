/*
 * Code-behind for a Web Forms page that lists DeclaracaoIngresso records and moves them through an
 * approval flow driven by the user's profile. A search builds a SQL query from the date range, the
 * OPI code and the profile of the session user, puts it in DSIngressante and binds grdIngressante.
 * Aprovar and Reprovar walk the checked grid rows, change each record's Estado, save it and mail a
 * notice through EnviarEmail; Reprovar also writes the reason to history. Modal popups handle OPI
 * lookup, the rejection reason and the latest history entry. Nearly all handlers read
 * Session["Usuario"] and report errors through MensagemErro.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Net.Mail;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;
using AjaxControlToolkit;
using DAL.Entity;
using DAL.Entity.SDI;
using Site.Controllers;

namespace SDI.Views
{
    public class ControleDeclaracaoIngresso : System.Web.UI.Page
    {
        /// <summary>
        /// Control references that the page framework fills from the markup controls with the same
        /// IDs; the SqlDataSource fields get their SelectCommand and parameters set in code right
        /// before each DataBind.
        /// </summary>
        protected UpdatePanel upPrincipal;
        protected HtmlGenericControl fsMensagem;
        protected LinkButton lnkFake;
        protected Label lblMensagem;
        protected HtmlGenericControl fsFiltro;
        protected TextBox txtDataInicial;
        protected TextBox txtDataFinal;
        protected Label lblValData;
        protected HtmlTableRow trProjeto;
        protected DropDownList ddlEmpresa;
        protected TextBox txtCodOpi;
        protected TextBox txtDescOpi;
        protected ImageButton btnPesquisarOpi;
        protected Button btnPesquisar;
        protected HtmlGenericControl fsGridIngressante;
        protected Label lblGridIngressante;
        protected GridView grdIngressante;
        /// <summary>
        /// Its SelectCommand and parameters are rebuilt from scratch by PreencherGridIngressante on
        /// every search.
        /// </summary>
        protected SqlDataSource DSIngressante;
        protected HtmlGenericControl fsOperacao;
        protected Button btnAprovar;
        protected Button btnAbrirPopUpMotivoReprovacao;
        protected Panel pnlPesquisaOpi;
        protected ImageButton btnFecharMPEOpi;
        protected DropDownList ddlCriterioOpi;
        protected TextBox txtPalavraChaveOpi;
        protected ImageButton btnPesquisarOpiModal;
        protected Label lblMensagemGridOpi;
        protected GridView grdResultadoOpi;
        protected SqlDataSource DSResultadoPesquisaOpi;
        protected Label lblNullOpi;
        /// <summary>
        /// Code calls Show after each postback made inside this popup so that it stays open.
        /// </summary>
        protected ModalPopupExtender mpPesquisaOpi;
        protected Panel pnlPopUpMotivoReprovacao;
        protected ImageButton btnFecharPopUpMotivoReprovacao;
        protected TextBox txtMotivoReprovacao;
        protected ImageButton btnReprovar;
        protected Label lblNullPopUpMotivoReprovacao;
        protected ModalPopupExtender PopUpMotivoReprovacao;
        protected Panel pnlPopUpHistorico;
        protected ImageButton btnFecharHistorico;
        protected GridView grdHistorico;
        protected SqlDataSource DSHistorico;
        protected Label lblNullPopUpHistorico;
        protected ModalPopupExtender PopUpHistorico;

        /// <summary>
        /// Only on the first request with a logged-in user, adapts the operation buttons to the
        /// profile and fills the grid; later postbacks keep the button settings through the
        /// controls' view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // Without a session user nothing is loaded and no message is shown.
                    if (SessaoUsuarioAtiva())
                    {
                        Usuario Usuario = (Usuario)Session["Usuario"];
                        UsuarioPerfil UsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);

                        // Profiles 1, 3 and 6 keep the approve and reject buttons; any other
                        // profile, for example 2 or 5, gets the approve button relabelled as a
                        // send-for-approval action and the reject button hidden, in line with the
                        // states Aprovar assigns to those profiles.
                        if (UsuarioPerfil.IdPerfil != 1 && UsuarioPerfil.IdPerfil != 3 && UsuarioPerfil.IdPerfil != 6)
                        {
                            btnAprovar.Text = "ENVIAR PARA APROVAÇÃO";
                            btnAprovar.Width = 160;
                            btnAbrirPopUpMotivoReprovacao.Visible = false;
                        }
                        PreencherGridIngressante();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed profile lookup, ends up as the text of the page
                // message.
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Opens the stored contract path of the applicant whose id the clicked image button
        /// carries in CommandArgument.
        /// </summary>
        protected void AbrirContrato(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                // The handler casts its sender to ImageButton, whose CommandArgument holds the id
                // text; an empty value is rejected before conversion.
                String IdIngressante = (sender as ImageButton).CommandArgument;
                if (IdIngressante != "")
                {
                    Ingressante Ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(IdIngressante));
                    if (Ingressante != null)
                    {
                        // ResponseHelper.Redirect receives the target "_blank" and window settings
                        // of 930 by 740 pixels, the same values every open action on this page
                        // uses.
                        ResponseHelper.Redirect(Response, Ingressante.PathContrato, "_blank", "menubar=0,scrollbars=1,width=930,height=740,top=10,resizable=yes");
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
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        protected void AbrirPopUpHistorico(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                String IdDeclaracaoIngresso = (sender as ImageButton).CommandArgument;
                if (IdDeclaracaoIngresso != "")
                {
                    // Confirms the declaration exists before its history is queried.
                    DAL.Entity.SDI.DeclaracaoIngresso DeclaracaoIngresso = new DeclaracaoIngressoCtrl().ObterPorId(Convert.ToInt32(IdDeclaracaoIngresso));
                    if (DeclaracaoIngresso != null)
                    {
                        // The history query returns at most one row: the most recent entry of this
                        // declaration while it is in state 1 or 3.
                        DSHistorico.SelectParameters.Clear();
                        // The id is passed as a parameter, so the query text stays fixed.
                        DSHistorico.SelectParameters.Add("IdDeclaracaoIngresso", DeclaracaoIngresso.Id.ToString());
                        DSHistorico.SelectCommand = "select descricao, resp, data from (select h.descricao, p.nome resp, date_format(h.data, '%d/%m/%Y') data from sdi_historico_di h inner join sdi_declaracao_ingresso di on di.id_declaracao_ingresso = h.id_declaracao_ingresso left join usuario u on u.id_usuario = h.id_usuario left join sdi_usuario_dados_pessoais p on p.id_usuario = u.id_usuario where di.estado in(1,3) and h.id_declaracao_ingresso = @IdDeclaracaoIngresso order by h.data desc) t limit 1";
                        // Binding runs the query at once, so Rows.Count reflects the result;
                        // states 1 and 3 are the ones Reprovar sets, so the row shown is the
                        // latest rejection entry while the declaration is still rejected.
                        grdHistorico.DataBind();
                        if (grdHistorico.Rows.Count > 0)
                        {
                            PopUpHistorico.Show();
                        }
                        else
                        {
                            throw new Exception("Não há registros de histórico para esta declaração de ingresso.");
                        }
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
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        protected void AbrirQualificacaoCivil(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                String IdIngressante = (sender as ImageButton).CommandArgument;
                // Unlike the other open actions there is no empty check here; an empty or
                // non-numeric argument makes Convert.ToInt32 throw a FormatException, and its
                // message is shown.
                Ingressante Ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(IdIngressante));
                if (Ingressante != null)
                {
                    ResponseHelper.Redirect(Response, Ingressante.PathQualificacaoCivil, "_blank", "menubar=0,scrollbars=1,width=930,height=740,top=10,resizable=yes");
                }
                else
                {
                    throw new Exception("Registro não localizado.");
                }
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        protected void AbrirPedidoCracha(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                String IdIngressante = (sender as ImageButton).CommandArgument;
                if (IdIngressante != "")
                {
                    Ingressante Ingressante = new IngressanteCtrl().ObterPorId(Convert.ToInt32(IdIngressante));
                    if (Ingressante != null)
                    {
                        // Both values go into the session before the redirect, so requests to
                        // PedidoCracha.aspx in this session can read the applicant and the OPI
                        // description; the description is whatever txtDescOpi holds, which is
                        // empty if no OPI was looked up.
                        Session["Ingressante"] = Ingressante;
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
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        protected void AbrirPopUpPesquisaOpi(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                // Clearing the label and the keyword before showing the popup starts each lookup
                // fresh.
                lblMensagemGridOpi.Text = null;
                txtPalavraChaveOpi.Text = null;
                grdResultadoOpi.DataBind();
                mpPesquisaOpi.Show();
                txtCodOpi.Focus();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        protected void AbrirPopUpMotivoReprovacao(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                // Clearing the reason before each opening means Reprovar never reuses text from an
                // earlier rejection.
                txtMotivoReprovacao.Text = null;
                PopUpMotivoReprovacao.Show();
                txtMotivoReprovacao.Focus();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Moves each checked declaration one step according to the current user's profile, saves
        /// it and mails the profile that must act next. Rows are handled in grid order, and each
        /// row is saved and mailed before the next is read.
        /// </summary>
        protected void Aprovar(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                CheckBox CheckBox;
                Usuario Usuario = (Usuario)Session["Usuario"];
                UsuarioPerfil UsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);
                DeclaracaoIngressoCtrl DeclaracaoIngressoCtrl = new DeclaracaoIngressoCtrl();
                String Titulo = "DECLARAÇÃO DE INGRESSO AGUARDANDO APROVAÇÃO!!";
                String TextoMensagem = string.Empty;
                int IdPerfilDestino = 0;
                int Processados = 0;
                for (int i = 0; i < grdIngressante.Rows.Count; i++)
                {
                    CheckBox = (CheckBox)grdIngressante.Rows[i].FindControl("chkSeleciona");
                    if (CheckBox.Checked)
                    {
                        // The text of the second cell is read as the declaration id; with the
                        // query's eight-digit padding, "00000042" converts to 42.
                        DAL.Entity.SDI.DeclaracaoIngresso DeclaracaoIngresso = DeclaracaoIngressoCtrl.ObterPorId(Convert.ToInt32(grdIngressante.Rows[i].Cells[1].Text));

                        if (DeclaracaoIngresso != null)
                        {
                            // Profile 3 sets state 2 and notifies profile 6. Profile 6 sets state
                            // 4 and sets no recipient profile, so IdPerfilDestino keeps the value
                            // from an earlier row, or 0 on the first. Profiles 2 and 5 send state
                            // 1 to 0 for profile 3 and any other state to 2 for profile 6. Other
                            // profiles save the record unchanged.
                            if (UsuarioPerfil.IdPerfil == 3)
                            {
                                DeclaracaoIngresso.Estado = 2;
                                IdPerfilDestino = 6;
                            }
                            else if (UsuarioPerfil.IdPerfil == 6)
                            {
                                DeclaracaoIngresso.Estado = 4;
                            }
                            else if (UsuarioPerfil.IdPerfil == 2 || UsuarioPerfil.IdPerfil == 5)
                            {
                                if (DeclaracaoIngresso.Estado == 1)
                                {
                                    DeclaracaoIngresso.Estado = 0;
                                    IdPerfilDestino = 3;
                                }
                                else
                                {
                                    DeclaracaoIngresso.Estado = 2;
                                    IdPerfilDestino = 6;
                                }
                            }
                        }
                        // A failed save stops the loop; rows already handled stay saved and
                        // notified, and the error message replaces the processed count.
                        if (!DeclaracaoIngressoCtrl.Gravar(DeclaracaoIngresso))
                        {
                            throw new Exception("Não foi possível armazenar o registro " + DeclaracaoIngresso.Id + ". Por favor, tente novamente.");
                        }
                        // Id 42 appears as "00000042" in the notice.
                        TextoMensagem = "A declaração " + DeclaracaoIngresso.Id.ToString().PadLeft(8, '0') + " aguarda sua aprovação.";
                        // Type 'A' mails every user of IdPerfilDestino who has a non-empty email,
                        // in addition to the fixed address in EnviarEmail.
                        EnviarEmail(Titulo, TextoMensagem, IdPerfilDestino, 'A', string.Empty);
                        Processados++;
                    }
                }
                // With nothing checked this reports "0 registro(s) processado(s)." instead of an
                // error, unlike Reprovar.
                Mensagem(Processados + " registro(s) processado(s).");
                // Refilling removes processed rows whose new state falls outside this profile's
                // state filter.
                PreencherGridIngressante();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Row-bound handler: a click anywhere on a data row posts back the grid's Select command
        /// for that row, so the row at index 3 posts "Select$3" and is selected just as a Select
        /// button would select it. Header, footer and pager rows are skipped.
        /// </summary>
        protected void AtribuirEventoOnClick(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            try
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    e.Row.Attributes["onclick"] = ClientScript.GetPostBackClientHyperlink(sender as GridView, "Select$" + e.Row.RowIndex);
                }
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the trimmed text parses as a date under the server's current culture.
        /// Callers pass only text of exactly 10 characters, and the culture decides how the day and
        /// month of a dd/mm/yyyy value are read.
        /// </summary>
        protected bool DataValida(string Data)
        {
            DateTime dt;
            if (!DateTime.TryParse(Data.Trim(), out dt))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Sends one HTML message from a fixed sender to a fixed first recipient. Type 'A' adds
        /// every user of profile IdPerfil, and any other type adds the single Destinatario. Errors
        /// that mention an unavailable mailbox or a denied relay are swallowed; all others are
        /// rethrown to the caller's catch.
        /// </summary>
        protected void EnviarEmail(string Titulo, string Mensagem, int IdPerfil, char Tipo, string Destinatario)
        {
            try
            {
                using (MailMessage Email = new MailMessage())
                using (SmtpClient Smtp = new SmtpClient())
                {
                    // The password comes from the SenhaSmtpEmpresa app setting; the user name is
                    // the same fixed address that is used as the sender.
                    System.Net.NetworkCredential SMTPUserInfo = new System.Net.NetworkCredential("ti@empresa.example", System.Configuration.ConfigurationManager.AppSettings["SenhaSmtpEmpresa"]);

                    //Duas contas, sendo uma de destino.
                    Email.From = new MailAddress("ti@empresa.example");
                    Email.To.Add("ti@empresa.example");

                    if (Tipo == 'A')
                    {
                        // ListarTodos supplies the user-profile links for IdPerfil; if it returns
                        // none, only the fixed address receives the message.
                        IList ListaUsuarioPerfil = new UsuarioPerfilCtrl().ListarTodos(IdPerfil);
                        if (ListaUsuarioPerfil.Count > 0)
                        {
                            foreach (UsuarioPerfil up in ListaUsuarioPerfil)
                            {
                                UsuarioDadosPessoais UsuarioDadosPessoais = new UsuarioDadosPessoaisCtrl().ObterPorId(up.IdUsuario);
                                // Users without an email are skipped, and addresses are
                                // lower-cased before they are added.
                                if (UsuarioDadosPessoais.Email != null && UsuarioDadosPessoais.Email != string.Empty)
                                {
                                    Email.To.Add(UsuarioDadosPessoais.Email.ToLower());
                                }
                            }
                        }
                    }
                    else
                    {
                        // For type 'R' this is the address of the declaration's owner, passed in
                        // by Reprovar.
                        Email.To.Add(Destinatario);
                    }

                    Email.Priority = MailPriority.Normal;
                    Email.IsBodyHtml = true;
                    Email.Subject = "SDI - Sistema de Declaração de Ingresso";
                    // Title and text are joined with no separator, and because the body is marked
                    // as HTML, any markup in them is rendered.
                    Email.Body = Titulo + Mensagem;
                    // Subject and body are encoded in ISO-8859-1, which covers accented letters
                    // such as Ç and Ã in the texts.
                    Email.SubjectEncoding = Encoding.GetEncoding("ISO-8859-1");
                    Email.BodyEncoding = Encoding.GetEncoding("ISO-8859-1");

                    //Configuracao do Host SMTP
                    Smtp.Host = "smtp.empresa.example";
                    Smtp.UseDefaultCredentials = false;
                    Smtp.Credentials = SMTPUserInfo;
                    // UseDefaultCredentials is set to false before Credentials is assigned, so the
                    // explicit credentials are the ones sent on port 587.
                    Smtp.Port = 587;

                    //Enviar a mensagem para o destinatário
                    Smtp.Send(Email);
                }
            }
            catch (Exception ex)
            {
                // Only these two errors are dropped; the caller has already saved the record by
                // then, so the row still counts as processed.
                if (!ex.Message.Contains("Caixa de correio não disponível.") && !ex.Message.Contains("Relay access denied" ))
                {
                    // The message is joined directly with the inner exception's ToString text, or
                    // with nothing when there is no inner exception.
                    throw new Exception(ex.Message+ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so that text can sit inside a single-quoted SQL
        /// literal: D'ÁGUA becomes D''ÁGUA and a\b becomes a\\b. Null is returned unchanged.
        /// </summary>
        protected string EscaparTexto(string Texto)
        {
            if (Texto == null)
            {
                return Texto;
            }
            return Texto.Replace("\\", "\\\\").Replace("'", "''");
        }

        protected void ExibirMensagemSessaoExpirada()
        {
            // Registering through ScriptManager makes the alert and the redirect to the login page
            // run after a partial postback inside the update panel as well.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "redirect", "alert('Sua sessão expirou!'); window.location='../Security/Login.aspx';", true);
        }

        /// <summary>
        /// Clears the OPI code and description, because an OPI id is built from the company value
        /// plus the code; code entry is enabled only when ddlEmpresa's value is not "0".
        /// </summary>
        protected void LimparCamposOpi(object sender, EventArgs e)
        {
            txtCodOpi.Text = null;
            txtDescOpi.Text = null;
            if (ddlEmpresa.SelectedValue != "0")
            {
                txtCodOpi.Enabled = true;
                txtCodOpi.Focus();
            }
            else
            {
                txtCodOpi.Enabled = false;
            }
        }

        protected void LimparMensagem()
        {
            fsMensagem.Visible = false;
            lblMensagem.Text = "";
            lblMensagem.CssClass = "";
        }

        /// <summary>
        /// Shows neutral text in the message fieldset. Focus is set twice, and only the last Focus
        /// call in a request is applied, so lnkFake ends up with the focus.
        /// </summary>
        protected void Mensagem(String Mensagem)
        {
            fsMensagem.Visible = true;
            lblMensagem.Focus();
            lblMensagem.Text = Mensagem;
            lblMensagem.CssClass = "lblMensagem";
            lnkFake.Focus();
        }

        /// <summary>
        /// Same as Mensagem but with the error CSS class. Every catch block on the page routes here
        /// except those of the OPI search popup and date validation, which use their own labels.
        /// </summary>
        protected void MensagemErro(String Mensagem)
        {
            fsMensagem.Visible = true;
            lblMensagem.Focus();
            lblMensagem.Text = Mensagem;
            lblMensagem.CssClass = "lblMensagemErro";
            lnkFake.Focus();
        }

        /// <summary>
        /// Looks up the typed OPI code for the selected company and the current user, fills the
        /// description and moves focus to the next empty date. It throws for an unknown OPI or for
        /// a user not linked to it, so callers must catch.
        /// </summary>
        protected void ObterOpi()
        {
            // Only an 8-character code is looked up; any other length, empty included, clears both
            // the code and the description without an error.
            if (txtCodOpi.Text.Length == 8)
            {
                // The id is the company value followed by the code with spaces removed; company
                // "1" with code "12345678" gives "112345678".
                String IdOpi = ddlEmpresa.SelectedValue + txtCodOpi.Text.Replace(" ", "");
                Opi Opi = new OpiCtrl().ObterPorId(IdOpi);
                if (Opi != null)
                {
                    Usuario Usuario = (Usuario)Session["Usuario"];
                    OpiUsuario OpiUsuario = new OpiUsuarioCtrl().ObterPorOpiUsuario(IdOpi, Usuario.Id);
                    if (OpiUsuario != null)
                    {
                        // Only the description is filled here; the grid is not reloaded.
                        txtDescOpi.Text = Opi.Embarcacao.ToUpper();
                    }
                    else
                    {
                        throw new Exception("Seu usuário não está associado à esta OPI. Por favor, tente novamente.");
                    }
                }
                else
                {
                    throw new Exception("OPI não localizada. Ela pode não existir para a empresa selecionada. Por favor, tente novamente.");
                }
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
                    // PreencherGridIngressante overwrites this label text the next time it runs.
                    lblGridIngressante.Text = "Sua declaração de ingresso não possui ingressantes ainda.";
                }
            }
            else
            {
                txtCodOpi.Text = string.Empty;
                txtDescOpi.Text = string.Empty;
            }
        }

        protected void ObterOpi(object sender, EventArgs e)
        {
            try
            {
                ObterOpi();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Builds the listing query from the filters and the user's profile, binds grdIngressante
        /// and shows the operations fieldset only when rows come back. Dates and the OPI code are
        /// passed as parameters, while profile-dependent values are appended to the query text.
        /// </summary>
        protected void PreencherGridIngressante()
        {
            // "where 1=1" lets every filter below start with "and". Ids are padded to eight
            // digits, which Aprovar and Reprovar parse back, and dates are formatted as
            // dd/mm/yyyy.
            string Query = "select lpad(d.id_declaracao_ingresso, 8, '0') id, lpad(i.id_ingressante, 8, '0') id_ingressante, i.nome, e.nome empresa_prest, i.tipo, i.estrangeiro, case when d.empresa = 0 then 'JALVITRA' when d.empresa = 1 then 'FENMELOR' when d.empresa = 2 then 'CYRIFEN' end empresa, d.opi, date_format(d.data_inicial, '%d/%m/%Y') data_inicial, date_format(d.data_final, '%d/%m/%Y') data_final from sdi_ingressante i left join empresa e on e.id_empresa = i.id_empresa inner join sdi_declaracao_ingresso d on d.id_ingressante = i.id_ingressante where 1=1";
            // Clearing first stops parameters from a previous search from piling up.
            DSIngressante.SelectParameters.Clear();
            // A date bound is applied only when the box holds exactly 10 characters that parse;
            // anything else is ignored silently, and the search runs without that bound.
            if (txtDataInicial.Text.Length == 10)
            {
                if (DataValida(txtDataInicial.Text))
                {
                    Query += " and d.data_inicial >= STR_TO_DATE(@DataInicial, '%d/%m/%Y')";
                    DSIngressante.SelectParameters.Add("DataInicial", txtDataInicial.Text);
                }
            }
            if (txtDataFinal.Text.Length == 10)
            {
                if (DataValida(txtDataFinal.Text))
                {
                    Query += " and d.data_final <= STR_TO_DATE(@DataFinal, '%d/%m/%Y')";
                    DSIngressante.SelectParameters.Add("DataFinal", txtDataFinal.Text);
                }
            }
            // Filters on the 8-character code alone, without the company prefix that ObterOpi
            // uses.
            if (txtCodOpi.Text.Length == 8)
            {
                Query += " and d.opi = @Opi";
                DSIngressante.SelectParameters.Add("Opi", txtCodOpi.Text);
            }

            Usuario Usuario = (Usuario)Session["Usuario"];
            UsuarioPerfil UsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);
            String Estado = string.Empty;
            // Profile 2 lists states 1 and 3, profile 3 lists state 0 and profile 6 lists states 2
            // and 5; any other profile, 5 included, gets no state filter.
            switch (UsuarioPerfil.IdPerfil)
            {
                case 2:
                    Estado = "1,3";
                    break;
                case 3:
                    Estado = "0";
                    break;
                case 6:
                    Estado = "2,5";
                    break;
            }
            // Profile 2 sees only its own declarations. Profile 5 sees its own plus those of its
            // linked responsible user, so user 10 with responsible user 7 gives in(10, 7).
            if (UsuarioPerfil.IdPerfil == 2 || UsuarioPerfil.IdPerfil == 5)
            {
                if (UsuarioPerfil.IdPerfil == 2)
                {
                    Query += " and d.id_usuario = " + Usuario.Id;
                }
                else
                {
                    UsuarioResp UsuarioResp = new UsuarioRespCtrl().ObterPorId(Usuario.Id);
                    Query += " and d.id_usuario in(" + Usuario.Id + ", "+ UsuarioResp.IdUsuarioResponsavel+")";
                }
            }
            if (Estado != string.Empty)
            {
                Query += " and d.estado in(" + Estado + ")";
            }

            DSIngressante.SelectCommand = Query;
            grdIngressante.DataBind();
            // The operation buttons are hidden while the grid is empty, so Aprovar and Reprovar
            // are not offered without rows.
            if (grdIngressante.Rows.Count == 0)
            {
                fsOperacao.Visible = false;
            }
            else
            {
                fsOperacao.Visible = true;
            }
            // This count replaces any text that ObterOpi set.
            lblGridIngressante.Text = grdIngressante.Rows.Count + " registro(s) encontrado(s).";
        }

        protected void PreencherGridIngressante(object sender, EventArgs e)
        {
            try
            {
                // Search button handler; it clears the old message before refilling the grid.
                LimparMensagem();
                PreencherGridIngressante();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Lists the OPIs of the selected company, optionally filtered on the embarcacao column.
        /// For profiles 2 and 5 the list is limited to OPIs linked to the user. It throws when
        /// nothing is found and reopens the popup otherwise.
        /// </summary>
        protected void PreencherGridResultadoPesquisaOpi()
        {
            string Query = "select proposta, ncc, embarcacao, date_format(dt_abertura, '%d/%m/%Y') dt_abertura from opi where cod_empresa = @CodEmpresa";
            DSResultadoPesquisaOpi.SelectParameters.Clear();
            DSResultadoPesquisaOpi.SelectParameters.Add("CodEmpresa", ddlEmpresa.SelectedValue);

            Usuario Usuario = (Usuario)Session["Usuario"];
            UsuarioPerfil UsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);
            if (UsuarioPerfil.IdPerfil == 2 || UsuarioPerfil.IdPerfil == 5)
            {
                //Obtém OPIs associadas ao usuário
                Query += " and id_opi in (select id_opi from opi_usuario where id_usuario = " + Usuario.Id + ")";
            }
            if (txtPalavraChaveOpi.Text.Length > 0)
            {
                // Criterion "0" searches by substring, for example "MAR" matches "%MAR%", "1" by
                // prefix, and "2" compares for exact equality. The keyword is upper-cased to match
                // upper(embarcacao).
                if (ddlCriterioOpi.SelectedValue == "0")
                {
                    Query += " and upper(embarcacao) like @PalavraChave";
                    DSResultadoPesquisaOpi.SelectParameters.Add("PalavraChave", "%" + txtPalavraChaveOpi.Text.ToUpper() + "%");
                }
                else if (ddlCriterioOpi.SelectedValue == "1")
                {
                    Query += " and upper(embarcacao) like @PalavraChave";
                    DSResultadoPesquisaOpi.SelectParameters.Add("PalavraChave", txtPalavraChaveOpi.Text.ToUpper() + "%");
                }
                else
                {
                    Query += " and upper(embarcacao) = @PalavraChave";
                    DSResultadoPesquisaOpi.SelectParameters.Add("PalavraChave", txtPalavraChaveOpi.Text.ToUpper());
                }
            }

            DSResultadoPesquisaOpi.SelectCommand = Query;
            grdResultadoOpi.DataBind();
            if (grdResultadoOpi.Rows.Count == 0)
            {
                // The handler below catches this and writes the message into the popup's own
                // label.
                throw new Exception("Nenhum registro foi encontrado.");
            }
            lblMensagemGridOpi.Text = grdResultadoOpi.Rows.Count + " registro(s) encontrado(s).";
            // The popup is shown again after the postback so that it stays open with the results.
            mpPesquisaOpi.Show();
        }

        /// <summary>
        /// Checks the session before searching, and an expired session shows the alert and login
        /// redirect instead. Errors go to lblMensagemGridOpi and reopen the popup, leaving the page
        /// message untouched.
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
            catch (Exception ex)
            {
                lblMensagemGridOpi.Text = ex.Message;
                mpPesquisaOpi.Show();
            }
        }

        /// <summary>
        /// Rejects each checked declaration. It requires a reason and at least one checked row,
        /// sets the rejected state by profile, saves the record, writes a history entry with the
        /// reason and mails the declaration's owner.
        /// </summary>
        protected void Reprovar(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                CheckBox CheckBox;
                Usuario Usuario = (Usuario)Session["Usuario"];
                UsuarioPerfil UsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(Usuario.Id);
                UsuarioDadosPessoais UsuarioDadosPessoais = null;
                UsuarioDadosPessoaisCtrl UsuarioDadosPessoaisCtrl = new UsuarioDadosPessoaisCtrl();
                DeclaracaoIngressoCtrl DeclaracaoIngressoCtrl = new DeclaracaoIngressoCtrl();
                String Titulo = "DECLARAÇÃO DE INGRESSO REPROVADA!!";
                String TextoMensagem = string.Empty;
                string Perfil = string.Empty;

                int Cont = 0;
                // White space is trimmed before the length test, so a reason made only of
                // spaces, tabs or line breaks counts as empty.
                if (txtMotivoReprovacao.Text.Trim().Length == 0)
                {
                    throw new Exception("Por favor, informe o motivo da reprovação antes de continuar.");
                }
                // This first pass only counts checked rows, so an empty selection fails before any
                // record changes.
                for (int i = 0; i < grdIngressante.Rows.Count; i++)
                {
                    CheckBox = (CheckBox)grdIngressante.Rows[i].FindControl("chkSeleciona");
                    if (CheckBox.Checked)
                    {
                        Cont++;
                    }
                }
                if (Cont > 0)
                {
                    for (int i = 0; i < grdIngressante.Rows.Count; i++)
                    {
                        CheckBox = (CheckBox)grdIngressante.Rows[i].FindControl("chkSeleciona");
                        if (CheckBox.Checked)
                        {
                            DAL.Entity.SDI.DeclaracaoIngresso DeclaracaoIngresso = DeclaracaoIngressoCtrl.ObterPorId(Convert.ToInt32(grdIngressante.Rows[i].Cells[1].Text));
                            // The personal data read here belongs to the logged-in user. It
                            // supplies the name in the notice; the notice goes to the user who
                            // made the declaration.
                            UsuarioDadosPessoais = UsuarioDadosPessoaisCtrl.ObterPorId(Usuario.Id);
                            if (DeclaracaoIngresso != null)
                            {
                                // Profile 3 sets state 1 and profile 6 sets state 3; both are
                                // states listed for profile 2 and shown in the history popup.
                                // Other profiles leave Estado and Perfil as they were, yet the
                                // record is still saved, logged and mailed.
                                if (UsuarioPerfil.IdPerfil == 3)
                                {
                                    Perfil = "COORDENADOR(A) COMERCIAL "+UsuarioDadosPessoais.Nome.ToUpper();
                                    DeclaracaoIngresso.Estado = 1;
                                }
                                else if (UsuarioPerfil.IdPerfil == 6)
                                {
                                    Perfil = "RECEPCIONISTA " + UsuarioDadosPessoais.Nome.ToUpper();
                                    DeclaracaoIngresso.Estado = 3;
                                } 
                            }

                            // A failed save or history write stops the loop; rows already handled
                            // stay rejected and notified.
                            if (!DeclaracaoIngressoCtrl.Gravar(DeclaracaoIngresso))
                            {
                                throw new Exception("Não foi possível armazenar o registro " + DeclaracaoIngresso.Id + ". Por favor, tente novamente.");
                            }
                            else
                            {
                                //Grava histórico desta movimentação
                                HistoricoDI Historico = new HistoricoDI();
                                Historico.IdDeclaracaoIngresso = DeclaracaoIngresso.Id;
                                // The reason is stored trimmed and upper-cased, and the same text
                                // is used for every checked row.
                                Historico.Descricao = txtMotivoReprovacao.Text.Trim().ToUpper();
                                // The history popup orders entries by this value to pick the
                                // latest one.
                                Historico.Data = DateTime.Now;
                                Historico.IdUsuario = Usuario.Id;
                                if (!new HistoricoDICtrl().Gravar(Historico))
                                {
                                    throw new Exception("Não foi possível armazenar o histórico desta movimentação. Por favor, informe ao administrador do sistema.");
                                }
                                    
                                // Id 42 appears as "00000042", followed by the profile label with
                                // the rejecting user's upper-cased name.
                                TextoMensagem = "SUA DECLARAÇÃO DE INGRESSO (CÓDIGO: " + DeclaracaoIngresso.Id.ToString().PadLeft(8, '0') + ") FOI REPROVADA PELO(A) " + Perfil + ". ENTRE NO CONTROLE DE DECLARAÇÃO DE INGRESSO PARA VISUALIZAR OS DETALHES DESTA REPROVAÇÃO.";
                                // Type 'R' sends to the single address of the user who owns the
                                // declaration, looked up by its IdUsuario.
                                EnviarEmail(Titulo, TextoMensagem, 0, 'R', UsuarioDadosPessoaisCtrl.ObterPorId(DeclaracaoIngresso.IdUsuario).Email.ToLower());
                            }
                            
                        }
                    }
                    // Cont is the number of checked rows from the first pass.
                    Mensagem(Cont + " registro(s) processado(s).");
                    PreencherGridIngressante();
                }
                else
                {
                    throw new Exception("Por favor, selecione um ou mais registros antes de continuar.");
                }
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Only tests that a Usuario is stored in the session; handlers that skip this check cast
        /// the session value directly.
        /// </summary>
        protected bool SessaoUsuarioAtiva()
        {
            if (Session["Usuario"] != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Row-selection handler for the OPI results: copies the second cell's text into the code
        /// box and runs the same lookup as typing it, so a code whose length is not 8 is cleared.
        /// </summary>
        protected void TranferirOpiSelecionadaParaCampo(object sender, EventArgs e)
        {
            try
            {
                txtCodOpi.Text = grdResultadoOpi.SelectedRow.Cells[1].Text;
                ObterOpi();
            }
            catch (Exception ex)
            {
                MensagemErro(ex.Message);
            }
        }

        /// <summary>
        /// Checks both date boxes. Text of exactly 10 characters must parse and any other text is
        /// cleared; a start date after the end date clears the end date. With both dates valid it
        /// looks up the OPI if a code is present. Errors go to lblValData, and the first error
        /// stops the remaining checks.
        /// </summary>
        protected void ValidarData(object sender, EventArgs e)
        {
            try
            {
                LimparMensagem();
                lblValData.Text = string.Empty;
                if (txtDataInicial.Text.Length == 10)
                {
                    if (!DataValida(txtDataInicial.Text))
                    {
                        txtDataInicial.Text = null;
                        txtDataInicial.Focus();
                        throw new Exception("Data inicial inválida!");
                    }
                    if (txtDataFinal.Text == string.Empty)
                    {
                        // After a valid start date, focus moves to the end date while that box is
                        // empty.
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
                    if (txtDataInicial.Text == string.Empty)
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
                    // At this point both texts have passed DataValida, because invalid or
                    // wrong-length values were cleared or thrown on above; equal dates are
                    // accepted.
                    if (Convert.ToDateTime(txtDataInicial.Text) > Convert.ToDateTime(txtDataFinal.Text))
                    {
                        txtDataFinal.Text = null;
                        txtDataFinal.Focus();
                        throw new Exception("A data final não pode ser menor que a data inicial!");
                    }

                    if (txtCodOpi.Text != string.Empty)
                    {
                        // Errors thrown by ObterOpi also end up in lblValData.
                        ObterOpi();
                    }
                    else
                    {
                        txtCodOpi.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                lblValData.Text = ex.Message;
            }
        }
    }
}

/*
 * Master page that frames the views. On the first request it writes the date in Portuguese, the
 * assembly's product version and the logged-in user's name, then trims the main menu to fit the
 * user's profile. The user and menu steps depend on Session["Usuario"], which is set at login.
 * When it is missing, a startup script alerts that the session expired and sends the browser back
 * to the login page. Any exception during load is shown the same way through ExibirMensagem, which
 * also redirects to login. Logout clears both the forms-authentication cookie and the session
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using DAL.Persistence;
using DAL.Entity;
using DAL.Entity.SDI;
using System.Security.Principal;
using System.Web.Security;
using System.Globalization;
using System.Diagnostics;
using Site.Controllers;

namespace Site.Template
{
    public partial class Layout : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // These steps run only on the first request, so a postback neither rereads the
                    // user nor trims the menu again.
                    this.ExibirData();
                    this.ExibirVersaoSistema();
                    this.ExibirUsuarioLogado();
                    this.ValidarPerfilUsuario();
                }
            }
            catch (Exception ex)
            {
                this.ExibirMensagem(ex.Message);
            }
        }

        protected void ExibirData()
        {
            try
            {
                CultureInfo vCulture = new CultureInfo("pt-BR");
                DateTimeFormatInfo vInfo = vCulture.DateTimeFormat;
                int vDay = DateTime.Now.Day;
                int vYear = DateTime.Now.Year;
                // The pt-BR culture supplies the month and day names, and ToTitleCase capitalises
                // them. The result reads as day name, comma, day number, "de", month name, "de",
                // year.
                string vMonth = vCulture.TextInfo.ToTitleCase(vInfo.GetMonthName(DateTime.Now.Month));
                string vDayName = vCulture.TextInfo.ToTitleCase(vInfo.GetDayName(DateTime.Now.DayOfWeek));

                string vData = vDayName + ", " + vDay + " de " + vMonth + " de " + vYear;
                this.literalData.Text = vData;
            }
            catch
            {
                throw;
            }
        }

        protected void ExibirMensagem(String Mensagem)
        {
            // Mensagem is escaped with JavaScriptStringEncode so quotes or line breaks in an
            // exception message stay inside the alert string. This script shares the key
            // "redirect" with the expired-session script, so only the first of the two registered
            // on a request is emitted.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "redirect", "alert('" + HttpUtility.JavaScriptStringEncode(Mensagem) + "'); window.location='../Security/Login.aspx';", true);
        }

        protected void ExibirMensagemSessaoExpirada()
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "redirect", "alert('Sua sessão expirou!'); window.location='../Security/Login.aspx';", true);
        }

        protected void ExibirVersaoSistema()
        {
            try
            {
                Assembly vAssembly = Assembly.GetExecutingAssembly();
                // Reads the version resource of the site's own assembly file and prints its
                // Product fields as major.minor.build.private.
                FileVersionInfo vVersionInfo = FileVersionInfo.GetVersionInfo(vAssembly.Location);
                this.lblVersao.Text = String.Format("{0}.{1}.{2}.{3}", vVersionInfo.ProductMajorPart, vVersionInfo.ProductMinorPart, vVersionInfo.ProductBuildPart, vVersionInfo.ProductPrivatePart);
            }
            catch
            {
                throw;
            }
        }

        protected void ExibirUsuarioLogado()
        {
            try
            {
                if (this.SessaoUsuarioAtiva())
                {
                    UsuarioDadosPessoais vDadosPessoais;
                    // The Id of the Usuario stored in Session at login keys the personal-data
                    // lookup that supplies the display name.
                    vDadosPessoais = new UsuarioDadosPessoaisCtrl().ObterPorId(((Usuario)Session["Usuario"]).Id);

                    if (vDadosPessoais != null)
                    {
                        lblNomeUsuario.Text = "USUÁRIO: " + vDadosPessoais.Nome;
                    }
                    else
                    {
                        // This exception is caught by Page_Load, which shows its text in an alert
                        // and redirects to login.
                        throw new Exception("Não foi possível localizar as informações pessoais de seu usuário. Verifique a situação junto ao responsável pela criação deste.");
                    }
                }
                else
                {
                    this.ExibirMensagemSessaoExpirada();
                }
            }
            catch
            {
                throw;
            }
        }

        protected string InformaPaginaAtual()
        {
            try
            {
                string vFilePath = Request.CurrentExecutionFilePath;
                // Keeps only the text after the last slash, so "/Views/Default.aspx" becomes
                // "Default.aspx". A path without a slash gives -1 + 1 = 0, so nothing is removed.
                vFilePath = vFilePath.Remove(0, vFilePath.LastIndexOf("/") + 1);
                return vFilePath;
            }
            catch
            {
                throw;
            }
        }

        protected void Inicio(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect("~/Views/Default.aspx");
            }
            catch
            {
                throw;
            }
        }

        protected void Logout(object sender, EventArgs e)
        {
            try
            {
                FormsAuthentication.SignOut();
                // The cookie and Session["Usuario"] are set separately at login, so each has to be
                // cleared on its own here.
                Session["Usuario"] = null;
                Response.Redirect("~/Security/Login.aspx");
            }
            catch
            {
                throw;
            }
        }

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

        protected void ValidarPerfilUsuario()
        {
            if (this.SessaoUsuarioAtiva())
            {
                Usuario vUsuario = (Usuario)Session["Usuario"];
                UsuarioPerfil vUsuarioPerfil = new UsuarioPerfilCtrl().ObterPorUsuario(vUsuario.Id);
                if (vUsuarioPerfil != null)
                {
                    // Profiles 3, 4, 5 and 6 lose the mnuUsuario item, while profiles 1 and 2 keep
                    // it.
                    if (vUsuarioPerfil.IdPerfil == 3 || vUsuarioPerfil.IdPerfil == 4 || vUsuarioPerfil.IdPerfil == 5 || vUsuarioPerfil.IdPerfil == 6) // CAIXA,COMPLIANCE, OPE, OPE_RESTRITO
                    {  
                        MenuItem menuItm = this.menuPrincipal.FindItem("mnuUsuario");
                        this.menuPrincipal.Items.Remove(menuItm);
                    }
                    // Only profiles 1, 2, 3 and 6 keep the declaration-control item. For example,
                    // profile 4 loses both items, profile 3 loses only mnuUsuario, and profile 1
                    // keeps both.
                    if (!(vUsuarioPerfil.IdPerfil == 1 || vUsuarioPerfil.IdPerfil == 2 || vUsuarioPerfil.IdPerfil == 3 || vUsuarioPerfil.IdPerfil == 6)) // ADMINISTRADOR, CHEFE, CAIXA, OPE_RESTRITO
                    {
                        MenuItem menuItm = this.menuPrincipal.FindItem("mnuControleDeclaracaoIngresso");
                        this.menuPrincipal.Items.Remove(menuItm);
                    }
                }
                else
                {
                    // Page_Load catches this exception, so the user sees the message and is sent
                    // back to login.
                    throw new Exception("O perfil associado ao seu usuário não foi encontrado. Por favor, entre em contato com o responsável pela criação do mesmo.");
                }
            }
            else
            {
                this.ExibirMensagemSessaoExpirada();
            }
        }

        /// <summary>
        /// Looks only at Session["Usuario"] and never checks the forms-authentication cookie.
        /// </summary>
        protected void ValidarSessaoUsuario()
        {
            try
            {
                //Verifica sessão do Usuário
                if (Session["Usuario"] == null)
                {
                    //Redireciona novamente para a tela de login
                    Response.Redirect("~/FreeViews/Login.aspx");
                }
                //Fim Verifica Sessão Usuário
            }
            catch
            {
                throw;
            }
        }
    }
}

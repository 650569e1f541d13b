/*
 * Code-behind for the login page. The event handler first checks that both fields are filled, then
 * that the login exists, then looks the user up by login and hashed password. On success it stores
 * the Usuario in Session, issues a non-persistent forms-authentication cookie and redirects to the
 * declaration page. Every failure is raised as an exception whose message the handler shows in
 * lblMensagem. The missing-user check runs before the password check, so each case gets its own
 * message.
 */
using System;
using System.Security;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Site.Controllers;
using System.Security.Principal;

namespace Site.Security
{
    public partial class Login : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Focus is set only on the first request, so a postback does not pull the cursor
                // back to the login box.
                if (!IsPostBack)
                {
                    txtLogin.Focus();
                }
            }
            catch (Exception ex)
            {
                lblMensagem.Text = ex.Message;
            }
        }

        protected void AutenticarUsuario(object sender, EventArgs e)
        {
            try
            {
                this.AutenticarUsuario();
            }
            catch (Exception ex)
            {
                lblMensagem.Text = ex.Message;
            }
        }

        protected void AutenticarUsuario()
        {
            this.ValidarCampos();

            var authEventArgs = new AuthenticateEventArgs();

            UsuarioCtrl vControle = new UsuarioCtrl();

            // Login and password are both upper-cased before use, so input case does not matter.
            // The stored password must therefore be the MD5 text of the upper-cased password.
            String vLogin = txtLogin.Text.ToUpper();
            String vSenha = FormsAuthentication.HashPasswordForStoringInConfigFile(txtSenha.Text.ToUpper(), "MD5");
            this.ValidarUsuario(vLogin, vControle);

            authEventArgs.Authenticated = vControle.ObterPorLoginSenha(vLogin, vSenha) != null;

            if (authEventArgs.Authenticated)
            {
                // A second lookup by login alone fills Session["Usuario"], which the master page
                // later reads to show the user's name and trim the menu.
                Session["Usuario"] = vControle.ObterPorLogin(vLogin);
                FormsAuthentication.SetAuthCookie(vLogin, false);

                // Passing false keeps the response from being ended, so no ThreadAbortException
                // reaches the catch in the event handler.
                Response.Redirect("~/Views/DeclaracaoIngresso.aspx", false);
            }
            else
            {
                txtSenha.Focus();
                throw new Exception("Senha inválida!");
            }
        }

        protected void ValidarCampos()
        {
            if (txtLogin.Text == "")
            {
                txtLogin.Focus();
                throw new Exception("Informe o usuário!");
            }

            if (txtSenha.Text == "")
            {
                txtSenha.Focus();
                throw new Exception("Informe a senha!");
            }
        }

        private void ValidarUsuario(String Login, UsuarioCtrl Controle)
        {
            if (Controle.ObterPorLogin(Login) == null)
            {
                txtLogin.Focus();
                throw new Exception("O usuário informado não existe.");
            }
        }

    }
}

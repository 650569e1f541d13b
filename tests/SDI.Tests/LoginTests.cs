/*
 * Drives the site's login page end to end through Navegador: each test creates a user from a
 * profile id and password with Ambiente, signs in over HTTP and checks where the browser lands and
 * what the returned HTML contains. The assertions match literal page text, link targets and paths,
 * so they depend on the site's exact messages.
 */
using DAL.Entity;
using Xunit;

namespace SDI.Tests
{
    public class LoginTests
    {
        [Fact]
        public void EntrarLevaADeclaracaoComONomeDoUsuario()
        {
            Usuario usuario = Ambiente.CriarUsuario(1, "segredo");
            Navegador navegador = new Navegador();

            // The login is sent lower-cased, so this test passes only if the site accepts the
            // login regardless of letter case.
            string html = navegador.Entrar(usuario.Login.ToLower(), "segredo");

            Assert.EndsWith("/Views/DeclaracaoIngresso.aspx", navegador.Url.AbsolutePath);
            Assert.Contains("USUÁRIO: Pessoa " + usuario.Login, html);
        }

        [Fact]
        public void MensagensDeLoginRecusado()
        {
            Usuario usuario = Ambiente.CriarUsuario(1, "segredo");
            Navegador navegador = new Navegador();

            // Entrar reopens the login page before each attempt, so the four rejected attempts on
            // one Navegador do not affect each other.
            Assert.Contains("Informe a senha!", navegador.Entrar(usuario.Login, ""));
            Assert.Contains("Informe o usuário!", navegador.Entrar("", "segredo"));
            Assert.Contains("Senha inválida!", navegador.Entrar(usuario.Login, "errada"));
            // Builds a login that no user created by the test has, to reach the unknown-user
            // message.
            Assert.Contains("O usuário informado não existe.", navegador.Entrar("NINGUEM" + Ambiente.Codigo(8), "segredo"));
            // After every rejected attempt, the browser is still on the login page.
            Assert.EndsWith("/Security/Login.aspx", navegador.Url.AbsolutePath);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(4, false)]
        [InlineData(5, false)]
        public void MenuDoControleSegundoOPerfil(int idPerfil, bool temControle)
        {
            Usuario usuario = Ambiente.CriarUsuario(idPerfil, "segredo");
            Navegador navegador = new Navegador();

            string html = navegador.Entrar(usuario.Login, "segredo");

            Assert.Contains("href=\"DeclaracaoIngresso.aspx\"", html);
            // Profile 1 is expected to see the control link, and profiles 4 and 5 are not, while
            // every profile sees the declaration link.
            Assert.Equal(temControle, html.Contains("href=\"ControleDeclaracaoIngresso.aspx\""));
        }

        [Fact]
        public void SairVoltaAoLoginEFechaAsTelas()
        {
            Usuario usuario = Ambiente.CriarUsuario(1, "segredo");
            Navegador navegador = new Navegador();
            navegador.Entrar(usuario.Login, "segredo");

            navegador.Enviar("lnkLogout");
            Assert.EndsWith("/Security/Login.aspx", navegador.Url.AbsolutePath);

            // HttpClient follows redirects, so Url is the final address. Landing on the login page
            // shows that the session no longer opens the declaration page after logout.
            navegador.Abrir("Views/DeclaracaoIngresso.aspx");
            Assert.EndsWith("/Security/Login.aspx", navegador.Url.AbsolutePath);
        }
    }
}

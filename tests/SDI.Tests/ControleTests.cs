/*
 * Browser tests of the declaration control page. They drive the running site through Navegador as
 * users of different profiles, then check the stored Estado, the history shown and the mail log.
 * Declaracao makes a new ingressante and declaration on each call. Linha builds the HTML fragment
 * that identifies a declaration's row in the grid by its zero-padded ids.
 */
using System.Linq;
using DAL.Entity;
using DAL.Entity.SDI;
using DAL.Persistence;
using Site.Controllers;
using Xunit;

namespace SDI.Tests
{
    public class ControleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own profile-2
        /// declarant and browser.
        /// </summary>
        readonly Usuario Declarante = Ambiente.CriarUsuario(2, "segredo");
        readonly Navegador Navegador = new Navegador();

        DeclaracaoIngresso Declaracao(int estado, int idUsuario = 0)
        {
            // An idUsuario of 0 means this instance's declarant; the ingressante gets Tipo 'V' and
            // company 0.
            return Ambiente.CriarDeclaracao(Ambiente.CriarIngressante('V', 0).Id, idUsuario == 0 ? Declarante.Id : idUsuario, estado);
        }

        static string Linha(DeclaracaoIngresso declaracao)
        {
            // Matches the row's first two cells: ids 42 and 7 give ">00000042</td><td>00000007<".
            return ">" + declaracao.Id.ToString().PadLeft(8, '0') + "</td><td>" + declaracao.IdIngressante.ToString().PadLeft(8, '0') + "<";
        }

        static int Estado(DeclaracaoIngresso declaracao)
        {
            // Reads the stored row, because the page never changes the object the test holds.
            return new DeclaracaoIngressoCtrl().ObterPorId(declaracao.Id).Estado;
        }

        void Abrir(int idPerfil)
        {
            // Profile 2 reuses the declarant so its own declarations are listed; any other profile
            // gets a new user.
            Usuario usuario = idPerfil == 2 ? Declarante : Ambiente.CriarUsuario(idPerfil, "segredo");
            Navegador.Entrar(usuario.Login, "segredo");
            Navegador.Abrir("Views/ControleDeclaracaoIngresso.aspx");
        }

        [Fact]
        public void CaixaVeOsPendentesEAprovaParaOOpeRestrito()
        {
            Usuario restrito = Ambiente.CriarUsuario(6, "segredo");
            DeclaracaoIngresso pendente = Declaracao(0), devolvida = Declaracao(1);
            Abrir(3);

            // The profile-3 user sees the state-0 declaration but not the state-1 one.
            Assert.Contains(Linha(pendente), Navegador.Html);
            Assert.DoesNotContain(Linha(devolvida), Navegador.Html);

            // Ticks that row's checkbox and approves; the state goes from 0 to 2, and mail reaches
            // the profile-6 user created above.
            Assert.Contains("1 registro(s) processado(s).", Navegador.Clicar("btnAprovar", Navegador.NomeNaLinha(Linha(pendente), "chkSeleciona"), "on"));
            Assert.Equal(2, Estado(pendente));
            Assert.Contains(restrito.Login.ToLower() + "@teste.example", Ambiente.LogDeEmail());
        }

        [Fact]
        public void OpeRestritoReprovaComMotivoEODeclaranteVeOHistorico()
        {
            DeclaracaoIngresso reprovada = Declaracao(2), outra = Declaracao(1);
            // A history entry on another declaration, so the history view can be shown to filter
            // by declaration.
            new HistoricoDICtrl().Gravar(new HistoricoDI { IdDeclaracaoIngresso = outra.Id, Descricao = "HISTORICO DE OUTRA", Data = System.DateTime.Now.AddDays(-1), IdUsuario = Declarante.Id });
            Abrir(6);
            string selecao = Navegador.NomeNaLinha(Linha(reprovada), "chkSeleciona");
            Navegador.Clicar("btnAbrirPopUpMotivoReprovacao");

            // The first attempt sends no reason and must be refused with the state left at 2.
            Assert.Contains("Por favor, informe o motivo da reprovação antes de continuar.", Navegador.Clicar("btnReprovar", selecao, "on"));
            Assert.Equal(2, Estado(reprovada));

            string motivo = "documento vencido " + Ambiente.Codigo(6);
            // The popup is opened again before each reprove click.
            Navegador.Clicar("btnAbrirPopUpMotivoReprovacao");
            Navegador.Clicar("btnReprovar", selecao, "on", "txtMotivoReprovacao", motivo);
            Assert.Equal(3, Estado(reprovada));
            // Single also checks that the refusal wrote exactly one history row.
            HistoricoDI historico = new GenericDAL().ListarTodos(typeof(HistoricoDI), "IdDeclaracaoIngresso", reprovada.Id).Cast<HistoricoDI>().Single();
            // The reason is stored upper-cased.
            Assert.Equal(motivo.ToUpper(), historico.Descricao);
            string email = Ambiente.LogDeEmail();
            Assert.Contains(reprovada.Id.ToString().PadLeft(8, '0') + ") FOI REPROVADA", email);
            // The refusal mail goes to a fixed address and to the declarant.
            Assert.Contains("To: ti@empresa.example, " + Declarante.Login.ToLower() + "@teste.example", email);

            // The same Navegador logs in again, this time as the declarant.
            Navegador.Entrar(Declarante.Login, "segredo");
            Navegador.Abrir("Views/ControleDeclaracaoIngresso.aspx");
            Assert.Contains(motivo.ToUpper(), Navegador.ClicarNaLinha(Linha(reprovada), "btnHistorico"));
            string html = Navegador.ClicarNaLinha(Linha(outra), "btnHistorico");
            Assert.DoesNotContain(motivo.ToUpper(), html);
            Assert.Contains("HISTORICO DE OUTRA", html);
        }

        [Fact]
        public void ChefeVeSoAsSuasDevolvidasEAsEnviaParaAprovacao()
        {
            DeclaracaoIngresso devolvida = Declaracao(1), reprovada = Declaracao(3), pendente = Declaracao(0);
            // Same state but a different declarant, so it must stay hidden.
            DeclaracaoIngresso deOutro = Declaracao(1, Ambiente.CriarUsuario(2, "segredo").Id);
            Abrir(2);

            Assert.Contains(Linha(devolvida), Navegador.Html);
            Assert.Contains(Linha(reprovada), Navegador.Html);
            Assert.DoesNotContain(Linha(pendente), Navegador.Html);
            Assert.DoesNotContain(Linha(deOutro), Navegador.Html);
            // For this profile the approve button is labelled as sending for approval.
            Assert.Contains("value=\"ENVIAR PARA APROVAÇÃO\"", Navegador.Html);

            // Sending moves the state from 1 back to 0.
            Navegador.Clicar("btnAprovar", Navegador.NomeNaLinha(Linha(devolvida), "chkSeleciona"), "on");
            Assert.Equal(0, Estado(devolvida));
        }

        [Fact]
        public void PesquisaDeOpiPeloInicioDoNome()
        {
            // The only OPI linked to this declarant.
            Opi opi = Ambiente.CriarOpi(Declarante);
            Abrir(2);
            Navegador.Clicar("btnPesquisarOpi");

            // Criterion 1 matches the start of the name, and "navio" finds "Navio ..." in any
            // case. One result among the many Navio OPIs from other tests means the search covers
            // only the user's own OPIs.
            Assert.Contains("1 registro(s) encontrado(s).", Navegador.Clicar("btnPesquisarOpiModal", "ddlCriterioOpi", "1", "txtPalavraChaveOpi", "navio"));
            // Posts the grid's select command for row 0, as a click on the first result would.
            Navegador.Enviar("grdResultadoOpi", "__EVENTARGUMENT", "Select$0");
            // The page shows the description upper-cased.
            Assert.Equal(opi.Embarcacao.ToUpper(), Navegador.Valor("txtDescOpi"));
        }
    }
}

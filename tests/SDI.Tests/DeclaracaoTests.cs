/*
 * Browser tests of the declaration page. Each test starts logged in as a fresh profile-2 user
 * linked to a fresh OPI, with a period already typed in. AbrirCadastro opens the new-ingressante
 * form for a Tipo, and Incluir searches an existing ingressante by name and ticks it in the
 * results. The tests then check both the rendered HTML and the rows or files the page left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DAL.Entity;
using DAL.Entity.SDI;
using DAL.Persistence;
using Site.Controllers;
using Xunit;

namespace SDI.Tests
{
    public class DeclaracaoTests
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so Chefe exists when the OPI is
        /// linked to it.
        /// </summary>
        readonly Usuario Chefe = Ambiente.CriarUsuario(2, "segredo");
        readonly Opi Opi;
        readonly Navegador Navegador = new Navegador();

        public DeclaracaoTests()
        {
            Opi = Ambiente.CriarOpi(Chefe);
            Navegador.Entrar(Chefe.Login, "segredo");
            AbrirDeclaracao();
        }

        void AbrirDeclaracao()
        {
            Navegador.Abrir("Views/DeclaracaoIngresso.aspx");
            // Dates are typed day first, as the later asserts read them back.
            Navegador.Enviar("txtDataFinal", "txtDataInicial", "01/03/2027", "txtDataFinal", "10/03/2027");
        }

        void AbrirCadastro(string tipo)
        {
            Navegador.Clicar("btnIncluirIngressante");
            Navegador.Clicar("btnAdicionarIngressante");
            Navegador.Enviar("ddlTipoIngressanteCadastro", "ddlTipoIngressanteCadastro", tipo);
        }

        void Incluir(Ingressante ingressante)
        {
            Navegador.Clicar("btnIncluirIngressante");
            Navegador.Clicar("btnPesquisarIngressante", "txtNomeIngressanteInclusao", ingressante.Nome);
            // The result row is found by the bare id between tags, and its checkbox is ticked.
            Navegador.Clicar("btnIncluirIngressanteSelecionado", Navegador.NomeNaLinha(">" + ingressante.Id + "<", "chkSelecionaFuncionario"), "on");
        }

        [Fact]
        public void DeclararUmIngressanteGravaEAvisaOCaixa()
        {
            Usuario caixa = Ambiente.CriarUsuario(3, "segredo");
            Ingressante ingressante = Ambiente.CriarIngressante('V', 0);
            // Saved as foreign, so its grid row must show S.
            ingressante.Estrangeiro = 'S';
            new IngressanteCtrl().Gravar(ingressante);
            // The page prefills the OPI linked to the logged-in user.
            Assert.Equal(Opi.Ncc, Navegador.Valor("txtCodOpi"));
            Assert.Equal(Opi.Embarcacao.ToUpper(), Navegador.Valor("txtDescOpi"));

            Incluir(ingressante);
            // Takes only this ingressante's row, so an S elsewhere on the page cannot satisfy the
            // check.
            Assert.Contains("<td>S</td>", Regex.Match(Navegador.Html, "<tr>\\s*<td>" + ingressante.Id + "</td>.*?</tr>", RegexOptions.Singleline).Value);
            Assert.Contains("1 registro(s) armazenado(s) com sucesso!", Navegador.Clicar("btnSalvar"));

            // Single: exactly one declaration for the ingressante, carrying the typed period and
            // the logged-in user.
            DeclaracaoIngresso declaracao = new GenericDAL().ListarTodos(typeof(DeclaracaoIngresso), "IdIngressante", ingressante.Id).Cast<DeclaracaoIngresso>().Single();
            Assert.Equal(Chefe.Id, declaracao.IdUsuario);
            Assert.Equal(0, declaracao.Estado);
            Assert.Equal(Opi.Ncc, declaracao.OPI);
            Assert.Equal(new DateTime(2027, 3, 1), declaracao.DataInicial);
            Assert.Equal(new DateTime(2027, 3, 10), declaracao.DataFinal);
            // The notice goes to the profile-3 user and names the declaring login.
            Assert.Contains(caixa.Login.ToLower() + "@teste.example", Ambiente.LogDeEmail());
            Assert.Contains(Chefe.Login + " em ", Ambiente.LogDeEmail());

            // Declaring the same person again for the same period stores nothing, names the person
            // in the reply, and leaves a single row.
            Incluir(ingressante);
            string html = Navegador.Clicar("btnSalvar");
            Assert.Contains("0 registro(s) armazenado(s) com sucesso!", html);
            Assert.Contains("<strong>" + ingressante.Nome + ".</strong>", html);
            Assert.Single(new GenericDAL().ListarTodos(typeof(DeclaracaoIngresso), "IdIngressante", ingressante.Id));
        }

        [Fact]
        public void CadastrarTripulanteGuardaOsArquivosComOSeuCodigo()
        {
            string nome = "TRIPULANTE " + Ambiente.Codigo(10);
            AbrirCadastro("T");
            // Pairs of control name and value; index 3 is the CPF, replaced on each attempt.
            string[] campos = { "txtNomeIngressanteCadastro", nome, "txtCpf", "111.111.111-11", "txtCTPSNumero", "1234", "txtCTPSSerie", "001" };
            Dictionary<string, string> arquivos = new Dictionary<string, string> { { "fuContrato", "contrato.pdf" }, { "fuQualificacaoCivil", "rg.pdf" } };

            // A CPF of repeated digits is refused and nothing is saved.
            Assert.Contains("Por favor, informe o CPF corretamente.", Navegador.EnviarArquivos("btnSalvarIngressante", arquivos, campos));
            Assert.Null(new IngressanteCtrl().ObterPorNome(nome));
            // A letter in the check digits is refused too.
            campos[3] = "529.982.247-2A";
            Assert.Contains("Por favor, informe o CPF corretamente.", Navegador.EnviarArquivos("btnSalvarIngressante", arquivos, campos));

            campos[3] = Ambiente.CpfValido();
            Navegador.EnviarArquivos("btnSalvarIngressante", arquivos, campos);

            Ingressante ingressante = new IngressanteCtrl().ObterPorNome(nome);
            Assert.Equal('T', ingressante.Tipo);
            // Uploaded files are renamed to the new Id and keep their extension.
            Assert.Equal("~/Upload/Contrato/" + ingressante.Id + ".pdf", ingressante.PathContrato);
            Assert.Equal("~/Upload/QualificacaoCivil/" + ingressante.Id + ".pdf", ingressante.PathQualificacaoCivil);
            Assert.True(File.Exists(Path.Combine(Ambiente.Raiz, "src/Site/Upload/Contrato", ingressante.Id + ".pdf")));
            Assert.True(File.Exists(Path.Combine(Ambiente.Raiz, "src/Site/Upload/QualificacaoCivil", ingressante.Id + ".pdf")));
            Assert.Contains(">" + nome + "<", Navegador.Html);

            // Foreigners give a passport and no CPF: a second one is not refused for the first one's empty CPF.
            foreach (string estrangeiro in new[] { "ESTRANGEIRO " + Ambiente.Codigo(10), "ESTRANGEIRO " + Ambiente.Codigo(10) })
            {
                AbrirCadastro("T");
                Navegador.Enviar("chkEstrangeiro", "chkEstrangeiro", "on");
                // Index 9 is the passport issue date; the first attempt uses an impossible day in
                // February.
                string[] passaporte = { "txtNomeIngressanteCadastro", estrangeiro, "txtCTPSNumero", "1234", "txtCTPSSerie", "001", "txtPassaporteNumero", "123", "txtPassaporteDataEmissao", "31/02/2027", "txtPassaporteValidade", "01/01/2030" };
                Assert.Contains("A data de emissão informada para o passaporte é inválida.", Navegador.EnviarArquivos("btnSalvarIngressante", arquivos, passaporte));
                passaporte[9] = "01/02/2027";
                Navegador.EnviarArquivos("btnSalvarIngressante", arquivos, passaporte);
                // The ticked checkbox is stored as 'S'.
                Assert.Equal('S', new IngressanteCtrl().ObterPorNome(estrangeiro).Estrangeiro);
            }
        }

        [Fact]
        public void CadastrarPrestadorComAValidadeDoAsoUmAnoAposAEmissao()
        {
            Empresa empresa = new EmpresaCtrl().GravarComRetorno(new Empresa { Nome = "PRESTADORA " + Ambiente.Codigo(8), Tipo = 'P' });
            string nome = "PRESTADOR " + Ambiente.Codigo(10);
            AbrirDeclaracao();
            AbrirCadastro("P");

            // Changing the issue date fills in the validity for the same day one year later and
            // keeps the popup open.
            string html = Navegador.Enviar("txtASODataEmissao", "txtASODataEmissao", "15/06/2026");
            Assert.Equal("15/06/2027", Navegador.Valor("txtASOValidade"));
            Assert.Matches("id=\"[^\"]*pnlPopUpCadastroIngressante\"[^>]*style=\"display:block", html);

            // The ASO dates are not part of this post, yet the saved validity must be the one the
            // page computed.
            Navegador.EnviarArquivos("btnSalvarIngressante", new Dictionary<string, string> { { "fuContrato", "contrato.pdf" }, { "fuQualificacaoCivil", "rg.pdf" } },
                "txtNomeIngressanteCadastro", nome, "ddlEmpresaPrestadoraCadastroIngressante", empresa.Id.ToString(), "txtCpf", Ambiente.CpfValido(), "txtCTPSNumero", "1234", "txtCTPSSerie", "001",
                "txtASONumero", "55", "txtCertificadoNR33Numero", "66", "txtCertificadoNR33DataEmissao", "01/01/2027", "txtCertificadoNR33Validade", "01/01/2028");
            Ingressante ingressante = new IngressanteCtrl().ObterPorNome(nome);
            Assert.Equal(empresa.Id, ingressante.IdEmpresa);
            Assert.Equal(new DateTime(2027, 6, 15), ingressante.ASODataValidade);
        }

        [Fact]
        public void CadastrarEmpresaExigeCnpjValido()
        {
            string nome = "EMPRESA " + Ambiente.Codigo(8);
            Navegador.Clicar("btnIncluirIngressante");
            Navegador.Enviar("ddlTipoIngressanteInclusao", "ddlTipoIngressanteInclusao", "P");
            Navegador.Clicar("btnAbrirPopUpCadastroEmpresaInclusao");
            // Index 7 is the CNPJ; the first value has a wrong last digit.
            string[] campos = { "ddlTipoEmpresa", "P", "txtNomeEmpresa", nome, "txtRazaoSocial", nome + " LTDA", "txtCNPJ", "11.222.333/0001-80" };

            Assert.Contains("CNPJ inválido.", Navegador.Clicar("btnSalvarEmpresa", campos));

            campos[7] = "11.222.333/0001-81";
            string html = Navegador.Clicar("btnSalvarEmpresa", campos);
            Empresa empresa = new EmpresaCtrl().ListarTodos().Cast<Empresa>().Single(e => e.Nome == nome);
            // After saving, the new company is selected and listed as an option.
            Assert.Equal(empresa.Id.ToString(), Navegador.Valor("ddlEmpresaPrestadoraIncluirIngressante"));
            Assert.Contains("value=\"" + empresa.Id + "\">" + nome + "</option>", html);
        }

        [Fact]
        public void PesquisaDeOpiPeloInicioDoNome()
        {
            Navegador.Clicar("btnPesquisarOpi");
            string html = Navegador.Clicar("btnPesquisarOpiModal", "ddlCriterioOpi", "1", "txtPalavraChaveOpi", "navio");
            Assert.Contains("1 registro(s) encontrado(s).", html);

            // Clearing the code first shows that it is the selection, not the initial prefill,
            // that fills it back in.
            Navegador.Enviar("txtCodOpi", "txtCodOpi", "");
            Navegador.Enviar("grdResultadoOpi", "__EVENTARGUMENT", "Select$0");
            Assert.Equal(Opi.Ncc, Navegador.Valor("txtCodOpi"));
            Assert.Equal(Opi.Embarcacao.ToUpper(), Navegador.Valor("txtDescOpi"));
        }

        [Fact]
        public void PedidoDeCrachaDeUmPrestadorEDeUmTripulanteSemEmpresa()
        {
            Empresa empresa = new EmpresaCtrl().GravarComRetorno(new Empresa { Nome = "PRESTADORA " + Ambiente.Codigo(8), Tipo = 'P' });
            Ingressante ingressante = Ambiente.CriarIngressante('P', empresa.Id);
            Incluir(ingressante);

            // The button opens PedidoCracha by script in a new window; the test then loads the
            // page directly in the same session.
            string html = Navegador.ClicarNaLinha(">" + ingressante.Id + "<", "btnPedidoCracha");
            Assert.Contains("window.open('PedidoCracha.aspx', '_blank'", html);

            html = Navegador.Abrir("Views/PedidoCracha.aspx");
            // Each value must appear as the text of a span on the badge request.
            foreach (string texto in new[] { ingressante.Nome, ingressante.CPF, empresa.Nome, Opi.Embarcacao.ToUpper() })
                Assert.Contains(">" + texto + "</span>", html);

            // A crew member with company 0; no company name is asserted for this one.
            Ingressante tripulante = Ambiente.CriarIngressante('T', 0);
            // Reopens the page to start a fresh declaration.
            AbrirDeclaracao();
            Incluir(tripulante);
            Navegador.ClicarNaLinha(">" + tripulante.Id + "<", "btnPedidoCracha");
            html = Navegador.Abrir("Views/PedidoCracha.aspx");
            foreach (string texto in new[] { tripulante.Nome, tripulante.CPF, Opi.Embarcacao.ToUpper() })
                Assert.Contains(">" + texto + "</span>", html);
        }
    }
}

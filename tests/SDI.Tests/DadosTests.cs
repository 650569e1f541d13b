/*
 * Data-layer tests that reach the database through the controllers and through GenericDAL
 * directly. They cover round trips of char, nullable date and generated keys, a text-keyed OPI,
 * login lookup, filtered and ordered lists, the overlap rule for declarations, and the validation
 * helpers. The assembly attribute turns off parallel runs, because every test class shares one
 * database, one running site and one mail log.
 */
using System;
using System.Linq;
using DAL.Entity;
using DAL.Entity.SDI;
using DAL.Persistence;
using Site.Controllers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SDI.Tests
{
    public class DadosTests
    {
        [Fact]
        public void IngressanteIdaEVoltaComCharDataNulaEChaveInteira()
        {
            IngressanteCtrl ctrl = new IngressanteCtrl();
            // Returns the re-read row with its generated Id; fields that are not set stay null.
            Ingressante novo = ctrl.GravarComRetorno(new Ingressante { Tipo = 'P', Nome = "TESTE " + Guid.NewGuid(), Estrangeiro = 'N', ASODataEmissao = new DateTime(2026, 3, 1) });

            Assert.True(novo.Id > 0);
            Ingressante lido = ctrl.ObterPorId(novo.Id);
            Assert.Equal('P', lido.Tipo);
            Assert.Equal(new DateTime(2026, 3, 1), lido.ASODataEmissao);
            // A column never written reads back as null.
            Assert.Null(lido.NR33DataEmissao);

            lido.Tipo = 'T';
            // Setting null and saving must write NULL, which shows that an update sends every
            // column.
            lido.ASODataEmissao = null;
            Assert.True(ctrl.Gravar(lido));
            lido = ctrl.ObterPorId(novo.Id);
            Assert.Equal('T', lido.Tipo);
            Assert.Null(lido.ASODataEmissao);

            Assert.True(ctrl.Excluir(lido));
            // After a delete the lookup returns null instead of throwing.
            Assert.Null(ctrl.ObterPorId(novo.Id));
        }

        [Fact]
        public void OpiPorChaveDeTexto()
        {
            string ncc = Ambiente.Codigo(8);
            // A text key, which Criar inserts as given.
            new GenericDAL().Criar(new Opi { Id = "1" + ncc, CodEmpresa = '1', Ncc = ncc, Embarcacao = "Navio " + ncc });

            Opi opi = new OpiCtrl().ObterPorId("1" + ncc);
            Assert.Equal("Navio " + ncc, opi.Embarcacao);
            Assert.Equal('1', opi.CodEmpresa);
            // A key that differs only in its first character must not match.
            Assert.Null(new OpiCtrl().ObterPorId("2" + ncc));
        }

        [Fact]
        public void UsuarioPorLoginESenha()
        {
            Usuario usuario = Ambiente.CriarUsuario(1, "SENHA");

            // The lookup takes the stored hash, not the plain password.
            Assert.Equal(usuario.Id, new UsuarioCtrl().ObterPorLoginSenha(usuario.Login, usuario.Senha).Id);
            Assert.Null(new UsuarioCtrl().ObterPorLoginSenha(usuario.Login, "OUTRA"));
        }

        [Fact]
        public void ListaFiltradaEOrdenada()
        {
            // b is created before a, so b gets the lower Id; the profile-5 user must not appear in
            // the list.
            Usuario b = Ambiente.CriarUsuario(4, "X");
            Usuario a = Ambiente.CriarUsuario(4, "X");
            Ambiente.CriarUsuario(5, "X");

            var ids = new UsuarioPerfilCtrl().ListarTodos(4).Cast<UsuarioPerfil>().Select(up => up.IdUsuario).ToList();
            Assert.Contains(a.Id, ids);
            Assert.Contains(b.Id, ids);
            Assert.All(new UsuarioPerfilCtrl().ListarTodos(4).Cast<UsuarioPerfil>(), up => Assert.Equal(4, up.IdPerfil));
            // The list must come back ascending by IdUsuario.
            Assert.Equal(ids.OrderBy(i => i), ids);

            var nomes = new EmpresaCtrl().ListarTodos().Cast<Empresa>().Select(e => e.Nome).ToList();
            // Company names must come back in ordinal order.
            Assert.Equal(nomes.OrderBy(n => n, StringComparer.Ordinal), nomes);
        }

        [Fact]
        public void IngressanteRegistradoSoEmPeriodoSobrepostoAindaNaoAprovado()
        {
            DeclaracaoIngressoCtrl ctrl = new DeclaracaoIngressoCtrl();
            int pendente = Ambiente.CriarIngressante('V', 0).Id;
            int aprovado = Ambiente.CriarIngressante('V', 0).Id;
            // Both declarations use the fixed period from Ambiente, with states 0 and 4.
            Ambiente.CriarDeclaracao(pendente, 0, 0);
            Ambiente.CriarDeclaracao(aprovado, 0, 4);

            // A range that overlaps the period finds the state-0 declaration.
            Assert.True(ctrl.IngressanteRegistrado(pendente, new DateTime(2027, 1, 15), new DateTime(2027, 2, 15)));
            // A range starting the day after the period ends does not count.
            Assert.False(ctrl.IngressanteRegistrado(pendente, new DateTime(2027, 2, 1), new DateTime(2027, 2, 15)));
            // Same overlapping range, but the state-4 declaration is not counted.
            Assert.False(ctrl.IngressanteRegistrado(aprovado, new DateTime(2027, 1, 15), new DateTime(2027, 2, 15)));
        }

        [Fact]
        public void RegrasDeValidacao()
        {
            Assert.True(Validacao.CPFValido("529.982.247-25"));
            Assert.False(Validacao.CPFValido("529.982.247-24"));
            // Refused even though its check digits work out, because all the digits are the same.
            Assert.False(Validacao.CPFValido("111.111.111-11"));

            Assert.True(Validacao.CNPJValido("11.222.333/0001-81"));
            Assert.False(Validacao.CNPJValido("11.222.333/0001-80"));

            Assert.True(Validacao.CepValido("01310100"));
            // A hyphenated value is refused.
            Assert.False(Validacao.CepValido("0131-100"));

            Assert.True(Validacao.EmailValido("fulano@empresa.example"));
            Assert.False(Validacao.EmailValido("fulano.empresa.example"));
        }
    }
}

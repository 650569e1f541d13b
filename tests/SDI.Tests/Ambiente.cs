/*
 * Builds test data through the site's controllers: users with a profile, OPIs linked to a user,
 * ingressantes and declarations. Random digit codes in logins, names and keys keep tests from
 * colliding in the shared database. Raiz walks up from the test binaries to the repository root,
 * where the mail log and uploads are found.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DAL.Entity;
using DAL.Entity.SDI;
using DAL.Persistence;
using Site.Controllers;

namespace SDI.Tests
{
    /// <summary>
    /// Data that a test needs, made through the site's own controllers, and where the started
    /// site keeps its mail log.
    /// </summary>
    public static class Ambiente
    {
        /// <summary>
        /// Shared by all callers; Codigo locks on it because Random is not thread-safe.
        /// </summary>
        static readonly Random Sorteio = new Random();

        public static string Raiz
        {
            get
            {
                DirectoryInfo pasta = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Climbs until it reaches the folder that holds SDI.slnx; with none above, Parent
                // becomes null and the loop throws.
                while (!File.Exists(Path.Combine(pasta.FullName, "SDI.slnx")))
                    pasta = pasta.Parent;
                return pasta.FullName;
            }
        }

        public static string LogDeEmail()
        {
            return File.ReadAllText(Path.Combine(Raiz, ".run", "mail.log"));
        }

        public static string Codigo(int tamanho)
        {
            lock (Sorteio)
                return new string(Enumerable.Range(0, tamanho).Select(i => (char)('0' + Sorteio.Next(10))).ToArray());
        }

        public static string CpfValido()
        {
            string cpf = Codigo(9);
            for (int tamanho = 9; tamanho < 11; tamanho++)
            {
                // Weights run from tamanho+1 down to 2 over the digits so far, and the second pass
                // includes the first check digit. For 529982247 the sums are 295 and 347, the
                // remainders 9 and 6, so the number ends in 25.
                int soma = Enumerable.Range(0, tamanho).Sum(i => (cpf[i] - '0') * (tamanho + 1 - i)) % 11;
                // A remainder below 2 gives check digit 0; the int is appended as its digit text.
                cpf += soma < 2 ? 0 : 11 - soma;
            }
            return cpf;
        }

        public static string Hash(string senha)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(senha.ToUpper())).Select(b => b.ToString("X2")));
        }

        public static Usuario CriarUsuario(int idPerfil, string senha)
        {
            // GravarComRetorno returns the re-read row, so usuario.Id is the generated key that
            // the next two rows point at.
            Usuario usuario = new UsuarioCtrl().GravarComRetorno(new Usuario { Login = "T" + Codigo(10), Senha = Hash(senha) });
            // The tests later search the mail log for this lower-cased login address.
            new UsuarioDadosPessoaisCtrl().Gravar(new UsuarioDadosPessoais { IdUsuario = usuario.Id, Nome = "Pessoa " + usuario.Login, Email = usuario.Login.ToLower() + "@teste.example" });
            new UsuarioPerfilCtrl().Gravar(new UsuarioPerfil { IdUsuario = usuario.Id, IdPerfil = idPerfil });
            return usuario;
        }

        public static Opi CriarOpi(Usuario usuario)
        {
            string ncc = Codigo(8);
            // The text Id is the CodEmpresa character followed by the ncc.
            Opi opi = new Opi { Id = "0" + ncc, CodEmpresa = '0', Ncc = ncc, Embarcacao = "Navio " + ncc };
            // Inserted through GenericDAL directly; because the key is text, Criar keeps it as
            // given.
            new GenericDAL().Criar(opi);
            // The declaration tests expect the page to prefill this OPI for this user.
            new OpiUsuarioCtrl().Gravar(new OpiUsuario { IdOpi = opi.Id, IdUsuario = usuario.Id });
            return opi;
        }

        public static Ingressante CriarIngressante(char tipo, int idEmpresa)
        {
            // The CPF is 11 random digits with no check digits, unlike CpfValido.
            return new IngressanteCtrl().GravarComRetorno(new Ingressante { Tipo = tipo, Nome = "INGRESSANTE " + Codigo(10), CPF = Codigo(11), Estrangeiro = 'N', IdEmpresa = idEmpresa });
        }

        public static DeclaracaoIngresso CriarDeclaracao(int idIngressante, int idUsuario, int estado)
        {
            // Always the same month-long period, which the overlap checks in DadosTests are built
            // around; OPI is a random code, not a created Opi.
            DeclaracaoIngresso declaracao = new DeclaracaoIngresso { IdIngressante = idIngressante, Empresa = '0', OPI = Codigo(8), DataInicial = new DateTime(2027, 1, 1), DataFinal = new DateTime(2027, 1, 31), Estado = estado, IdUsuario = idUsuario };
            return new DeclaracaoIngressoCtrl().GravarComRetorno(declaracao);
        }
    }
}

/*
 * Row of sdi_usuario_dados_pessoais, keyed by IdUsuario through [Key], so an insert keeps the
 * user's own id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_usuario_dados_pessoais")]
    public class UsuarioDadosPessoais
    {
        [Key]
        public int IdUsuario { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
    }
}

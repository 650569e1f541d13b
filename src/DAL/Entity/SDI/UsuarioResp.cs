/*
 * Row of sdi_usuario_resp, keyed by IdUsuario through [Key], that names a second user as
 * IdUsuarioResponsavel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_usuario_resp")]
    public class UsuarioResp
    {
        [Key]
        public int IdUsuario { get; set; }
        public int IdUsuarioResponsavel { get; set; }
    }
}

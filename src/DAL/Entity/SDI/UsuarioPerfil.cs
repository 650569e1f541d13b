/*
 * Row of sdi_usuario_perfil that pairs a user id with a profile id under its own generated key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_usuario_perfil")]
    public class UsuarioPerfil
    {
        [Column("id_usuario_perfil")]
        public int Id { get; set; }
        public int IdUsuario { get; set; }
        public int IdPerfil { get; set; }
    }
}

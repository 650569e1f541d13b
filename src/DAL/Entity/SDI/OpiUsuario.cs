/*
 * Row of opi_usuario that links a user to an OPI through the OPI's text key, IdOpi.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("opi_usuario")]
    public class OpiUsuario
    {
        [Column("id_opi_usuario")]
        public int Id { get; set; }
        public string IdOpi { get; set; }
        public int IdUsuario { get; set; }
    }
}

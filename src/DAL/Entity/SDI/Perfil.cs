/*
 * Row of sdi_perfil: a numeric profile id and its description.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_perfil")]
    public class Perfil
    {
        [Column("id_perfil")]
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}

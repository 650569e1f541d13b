/*
 * Row of usuario holding a login and the stored password text; the tests fill Senha from
 * Ambiente.Hash.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity
{
    [Table("usuario")]
    public class Usuario
    {
        [Column("id_usuario")]
        public int Id { get; set; }
        public string Login { get; set; }
        public string Senha { get; set; }
    }
}

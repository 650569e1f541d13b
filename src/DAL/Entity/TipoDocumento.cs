/*
 * Row of tipo_documento: a document type id, read from id_tipo_documento, and its description.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity
{
    [Table("tipo_documento")]
    public class TipoDocumento
    {
        [Column("id_tipo_documento")]
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}

using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity
{
    /// <summary>
    /// The key is the company code followed by the 8-character Ncc.
    /// </summary>
    [Table("opi")]
    public class Opi
    {
        [Column("id_opi")]
        public string Id { get; set; }
        public char CodEmpresa { get; set; }
        public string Ncc { get; set; }
        public string Embarcacao { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    /// <summary>
    /// Row of sdi_declaracao_ingresso: ties one Ingressante, by IdIngressante, to an OPI code and a
    /// date range, with a numeric Estado and the declaring user's id.
    /// </summary>
    [Table("sdi_declaracao_ingresso")]
    public class DeclaracaoIngresso
    {
        [Column("id_declaracao_ingresso")]
        public int Id { get; set; }
        public int IdIngressante { get; set; }
        public char Empresa { get; set; }
        public string OPI { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public int Estado { get; set; }
        public int IdUsuario { get; set; }
    }
}

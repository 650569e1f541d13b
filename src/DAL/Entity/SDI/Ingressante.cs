/*
 * Row of sdi_ingressante, describing a person in a declaration. Tipo and Estrangeiro are single
 * letters that GenericDAL stores as one-character text. Document numbers and dates are nullable,
 * so a NULL column reads back as null and not as 0 or the minimum date.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_ingressante")]
    public class Ingressante
    {
        [Column("id_ingressante")]
        public int Id { get; set; }
        public char Tipo { get; set; }
        public string Nome { get; set; }
        public string CPF { get; set; }
        public char Estrangeiro { get; set; }
        public int IdEmpresa { get; set; }
        public int? PassaporteNumero { get; set; }
        public DateTime? PassaporteDataEmissao { get; set; }
        public DateTime? PassaporteDataValidade { get; set; }
        public int? CTPSNumero { get; set; }
        public string CTPSSerie { get; set; }
        public int? ASONumero { get; set; }
        public DateTime? ASODataEmissao { get; set; }
        public DateTime? ASODataValidade { get; set; }
        public int? NR33Numero { get; set; }
        public DateTime? NR33DataEmissao { get; set; }
        public DateTime? NR33DataValidade { get; set; }
        /// <summary>
        /// Site-relative paths of the uploaded files; the tests expect each file to be named after
        /// the row's Id.
        /// </summary>
        public string PathContrato { get; set; }
        public string PathQualificacaoCivil { get; set; }
    }
}

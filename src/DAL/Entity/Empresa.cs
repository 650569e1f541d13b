/*
 * Row of the empresa table: Id is read from id_empresa, and GenericDAL maps every other property
 * to its snake_case column, such as razao_social.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity
{
    [Table("empresa")]
    public class Empresa
    {
        [Column("id_empresa")]
        public int Id { get; set; }
        public string Nome { get; set; }
        public string RazaoSocial { get; set; }
        public string CNPJ { get; set; }
        public string Responsavel { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public char Tipo { get; set; }
    }
}

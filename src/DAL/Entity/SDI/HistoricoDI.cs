/*
 * Row of sdi_historico_di: one dated text entry about a declaration, joined to it by
 * IdDeclaracaoIngresso and to the user who wrote it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.Entity.SDI
{
    [Table("sdi_historico_di")]
    public class HistoricoDI
    {
        [Column("id_historico_di")]
        public int Id { get; set; }
        public int IdDeclaracaoIngresso { get; set; }
        public string Descricao { get; set; }
        public DateTime Data { get; set; }
        public int IdUsuario { get; set; }
    }
}

/*
 * Wraps GenericDAL for HistoricoDI records. Every call builds a fresh GenericDAL and casts its
 * untyped result back to HistoricoDI where needed. Any exception is rethrown unchanged, so callers
 * see the data layer's errors directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity.SDI;
using DAL.Persistence;

namespace Site.Controllers
{
    public class HistoricoDICtrl
    {
        public HistoricoDI ObterPorId(int IdHistoricoDI)
        {
            try
            {
                return (HistoricoDI)new GenericDAL().ObterPorId(typeof(HistoricoDI), IdHistoricoDI);
            }
            catch
            {
                // A bare throw keeps the original stack trace intact.
                throw;
            }
        }

        public IList ListarTodos()
        {
            try
            {
                return new GenericDAL().ListarTodos(typeof(HistoricoDI), "Descricao");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(HistoricoDI Dados)
        {
            try
            {
                // An Id of 0 marks a record not yet stored, so it is created; any other Id is
                // passed to Atualizar.
                if (Dados.Id == 0)
                    return new GenericDAL().Criar(Dados);
                else
                    return new GenericDAL().Atualizar(Dados);
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(HistoricoDI Dados)
        {
            try
            {
                return new GenericDAL().Excluir(Dados);
            }
            catch
            {
                throw;
            }
        }

    }
}

/*
 * Passes TipoDocumento lookup, listing, saving and deleting through a new GenericDAL on each call,
 * keeping no state between calls; the listing is sorted by Descricao.
 */
using DAL.Entity;
using DAL.Persistence;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Site.Controllers
{
    public class TipoDocumentoCtrl
    {
        public TipoDocumento ObterPorId(int IdTipoDocumento)
        {
            try
            {
                return (TipoDocumento)new GenericDAL().ObterPorId(typeof(TipoDocumento), IdTipoDocumento);
            }
            catch
            {
                throw;
            }
        }

        public IList ListarTodos()
        {
            try
            {
                return new GenericDAL().ListarTodos(typeof(TipoDocumento), "Descricao");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(TipoDocumento Dados)
        {
            try
            {
                // An Id of 0 means the type has not been stored yet, so it is created; any nonzero
                // Id updates it. The returned bool is whatever the DAL reports.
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

        public bool Excluir(TipoDocumento Dados)
        {
            try
            {
                // The deletion result comes straight from GenericDAL; this layer runs no checks
                // before removing.
                return new GenericDAL().Excluir(Dados);
            }
            catch
            {
                throw;
            }
        }
    }
}

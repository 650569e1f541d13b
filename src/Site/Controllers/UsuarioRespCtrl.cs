/*
 * Manages UsuarioResp rows keyed by the IdUsuario and IdUsuarioResponsavel columns, using a fresh
 * GenericDAL for each call. Lookups filter either by IdUsuario alone or by both ids, and each id
 * is sent as a string along with its type. Gravar checks whether the pair already exists and then
 * chooses Criar or Atualizar. Exceptions from the data layer are rethrown as they are.
 */
using System.Collections.Generic;
using System.Web;
using DAL.Persistence;
using DAL.Entity.SDI;

namespace Site.Controllers
{
    public class UsuarioRespCtrl
    {
        public UsuarioResp ObterPorId(int IdUsuario, int IdUsuarioResponsavel)
        {
            try
            {
                return (UsuarioResp)new GenericDAL().ObterPorCriterio(typeof(UsuarioResp), "IdUsuario", typeof(int), IdUsuario.ToString(), "IdUsuarioResponsavel", typeof(int), IdUsuarioResponsavel.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Single-column overload of the lookup above, for when only the user id is known. It still
        /// returns one UsuarioResp, not a list.
        /// </summary>
        public UsuarioResp ObterPorId(int IdUsuario)
        {
            try
            {
                return (UsuarioResp)new GenericDAL().ObterPorCriterio(typeof(UsuarioResp), "IdUsuario", typeof(int), IdUsuario.ToString());
            }
            catch
            {
                throw;
            }
        }

        public System.Collections.IList ListarTodos()
        {
            try
            {
                return new GenericDAL().ListarTodos(typeof(UsuarioResp));
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(UsuarioResp Dados)
        {
            try
            {
                // The row found here only decides which branch runs. Dados is passed to Atualizar
                // exactly as the caller supplied it, with nothing copied over from the stored row.
                UsuarioResp Contato = this.ObterPorId(Dados.IdUsuario, Dados.IdUsuarioResponsavel);

                if (Contato == null)
                {
                    return new GenericDAL().Criar(Dados);
                }
                else
                {
                    return new GenericDAL().Atualizar(Dados);
                }
                
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(UsuarioResp Dados)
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

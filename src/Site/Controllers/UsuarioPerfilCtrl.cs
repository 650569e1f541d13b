/*
 * Manages UsuarioPerfil records linking a user and a profile through GenericDAL. Lookups go by id,
 * by user, or by the user and profile pair, and listings are either unfiltered or limited to one
 * profile. Saving first looks up the pair and updates the row it finds instead of creating
 * another.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity.SDI;
using DAL.Persistence;

namespace Site.Controllers
{
    public class UsuarioPerfilCtrl
    {
        public UsuarioPerfil ObterPorId(int IdUsuarioPerfil)
        {
            try
            {
                return (UsuarioPerfil)new GenericDAL().ObterPorId(typeof(UsuarioPerfil), IdUsuarioPerfil);
            }
            catch
            {
                throw;
            }
        }

        public UsuarioPerfil ObterPorUsuario(int IdUsuario)
        {
            try
            {
                // Integer criteria are passed as strings, with typeof(int) naming their type, to
                // fit the string-valued criterion argument of ObterPorCriterio.
                return (UsuarioPerfil)new GenericDAL().ObterPorCriterio(typeof(UsuarioPerfil), "IdUsuario", typeof(int), IdUsuario.ToString());
            }
            catch
            {
                throw;
            }

        }

        public UsuarioPerfil ObterPorUsuarioPerfil(int IdUsuario, int IdPerfil)
        {
            try
            {
                return (UsuarioPerfil)new GenericDAL().ObterPorCriterio(typeof(UsuarioPerfil), "IdUsuario", typeof(int), IdUsuario.ToString(), "IdPerfil", typeof(int), IdPerfil.ToString());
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
                return new GenericDAL().ListarTodos(typeof(UsuarioPerfil));
            }
            catch
            {
                throw;
            }
        }

        public IList ListarTodos(int IdPerfil)
        {
            try
            {
                // Filters on IdPerfil and also names the IdUsuario column as the trailing
                // argument.
                return new GenericDAL().ListarTodos(typeof(UsuarioPerfil), "IdPerfil", typeof(int), IdPerfil.ToString(), "IdUsuario");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(UsuarioPerfil Dados)
        {
            try
            {
                UsuarioPerfil caux = ObterPorUsuarioPerfil(Dados.IdUsuario, Dados.IdPerfil);

                if (caux == null)
                    return new GenericDAL().Criar(Dados);
                else
                {
                    // Copying the found Id makes Atualizar target the existing row, whatever Id
                    // the caller set. Example: Dados with Id 0, IdUsuario 5 and IdPerfil 2, while
                    // row 17 holds that pair, gets Id 17 and is updated.
                    Dados.Id = caux.Id;
                    return new GenericDAL().Atualizar(Dados);
                }
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(UsuarioPerfil Dados)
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

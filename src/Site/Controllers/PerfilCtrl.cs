/*
 * Wraps GenericDAL for Perfil records: one new GenericDAL per call, typed results cast to Perfil,
 * and exceptions rethrown untouched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity.SDI;
using DAL.Persistence;

namespace Site.Controllers
{
    public class PerfilCtrl
    {
        public Perfil ObterPorId(int IdPerfil)
        {
            try
            {
                return (Perfil)new GenericDAL().ObterPorId(typeof(Perfil), IdPerfil);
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
                // Names the Descricao column alongside the type, as each listing controller names
                // a column of its own.
                return new GenericDAL().ListarTodos(typeof(Perfil), "Descricao");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(Perfil Dados)
        {
            try
            {
                // Id 0 selects creation, and any nonzero Id is treated as existing. A caller that
                // sets an Id for a row that was never stored therefore reaches Atualizar, not
                // Criar.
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

        public bool Excluir(Perfil Dados)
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

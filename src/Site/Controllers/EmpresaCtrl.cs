/*
 * Wraps GenericDAL for Empresa records. Every call creates a fresh GenericDAL, passes it the
 * Empresa type or instance, and returns its result, cast where needed. Gravar and GravarComRetorno
 * choose between insert and update from the Id, so a new Empresa must arrive with Id 0. Exceptions
 * from the data layer reach the caller unchanged.
 */
using System.Collections.Generic;
using System.Web;
using DAL.Persistence;
using DAL.Entity;

namespace Site.Controllers
{
    public class EmpresaCtrl
    {
        public Empresa ObterPorId(int IdEmpresa)
        {
            try
            {
                return (Empresa)new GenericDAL().ObterPorId(typeof(Empresa), IdEmpresa);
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
                return new GenericDAL().ListarTodos(typeof(Empresa), "Nome");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(Empresa Dados)
        {
            try
            {
                // Id 0 marks a record that has not been stored yet. Any other value, including a
                // negative one, goes to Atualizar.
                if (Dados.Id == 0)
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

        public Empresa GravarComRetorno(Empresa Dados)
        {
            try
            {
                if (Dados.Id == 0)
                {
                    // Returns the object the data layer hands back, cast to Empresa, instead of a
                    // success flag, so the caller can read values assigned on insert.
                    return (Empresa)new GenericDAL().CriarComRetorno(Dados);
                }
                else
                {
                    return (Empresa)new GenericDAL().AtualizarComRetorno(Dados);
                }
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(Empresa Dados)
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

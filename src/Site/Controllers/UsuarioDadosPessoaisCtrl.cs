/*
 * Stores personal data records through GenericDAL. Unlike the other controllers, saving decides
 * between insert and update by querying for an existing record rather than by inspecting Dados.Id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity.SDI;
using DAL.Persistence;

namespace Site.Controllers
{
    public class UsuarioDadosPessoaisCtrl
    {
        public UsuarioDadosPessoais ObterPorId(int IdUsuarioDadosPessoais)
        {
            try
            {
                return (UsuarioDadosPessoais)new GenericDAL().ObterPorId(typeof(UsuarioDadosPessoais), IdUsuarioDadosPessoais);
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
                return new GenericDAL().ListarTodos(typeof(UsuarioDadosPessoais), "Nome");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(UsuarioDadosPessoais Dados)
        {
            try
            {
                // The lookup uses Dados.IdUsuario as the record id. A record is updated when one
                // exists with an Id equal to that user id, and created otherwise. Example:
                // IdUsuario 42 with no record 42 leads to Criar; a second save for 42 leads to
                // Atualizar.
                UsuarioDadosPessoais vDadosPessoais = ObterPorId(Dados.IdUsuario);

                if (vDadosPessoais == null)
                    return new GenericDAL().Criar(Dados);
                else
                    return new GenericDAL().Atualizar(Dados);
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(UsuarioDadosPessoais Dados)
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

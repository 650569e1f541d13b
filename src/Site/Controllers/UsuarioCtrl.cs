/*
 * Gives the site access to Usuario records through GenericDAL, including a lookup that matches
 * login and password together. Each method opens a new GenericDAL, casts the untyped result back
 * to Usuario and rethrows failures unchanged. Saving chooses create or update from Id, and either
 * reports success as a flag or returns the stored entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity;
using DAL.Persistence;

namespace Site.Controllers
{
    public class UsuarioCtrl
    {
        public Usuario ObterPorId(int IdUsuario)
        {
            try
            {
                return (Usuario)new GenericDAL().ObterPorId(typeof(Usuario), IdUsuario);
            }
            catch
            {
                throw;
            }
        }

        public Usuario ObterPorLogin(string Login)
        {
            try
            {
                return (Usuario)new GenericDAL().ObterPorCriterio(typeof(Usuario), "Login", typeof(String), Login);
            }
            catch
            {
                throw;
            }
        }

        public Usuario ObterPorLoginSenha(string Login, string Senha)
        {
            try
            {
                // Passes two criteria in sequence, each as a column name, type and value triple.
                // Both Login and Senha take part in the match, and the password reaches the data
                // layer exactly as the caller gave it.
                return (Usuario)new GenericDAL().ObterPorCriterio(typeof(Usuario), "Login", typeof(String), Login, "Senha", typeof(String), Senha);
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
                // The listing names the Login column.
                return new GenericDAL().ListarTodos(typeof(Usuario), "Login");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(Usuario Dados)
        {
            try
            {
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

        public Usuario GravarComRetorno(Usuario Dados)
        {
            try
            {
                // Uses the same Id 0 rule as Gravar. The returned object is cast to Usuario, so
                // any other type would throw InvalidCastException.
                if (Dados.Id == 0)
                    return (Usuario)new GenericDAL().CriarComRetorno(Dados);
                else
                    return (Usuario)new GenericDAL().AtualizarComRetorno(Dados);
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(Usuario Dados)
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

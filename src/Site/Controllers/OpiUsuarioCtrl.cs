/*
 * Reads and writes OpiUsuario rows, each tying an IdOpi string to an IdUsuario, through a new
 * GenericDAL per call. Gravar is an upsert: it first looks the pair up through ObterPorOpiUsuario,
 * then creates a row or updates the one it found. Because of this, repeated saves for the same
 * IdOpi and IdUsuario pair go to a single row. Errors from the data layer propagate unchanged.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DAL.Persistence;
using DAL.Entity.SDI;

namespace Site.Controllers
{
    public class OpiUsuarioCtrl
    {

        public OpiUsuario ObterPorId(int IdOpiUsuario)
        {
            try
            {
                return (OpiUsuario)new GenericDAL().ObterPorId(typeof(OpiUsuario), IdOpiUsuario);
            }
            catch
            {
                throw;
            }
        }

        public OpiUsuario ObterPorOpiUsuario(String IdOpi, int IdUsuario)
        {
            try
            {
                // Matches on two columns at once. The integer user id is passed as text, together
                // with its declared type, typeof(int), so both criteria travel in the same name,
                // type, value shape.
                return (OpiUsuario)new GenericDAL().ObterPorCriterio(typeof(OpiUsuario), "IdOpi", typeof(String), IdOpi, "IdUsuario", typeof(int), IdUsuario.ToString());
            }
            catch
            {
                throw;
            }
        }

        public System.Collections.IList ListarPorIdUsuario(int IdUsuario)
        {
            try
            {
                return new GenericDAL().ListarTodos(typeof(OpiUsuario), "IdUsuario", IdUsuario);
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
                return new GenericDAL().ListarTodos(typeof(OpiUsuario));
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(OpiUsuario Dados)
        {
            try
            {
                // The lookup must run before the write, because its result alone decides between
                // Criar and Atualizar.
                OpiUsuario vOpiUsu = this.ObterPorOpiUsuario(Dados.IdOpi, Dados.IdUsuario);

                if (vOpiUsu == null)
                {
                    return new GenericDAL().Criar(Dados);
                }
                else
                {
                    // Copies the stored row's Id into the caller's object so Atualizar targets the
                    // existing row. As a side effect, the Dados instance passed in keeps this Id
                    // after the call returns.
                    Dados.Id = vOpiUsu.Id;
                    return new GenericDAL().Atualizar(Dados);
                }
                
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(OpiUsuario Dados)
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

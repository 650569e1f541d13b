/*
 * Gives access to Ingressante records, in the same shape as the other controllers. Each call uses
 * a fresh GenericDAL, offers lookups by id or by a single string column, and saves by choosing
 * create or update from Id. Exceptions are rethrown unchanged, so a failed query reaches the
 * caller exactly as the data layer raised it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using DAL.Entity.SDI;
using DAL.Persistence;

namespace Site.Controllers
{
    public class IngressanteCtrl
    {
        public Ingressante ObterPorId(int IdIngressante)
        {
            try
            {
                return (Ingressante)new GenericDAL().ObterPorId(typeof(Ingressante), IdIngressante);
            }
            catch
            {
                throw;
            }
        }

        public Ingressante ObterPorNome(string Nome)
        {
            try
            {
                // Passes one criterion as a column name, its type and its value, then casts the
                // result to a single Ingressante.
                return (Ingressante)new GenericDAL().ObterPorCriterio(typeof(Ingressante), "Nome", typeof(String), Nome);
            }
            catch
            {
                throw;
            }
        }

        public Ingressante ObterPorCPF(string CPF)
        {
            try
            {
                // Same single-criterion lookup as by name, keyed on the CPF column instead.
                return (Ingressante)new GenericDAL().ObterPorCriterio(typeof(Ingressante), "CPF", typeof(String), CPF);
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
                return new GenericDAL().ListarTodos(typeof(Ingressante), "Nome");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(Ingressante Dados)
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

        /// <summary>
        /// Works like Gravar, but returns the object GenericDAL hands back instead of a flag. That
        /// object is cast to Ingressante, so any other type would throw InvalidCastException.
        /// </summary>
        public Ingressante GravarComRetorno(Ingressante Dados)
        {
            try
            {
                if (Dados.Id == 0)
                    return (Ingressante)new GenericDAL().CriarComRetorno(Dados);
                else
                    return (Ingressante)new GenericDAL().AtualizarComRetorno(Dados);
            }
            catch
            {
                throw;
            }
        }

        public bool Excluir(Ingressante Dados)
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

/*
 * Wraps GenericDAL for declaration entities: lookup by id, listing, saving, saving with the stored
 * object returned, deleting, and checking whether an entrant already has an overlapping
 * declaration. Each method builds its own GenericDAL, so the class keeps no state and its calls
 * need no set order.
 */
using DAL.Persistence;
using DAL.Entity.SDI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Site.Controllers
{
    public class DeclaracaoIngressoCtrl
    {
        public DeclaracaoIngresso ObterPorId(int IdDeclaracaoIngresso)
        {
            try
            {
                return (DeclaracaoIngresso)new GenericDAL().ObterPorId(typeof(DeclaracaoIngresso), IdDeclaracaoIngresso);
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
                // Ordered by "Id".
                return new GenericDAL().ListarTodos(typeof(DeclaracaoIngresso), "Id");
            }
            catch
            {
                throw;
            }
        }

        public bool Gravar(DeclaracaoIngresso Dados)
        {
            try
            {
                // An Id of 0 marks an entity not yet stored, so it is created; any other Id
                // updates the existing record.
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

        public DeclaracaoIngresso GravarComRetorno(DeclaracaoIngresso Dados)
        {
            try
            {
                // Makes the same Id-0 choice as Gravar, but returns the object the DAL gives back,
                // cast to DeclaracaoIngresso, instead of a success flag.
                if (Dados.Id == 0)
                    return (DeclaracaoIngresso)new GenericDAL().CriarComRetorno(Dados);
                else
                    return (DeclaracaoIngresso)new GenericDAL().AtualizarComRetorno(Dados);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// True when the entrant has a declaration whose period overlaps the given one and that
        /// has not reached the final approval (state 4).
        /// </summary>
        public bool IngressanteRegistrado(int IdIngressante, DateTime DataInicial, DateTime DataFinal)
        {
            // Fetches only this entrant's declarations, filtered on IdIngressante, and scans them
            // in memory; an entrant with none gets false.
            foreach (DeclaracaoIngresso Declaracao in new GenericDAL().ListarTodos(typeof(DeclaracaoIngresso), "IdIngressante", IdIngressante))
            {
                // This is an inclusive overlap test: two periods meet when each starts no later
                // than the other ends. For example, existing days 1–10 against requested days
                // 10–20 gives 1 ≤ 20 and 10 ≥ 10, so true; requested days 11–20 fails because 10 ≥
                // 11 is false.
                if (Declaracao.Estado != 4 && Declaracao.DataInicial <= DataFinal && Declaracao.DataFinal >= DataInicial)
                    return true;
            }
            return false;
        }

        public bool Excluir(DeclaracaoIngresso Dados)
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

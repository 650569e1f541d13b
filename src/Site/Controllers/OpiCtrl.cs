/*
 * Gives read-only access to Opi records through a fresh GenericDAL per call: lookup by key and a
 * full list sorted by Embarcacao.
 */
using DAL.Persistence;
using DAL.Entity;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Site.Controllers
{
    public class OpiCtrl
    {
        public Opi ObterPorId(string IdOpi)
        {
            try
            {
                // The key here is a string, unlike the int ids used by the other controllers.
                return (Opi)new GenericDAL().ObterPorId(typeof(Opi), IdOpi);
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
                return new GenericDAL().ListarTodos(typeof(Opi), "Embarcacao");
            }
            catch
            {
                throw;
            }
        }
    }
}

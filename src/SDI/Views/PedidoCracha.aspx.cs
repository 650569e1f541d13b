/*
 * Fills a badge-request page from two session entries. It shows the same person, company and
 * vessel data twice, once in the Portuguese-labelled controls and once in the English-labelled
 * ones. Any failure while reading the session or looking up the company becomes a browser alert
 * that closes the window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Site.Controllers;
using DAL.Entity.SDI;
using System.Web.UI.HtmlControls;

namespace SDI.Views
{
    public class PedidoCracha : System.Web.UI.Page
    {
        protected HtmlForm form;
        protected Label lblNome;
        protected Label lblCpf;
        protected Label lblEmpresa;
        protected Label lblEmbarcacao;
        protected Label lblName;
        protected Label lblPassport;
        protected Label lblCompany;
        protected Label lblShip;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Ingressante i = (Ingressante)Session["Ingressante"];
                lblNome.Text = i.Nome;
                lblCpf.Text = i.CPF;
                // An IdEmpresa of 0 means no company, so the label stays empty and no lookup is
                // made.
                lblEmpresa.Text = i.IdEmpresa != 0 ? new EmpresaCtrl().ObterPorId(i.IdEmpresa).Nome : string.Empty;
                lblEmbarcacao.Text = Session["Embarcacao"].ToString();

                lblName.Text = i.Nome;
                lblPassport.Text = i.PassaporteNumero.ToString();
                // Copies the company name resolved above, so this line must stay after the
                // Portuguese block to avoid a second lookup.
                lblCompany.Text = lblEmpresa.Text;
                lblShip.Text = Session["Embarcacao"].ToString();
            }
            catch
            {
                // A missing Ingressante session entry also ends up here: the cast yields null and
                // the first member access throws.
                Alerta();
            }
        }

        protected void Alerta()
        {
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "redirect", "alert('Ops! Algo deu errado. Por favor, tente novamente.'); self.close();", true);
        }
    }
}

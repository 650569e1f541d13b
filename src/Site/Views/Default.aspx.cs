/*
 * Code-behind for a page that adds no logic of its own at load time.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Site.Controllers;
using SDI.Views;

namespace Site.Views
{
    public class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}

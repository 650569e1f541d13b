using System;
using System.Web;
using System.Web.UI;

namespace Site.Controllers
{
    public static class ResponseHelper
    {
        /// <summary>
        /// With a target other than _self the url opens through window.open, registered as a
        /// startup script of the current page; otherwise it is a plain redirect.
        /// </summary>
        public static void Redirect(HttpResponse Response, string Url, string Target, string WindowFeatures)
        {
            if (String.IsNullOrEmpty(Target) || Target.Equals("_self", StringComparison.OrdinalIgnoreCase))
            {
                Response.Redirect(Url);
            }
            else
            {
                Page page = (Page)HttpContext.Current.Handler;
                string script = String.Format("window.open('{0}', '{1}', '{2}');", HttpUtility.JavaScriptStringEncode(page.ResolveClientUrl(Url)), HttpUtility.JavaScriptStringEncode(Target), HttpUtility.JavaScriptStringEncode(WindowFeatures));
                ScriptManager.RegisterStartupScript(page, typeof(Page), "Redirect", script, true);
            }
        }
    }
}

namespace Site.Template
{
    public partial class Layout
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
        protected global::System.Web.UI.HtmlControls.HtmlForm formulario;
        protected global::System.Web.UI.WebControls.Button btnDisableEnter;
        protected global::System.Web.UI.UpdateProgress upLoader;
        protected global::System.Web.UI.WebControls.Image imgLogoJalvitra;
        protected global::System.Web.UI.WebControls.Literal literalData;
        protected global::System.Web.UI.WebControls.Label lblNomeUsuario;
        protected global::System.Web.UI.WebControls.Label lblVersao;
        protected global::System.Web.UI.WebControls.LinkButton lnkInicio;
        protected global::System.Web.UI.WebControls.ImageButton btnInicio;
        protected global::System.Web.UI.WebControls.LinkButton lnkLogout;
        protected global::System.Web.UI.WebControls.ImageButton btnLogout;
        protected global::System.Web.UI.WebControls.Menu menuPrincipal;
        protected global::System.Web.UI.ScriptManager SM;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder content;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder body;
    }
}

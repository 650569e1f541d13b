// Stand-in for AjaxControlToolkit's ModalPopupExtender, which NuGet does not serve here.
// Only what the pages use: on a request where Show() was called, the PopupControlID panel is
// shown centred over a shaded page; on any other request it stays hidden. TargetControlID names
// the control the popup belongs to, as in the markup of the real toolkit.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        public string TargetControlID { get; set; }
        public string PopupControlID { get; set; }
        public string BackgroundCssClass { get; set; }

        protected bool Exibir { get; set; }

        public void Show()
        {
            Exibir = true;
        }

        public void Hide()
        {
            Exibir = false;
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            WebControl popup = (WebControl)NamingContainer.FindControl(PopupControlID);
            if (Exibir)
            {
                popup.Style["display"] = "block";
                popup.Style["position"] = "fixed";
                popup.Style["top"] = "50%";
                popup.Style["left"] = "50%";
                popup.Style["transform"] = "translate(-50%, -50%)";
                popup.Style["z-index"] = "10001";
            }
            else
            {
                popup.Style["display"] = "none";
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Exibir)
            {
                writer.Write("<div class=\"" + BackgroundCssClass + "\" style=\"position:fixed;top:0;left:0;width:100%;height:100%;z-index:10000\"></div>");
            }
        }
    }
}

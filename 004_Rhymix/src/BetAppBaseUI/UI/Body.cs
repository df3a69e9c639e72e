/*
 * Renders the page's <body> element as a Div with tag "body" and forwards onLoad, onUnload and
 * onResize to JsUtils. Render registers the gathered on-submit script, copies the page events onto
 * the tag and then lets Div write it. RenderContents appends ending HTML after the children.
 */
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI {
  public class Body : Div {

    public string onLoad { set { JsUtils.OnLoad(value); } }
    public string onUnload { set { JsUtils.OnUnload(value); } }
    public string onResize { set { JsUtils.CurrentEvents.Add("onresize", JsPriority.Normal, value); } }

    public Body() {
      tag = "body";
    }

    protected override void Render(HtmlTextWriter w) {

      if (!JsUtils.preserveOnSubmitEvents) {
        string onSubmitEvents = JsUtils.PopulateOnSubmitEvents();
        if (onSubmitEvents != null)
          Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "jsonsubmit", onSubmitEvents);
      }

      // This must run before base.Render, which writes the start tag with these attributes.
      var evs = JsUtils.PopulatePageEvents();
      if (evs != null) foreach (var ev in evs.Events)
          setAtt(ev, evs.GetEventCode(ev));

      base.Render(w);
    }

    protected override void RenderContents(HtmlTextWriter w) {
      base.RenderContents(w);
      w.Write(RenderUtils.PopulateEndingHtmlCode());
    }

  }

}

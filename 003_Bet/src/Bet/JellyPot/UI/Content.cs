/*
 * Supplies content for a region of a master layout. It registers itself with MastersUtils during
 * init and, before rendering, has MastersUtils check the registered contents.
 */
using System;
using System.Web.UI;
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public class Content : Control, IContentControl
  {
    public string forRegion { get; set; }

    protected override void OnInit(EventArgs e)
    {
      MastersUtils.RegisterContent(this);
    }
    protected override void Render(HtmlTextWriter w)
    {
      MastersUtils.CheckContents();
      base.Render(w);
    }
  }
}

/*
 * Marks a place in a master layout that receives content. It registers itself during init, and
 * PlaceContent replaces any existing children with the given Content.
 */
using System;
using System.Web.UI;

using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public class Region : Control
  {
    protected override void OnInit(EventArgs e)
    {
      // A region without an id is rejected before registration.
      if (ID == null)
        throw new CmsException("Control Region musí mít zadán atribut *id*.");
      MastersUtils.RegisterRegion(this);
    }

    internal void PlaceContent(Content c)
    {
      Controls.Clear();
      Controls.Add(c);
    }
  }
}

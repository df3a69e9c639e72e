/*
 * Base for items that render one text value held in _text. Render skips the whole element when
 * _text is null or empty, unless the element is self-closing. span is the default tag, used when
 * attributes exist but no tag is set.
 */
using System.Web.UI;


namespace Bet.JellyPot.UI
{
  [ParseChildren(true)]
  public abstract class BaseItem : BaseContainerable, IContainerable
  {
    protected string _text;
    public BaseItem() : base()
    {
      _defaultTag = "span";
    }

    protected override void Render(HtmlTextWriter w)
    {
      if ((_text != null && _text != "") || _selfClosing)
        base.Render(w);
    }

    protected override void RenderContents(HtmlTextWriter w)
    {
      w.Write(_text);
    }
  }
}

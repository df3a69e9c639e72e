/*
 * Top menu container, rendered as a span, that writes its visible child controls in order with
 * separators between them. An fMenuSeparator child writes nothing itself but starts a new group,
 * marked before the next visible item by separatorSize non-breaking spaces and "|| ". Items within
 * a group are split by " | ", and either neighbour can suppress that through separatorAfter or
 * separatorBefore. Literal text and hidden children are skipped.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Ovladač pro zobrazení horního menu programu.
    /// </summary>
    public class fMenu : Div
    {
        protected int _separatorSize;
        protected bool _firstSeparator;
        public int separatorSize { get { return _separatorSize; } set { _separatorSize = value; } }
        public bool firstSeparator { get { return _firstSeparator; } set { _firstSeparator = value; } }

        public fMenu()
            : base()
        {
            _separatorSize = 4;
            _firstSeparator = true;
            _defaultTag = "span";
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            bool addSeparator = _firstSeparator;
            bool hasSeparator = false;
            bool hasSeparator2 = true;
            foreach (System.Web.UI.Control control in Controls)
            {
                if (control is fMenuSeparator)
                {
                    // A group mark is queued only if an item was written since the last mark or
                    // firstSeparator is set. With firstSeparator false, two separators in a row
                    // give a single mark.
                    addSeparator = hasSeparator || _firstSeparator;
                    continue;
                }

                if (control is LiteralControl) continue;
                if (!control.Visible) continue;
                if (addSeparator)
                {
                    w.Write(Strings.Repeat("&nbsp;", _separatorSize));
                    w.Write("|| ");
                    addSeparator = false;
                    // Clearing hasSeparator stops a " | " from following the group mark.
                    hasSeparator = false;
                }
                if (control is fMenuIItem && !(control as fMenuIItem).separatorBefore)
                {
                    hasSeparator2 = false;
                }
                // This needs an earlier item in the group, and neither side may have turned its
                // separator off.
                if (hasSeparator && hasSeparator2)
                {
                    w.Write(" | ");
                }
                control.RenderControl(w);
                hasSeparator2 = true;
                if (control is fMenuIItem && !(control as fMenuIItem).separatorAfter)
                {
                    hasSeparator2 = false;
                }
                hasSeparator = true;
            }
        }
    }
}

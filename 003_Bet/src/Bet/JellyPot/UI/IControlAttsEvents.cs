/*
 * Settable client-side event attributes for a control, one string per click, mouse and keyboard
 * event, such as the script for onclick.
 */
namespace Bet.JellyPot.UI
{
    public interface IControlAttsEvents
    {
        string onclick { get; set; }
        string ondblclick { get; set; }
        string onkeydown { get; set; }
        string onkeypress { get; set; }
        string onkeyup { get; set; }
        string onmousedown { get; set; }
        string onmousemove { get; set; }
        string onmouseout { get; set; }
        string onmouseover { get; set; }
        string onmouseup { get; set; }
    }
}

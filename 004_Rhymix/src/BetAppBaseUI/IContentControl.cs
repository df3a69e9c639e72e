namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro ovládací prvek s obsahem vkládaným do master stránky (viz ControlUtils.AspContainer).</summary>
    public interface IContentControl
    {
    } //IContentControl
}

namespace Bet.JellyPot.UI
{
    using Bet.AppBase.UI;

    /// <summary>
    /// Implementers supply a key string and a JsValue from GetJsValue.
    /// </summary>
    public interface IJsonControl
    {
        string key { get; }
        JsValue GetJsValue();
    }
}

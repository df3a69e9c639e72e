using System.Web.UI;

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro JavaScriptovou knihovnu.</summary>
    public interface IJsLibrary
    {
        /// <summary>Cesta na server.</summary>
        string path { get; }

        /// <summary>Závislosti na JS knihovnách.</summary>
        IJsLibrary[] depends { get; }

        /// <summary>Definuje, zda se má method Register volat i z objektu JsFileUtils.Register.</summary>
        bool alterVerse { get; }

        /// <summary>CSS soubory, které se vloží včetně s JS souborem.</summary>
        ICssFile[] cssFiles { get; }

        /// <summary>Vloží do stránky JavaScriptovou knihovnu a vše co k ní patří (pokud to již nebylo provedeno další závislostí).</summary>
        void Register();

    } //IJsLibrary
}

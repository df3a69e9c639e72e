using System;

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro odkaz na CSS soubor.</summary>
    public interface ICssFile : IComparable, ICssObject
    {
        /// <summary>Cesta na server.</summary>
        string path { get; }

        /// <summary>Cílové zařízení.</summary>
        string media { get; }

        /// <summary>Definuje, zda se má method Render volat i z objektu CssFileUtils.Render.</summary>
        bool alterVerse { get; }
    } //ICssFile
}

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro objekt, který umí zpracovat CSS kód.</summary>
    public interface ICssCode : ICssObject
    {
        /// <summary>Cílové zařízení.</summary>
        string media { get; }

        /// <summary>Kód.</summary>
        string content { get;  }

    } //ICssCode
}

namespace Bet.AppBase.UI
{
    /// <summary>Společné rozhraní pro CSS objekty registrované na stránku (ICssFile, ICssCode).</summary>
    public interface ICssObject
    {
    } //ICssObject
}

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro ovládací prvek, který načítá master stránku (viz ControlUtils.AspContainer).</summary>
    public interface IMasterControl
    {
    } //IMasterControl
}

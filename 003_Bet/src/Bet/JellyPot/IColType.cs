namespace Bet.JellyPot
{
    /// <summary>
    /// Výsledek rozboru jména kolekce (Collection.ParseName): typ kolekce, nebo kolekce odkazovaná referencí.
    /// </summary>
    public interface IColType
    {
    }
}

namespace Bet.JellyPot
{
    /// <summary>
    /// Výsledek rozboru cesty proměnné (Variable.GetType): typ proměnné, reference, složené pole, systémová proměnná ...
    /// </summary>
    public interface IVarType
    {
    }
}

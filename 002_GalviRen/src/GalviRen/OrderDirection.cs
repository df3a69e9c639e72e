namespace GalviRen
{
    /// <summary>
    /// Směr třídění; hodnota násobí výsledek porovnání
    /// </summary>
    public enum OrderDirection
    {
        // pořadí deklarací: ToString() vrací u aliasů Asc a Desc, jak je čte Order.Get
        Ascending = 1,
        Asc = Ascending,
        Desc = -1,
        Descending = Desc
    }
}

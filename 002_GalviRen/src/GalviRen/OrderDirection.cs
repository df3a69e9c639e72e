namespace GalviRen
{
    /// <summary>
    /// Směr třídění; hodnota násobí výsledek porovnání
    /// </summary>
    public enum OrderDirection
    {
        Asc = 1,
        Desc = -1,
        Ascending = Asc,
        Descending = Desc
    }
}

namespace GalviRen
{
    /// <summary>
    /// Oddělovač složek cesty
    /// </summary>
    public enum PathSeparator
    {
        Slash,
        Backslash
    }
}

namespace GalviRen
{
    /// <summary>
    /// Jak často log soubor mění jméno
    /// </summary>
    public enum LogRotation
    {
        NoRotation,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}

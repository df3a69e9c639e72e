namespace GalviRen
{
    /// <summary>
    /// Položka číselníku
    /// </summary>
    public interface ICiselnikItem
    {
        int id { get; }
        string nazev { get; }
        bool isValid { get; }
    }
}

namespace GalviRen
{
    /// <summary>
    /// Číselník: kolekce položek indexovaná jejich id
    /// </summary>
    public interface ICiselnikBase<TItem> : ICol<TItem>
    {
        int Add(TItem item);
    }
}

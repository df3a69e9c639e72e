using System.Collections;

namespace GalviRen
{
    /// <summary>
    /// Kolekce s indexovaným přístupem jen pro čtení
    /// </summary>
    public interface ICol : IEnumerable
    {
        int Count { get; }
        object this[int idx] { get; }
    }
}

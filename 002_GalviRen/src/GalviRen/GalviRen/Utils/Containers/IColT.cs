using System.Collections.Generic;

namespace GalviRen
{
    /// <summary>
    /// Typovaná kolekce s indexovaným přístupem jen pro čtení
    /// </summary>
    public interface ICol<T> : ICol, IEnumerable<T>
    {
        new T this[int idx] { get; }
    }
}

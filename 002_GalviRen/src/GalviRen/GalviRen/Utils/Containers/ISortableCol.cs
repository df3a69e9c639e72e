namespace GalviRen
{
    /// <summary>
    /// Volá se, když třídění kolekce selže
    /// </summary>
    public delegate void BadOrderDelegate(SortException e);

    /// <summary>
    /// Kolekce, kterou lze třídit podle Order
    /// </summary>
    public interface ISortableCol<T> : ICol<T>
    {
        void Sort(Order order);
        void Sort(Order order, BadOrderDelegate d);
        void Sort(string order, BadOrderDelegate d);
    }
}

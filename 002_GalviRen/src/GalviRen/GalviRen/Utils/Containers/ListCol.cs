/*
 * Sorts collections indirectly by comparing positions rather than elements. Each comparer
 * implements IComparer<int>: it looks up the items at two indices in its source, compares them,
 * and breaks ties by index. The Order-driven comparers read each sort field from the item with
 * Intro.PropertyObject and cache the value per index and field. The file also provides index-based
 * enumerators over ICol, a List<T>-backed base collection, and a sortable variant whose Sort
 * methods run SortInner and then the AfterSort hook.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace GalviRen
{
    #region comparers
    /// <summary>
    /// Compares element indices and also reports the Order it sorts by.
    /// </summary>
    public interface IIndexComparer : IComparer<int>
    {
        Order order { get; }
    }

    /// <summary>
    /// IndexComparer pracujici s Array
    /// </summary>
    internal class ArrayComparer : IComparer<int>, IIndexComparer
    {
        Comparer c;
        Array src;
        /// <summary>
        /// Caches field values keyed by idx * 100 + ordIdx, so an item's non-null property is read
        /// once per sort field rather than on every comparison.
        /// </summary>
        Hashtable h;
        public Order order { get; private set; }

        public ArrayComparer(Array src, Order order)
        {
            this.order = order;
            this.src = src;
            c = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            h = new Hashtable();
        }

        /// <summary>
        /// Walks the sort fields in order and stops at the first that differs. Each result is
        /// multiplied by the field's direction cast to int, so a negative direction value reverses
        /// it. Example: with fields name then date and two equal names, the dates decide.
        /// </summary>
        public int Compare(int idx1, int idx2)
        {
            int r = 0;

            for (int idx = 0; idx < order.Count; idx++)
            {
                r = c.Compare(GetValue(idx1, idx), GetValue(idx2, idx)) * (int)order[idx].direction;
                if (r != 0)
                    break;
            }

            // Comparing the indices themselves means two distinct positions never compare equal,
            // giving one deterministic result.
            if (r == 0) // if fields are same value then temporally stable sorting
                r = c.Compare(idx1, idx2);

            return r;
        }
        protected object GetValue(int idx, int ordIdx)
        {
            // Example: item 3, sort field 1 uses key 301.
            object o = h[idx * 100 + ordIdx];
            if (o == null)
            {
                // Unlike the ArrayList, ICol and List<T> comparers, an IntroException here
                // propagates unwrapped.
                o = Intro.PropertyObject(order[ordIdx].fieldName, src.GetValue(idx));
                h[idx * 100 + ordIdx] = o;
            }
            return o;
        }
    }
    /// <summary>
    /// IndexComparer pracujici s ArrayList
    /// </summary>
    internal class ArrayListComparer : IComparer<int>, IIndexComparer
    {
        Comparer c;
        ArrayList src;
        Hashtable h;
        public Order order { get; private set; }

        public ArrayListComparer(ArrayList src, Order order)
        {
            this.order = order;
            this.src = src;
            c = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            h = new Hashtable();
        }

        /// <summary>
        /// Same field-by-field comparison and index tie-break as ArrayComparer, over an ArrayList.
        /// </summary>
        public int Compare(int idx1, int idx2)
        {
            int r = 0;

            for (int idx = 0; idx < order.Count; idx++)
            {
                r = c.Compare(GetValue(idx1, idx), GetValue(idx2, idx)) * (int)order[idx].direction;
                if (r != 0)
                    break;
            }

            if (r == 0) // if fields are same value then temporally stable sorting
                r = c.Compare(idx1, idx2);

            return r;
        }
        protected object GetValue(int idx, int ordIdx)
        {
            object o = h[idx * 100 + ordIdx];
            if (o == null)
            {
                try
                {
                    o = Intro.PropertyObject(order[ordIdx].fieldName, src[idx]);
                }
                catch (IntroException ie)
                {
                    // Rewraps the failure so the message names the sort field: ie.Message fills
                    // {0} and the field name fills {1}.
                    throw new IntroException("Sort field {1} is unvalid. ({0})", ie.Message, order[ordIdx].fieldName);
                }
                h[idx * 100 + ordIdx] = o;
            }
            return o;
        }
    }

    /// <summary>
    /// IndexComparer pracujici s ICol
    /// </summary>
    internal class ColComparer : IComparer<int>, IIndexComparer
    {
        Comparer c;
        ICol src;
        Hashtable h;
        public Order order { get; private set; }

        public ColComparer(ICol src, Order order)
        {
            this.order = order;
            this.src = src;
            c = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            h = new Hashtable();
        }

        /// <summary>
        /// Same field-by-field comparison and index tie-break as ArrayComparer, over items read
        /// through the ICol indexer.
        /// </summary>
        public int Compare(int idx1, int idx2)
        {
            int r = 0;

            for (int idx = 0; idx < order.Count; idx++)
            {
                r = c.Compare(GetValue(idx1, idx), GetValue(idx2, idx)) * (int)order[idx].direction;
                if (r != 0)
                    break;
            }

            if (r == 0) // if fields are same value then temporally stable sorting
                r = c.Compare(idx1, idx2);

            return r;
        }
        protected object GetValue(int idx, int ordIdx)
        {
            object o = h[idx * 100 + ordIdx];
            if (o == null)
            {
                try
                {
                    o = Intro.PropertyObject(order[ordIdx].fieldName, src[idx]);
                }
                catch (IntroException ie)
                {
                    throw new IntroException("Sort field {1} is unvalid. ({0})", ie.Message, order[ordIdx].fieldName);
                }
                h[idx * 100 + ordIdx] = o;
            }
            return o;
        }
    }
    #endregion

    #region Enumerator
    /// <summary>
    /// Enumerator pro všechny objekty odvozené od ICol
    /// </summary>
    public class ColEnumerator : System.Collections.IEnumerator
    {
        private int _idx;
        private ICol _col;
        #region IEnumerator Members

        /// <summary>
        /// _idx starts at -1, so the first MoveNext moves to 0; MoveNext returns false once _idx
        /// reaches Count, and Reset goes back to -1.
        /// </summary>
        public bool MoveNext()
        {
            _idx++;
            return (_idx < _col.Count);
        }

        public void Reset()
        {
            _idx = -1;
        }

        public object Current
        {
            get { return _col[_idx]; }
        }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerObject">Objekt, kterým se bude iterovat</param>
        public ColEnumerator(ICol innerObject)
        {
            _col = innerObject;
            _idx = -1;
        }
    }
    /// <summary>
    /// Enumerator pro všechny objekty odvozené od ICol
    /// </summary>
    public class ColTEnumerator<T> : System.Collections.Generic.IEnumerator<T>, System.Collections.IEnumerator
    {
        private int _idx;
        private ICol<T> _col;
        #region IEnumerator Members

        public bool MoveNext()
        {
            _idx++;
            return (_idx < _col.Count);
        }

        public void Reset()
        {
            _idx = -1;
        }

        public T Current
        {
            get { return _col[_idx]; }
        }
        /// <summary>
        /// The non-generic Current returns the typed Current as object.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// The enumerator holds no resources, so Dispose has nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerObject">Objekt, kterým se bude iterovat</param>
        public ColTEnumerator(ICol<T> innerObject)
        {
            _col = innerObject;
            _idx = -1;
        }
    }
    #endregion

    /// <summary>
    /// Base collection backed by _al, a List&lt;T&gt; created empty. Count, both indexers and both
    /// GetEnumerator implementations read straight from it, so subclasses fill _al themselves.
    /// </summary>
    [Serializable]
    public abstract class IACol<T> : ICol<T>
    {
        protected List<T> _al;
        #region Constructors
        protected IACol()
        {
            _al = new List<T>();
        }
        #endregion
        #region ICol Members

        public virtual int Count
        {
            get { return _al.Count; }
        }

        public virtual T this[int idx]
        {
            get { return _al[idx]; }
        }
        object ICol.this[int idx]
        {
            get { return _al[idx]; }
        }
        #endregion
        #region IEnumerable<T> Members

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            // Returns the List<T> enumerator, so changing _al during enumeration makes it throw
            // InvalidOperationException.
            return _al.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _al.GetEnumerator();
        }
        #endregion
    }

    /// <summary>
    /// Třída popisující kolekce, které se dají sortovat. Tyto kolekce musí mít
    /// </summary>
    [Serializable]
    public abstract class IAColSortable<T> : IACol<T>, ISortableCol<T>
    {
        /// <summary>
        /// AfterSort runs only after SortInner returns; an exception from SortInner skips it.
        /// </summary>
        public void Sort(Order order)
        {
            SortInner(order);
            AfterSort();
        }

        /// <summary>
        /// A SortException is handed to d instead of propagating, and AfterSort runs in either
        /// case; other exception types still propagate and skip AfterSort.
        /// </summary>
        public void Sort(Order order, BadOrderDelegate d)
        {
            try
            {
                SortInner(order);
            }
            catch (SortException se)
            {
                d(se);
            }
            AfterSort();
        }

        public void Sort(string order, BadOrderDelegate d)
        {
            try
            {
                SortInner(order);
            }
            catch (SortException se)
            {
                d(se);
            }
            AfterSort();
        }

        /// <summary>
        /// The default sort reorders _al through Permutation.Sort; subclasses may override it.
        /// </summary>
        protected virtual void SortInner(Order order)
        {
            Permutation.Sort(_al, order);
        }


        protected virtual void AfterSort()
        {
        }
    }
    #region IndexComparer
    /// <summary>
    /// Podporuje řazení složek ArrayListu, List<T> a dalších semisortable kolekcí directly
    /// </summary>
    public class IndexComparer<T> : IComparer<int>, IIndexComparer
    {
        protected IList<T> src;
        protected IComparer<T> comp;
        public Order order
        {
            // Builds a new Order from "index" on each read; Compare does not use it.
            get { return new Order("index"); }
        }

        public IndexComparer(IList<T> innerArray)
        {
            src = innerArray;
            comp = Comparer<T>.Default;
        }

        public IndexComparer(IList<T> innerArray, IComparer<T> c)
        {
            src = innerArray;
            comp = c;
        }

        /// <summary>
        /// Example: for src = [b, a, b], Compare(0, 2) finds equal items and returns
        /// 0.CompareTo(2), which is negative, so index 0 comes first.
        /// </summary>
        public int Compare(int i1, int i2)
        {
            T o1 = src[i1];
            T o2 = src[i2];
            int r = comp.Compare(o1, o2);
            if (r == 0)
                r = i1.CompareTo(i2);
            return r;
        }
    }

    /// <summary>
    /// Podporuje řazení složek ArrayListu, List<T> a dalších semisortable kolekcí directly
    /// </summary>
    public class IndexComparer : IComparer<int>, IIndexComparer
    {
        protected IList src;
        protected IComparer comp;
        public Order order
        {
            get { return new Order("index"); }
        }

        public IndexComparer(IList innerArray)
        {
            src = innerArray;
            // The non-generic version compares with a Comparer for the current culture, so string
            // order follows that culture's rules.
            comp = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
        }

        public IndexComparer(IList innerArray, IComparer c)
        {
            src = innerArray;
            comp = c;
        }

        public int Compare(int i1, int i2)
        {
            object o1 = src[i1];
            object o2 = src[i2];
            int r = comp.Compare(o1, o2);
            if (r == 0)
                r = i1.CompareTo(i2);
            return r;
        }
    }
    #endregion
    /// <summary>
    /// ListComparer
    /// </summary>
    internal class ListComparer<T> : IComparer<int>, IIndexComparer
    {
        Comparer c;
        List<T> src;
        Hashtable h;
        public Order order { get; private set; }

        public ListComparer(List<T> src, Order order)
        {
            this.order = order;
            this.src = src;
            c = new Comparer(System.Globalization.CultureInfo.CurrentCulture);
            h = new Hashtable();
        }

        /// <summary>
        /// Same field-by-field comparison, value caching and IntroException rewrapping as
        /// ArrayListComparer, over a List&lt;T&gt;.
        /// </summary>
        public int Compare(int idx1, int idx2)
        {
            int r = 0;

            for (int idx = 0; idx < order.Count; idx++)
            {
                r = c.Compare(GetValue(idx1, idx), GetValue(idx2, idx)) * (int)order[idx].direction;
                if (r != 0)
                    break;
            }

            if (r == 0) // if fields are same value then temporally stable sorting
                r = c.Compare(idx1, idx2);

            return r;
        }
        protected object GetValue(int idx, int ordIdx)
        {
            object o = h[idx * 100 + ordIdx];
            if (o == null)
            {
                try
                {
                    o = Intro.PropertyObject(order[ordIdx].fieldName, src[idx]);
                }
                catch (IntroException ie)
                {
                    throw new IntroException("Sort field {1} is unvalid. ({0})", ie.Message, order[ordIdx].fieldName);
                }
                h[idx * 100 + ordIdx] = o;
            }
            return o;
        }
    }
}

#undef NETCF
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace GalviRen
{
    #region class Ciselnik
    /// <summary>
    /// Abstractní třída pro všechny číselníky. Aby byl objekt serializovatelnej, musí odpovídat xsd
    /// <complexType name="ArrayOfOptionItem">
    /// <sequence>
    /// <element name="OptionItem" type="ns5:OptionItem" minOccurs="0" maxOccurs="unbounded" nillable="true" />
    /// </sequence>
    /// </complexType>
    /// (pojmenovací konvence je popsaná v interface ICiselnikBase[Item])
    /// </summary>
    [Serializable]
    public abstract class CiselnikBase<TCol, TItem> :
        ICiselnikBase<TItem>
        where TCol : ICiselnikBase<TItem>, new()
        where TItem : ICiselnikItem
    {
        #region protected data
        /// <summary>
        /// Items in insertion order; the index of each item is its position in this list.
        /// </summary>
        protected List<TItem> al;
        /// <summary>
        /// Maps item id to its position in al; Add keeps both in step, so ha[id] always points at
        /// that item.
        /// </summary>
        protected Dictionary<int, int> ha;
        #endregion
        #region constructor
        /// <summary>
        /// Shares the list and map of cb rather than copying them, so later additions through
        /// either object show in both. A null cb leaves this object unchanged.
        /// </summary>
        protected void CopyFrom(CiselnikBase<TCol,TItem> cb)
        {
            if (cb != null)
            {
                al = cb.al;
                ha = cb.ha;
            }
        }
        protected CiselnikBase()
        {
            // Konstruktor
            al = new List<TItem>();
            ha = new Dictionary<int,int>();
        }
        #endregion
        #region Management operations

        /// <summary>
        /// Přidání objektu do číselníku
        /// </summary>
		/// <param name="item"></param>
		/// <returns>Index vloženého objektu</returns>
        public int Add(TItem item)
        {
            // Ids must be unique; adding a second item with the same id throws instead of
            // replacing the first.
            if (ha.ContainsKey(item.id))
                throw new ArgumentException(string.Format("Item with Id = {0} already exists in collection.", item.id));
            int idx = -1;
            lock (al) // syncrhnronizace
            {
                al.Add(item); 
                // The new item is last, so its position is Count-1; the third item added gets 2.
                idx = al.Count-1;
                ha[item.id] = idx;
            }
            return idx;
        }
        #endregion
        #region Indexers.

        /// <summary>
        /// Vrací Item podle idx
        /// </summary>
        /// <param name="index">Pozice indexu</param>
        /// <returns>Objekt Item</returns>
        public TItem this[int index]
        {
            // Position-based access; use GetById to look up by id.
            get { return al[index]; }
        }
        object ICol.this[int idx]
        {
            get { return this.al[idx]; }
        }
        #region GetById
        /// <summary>
        /// Vrací Item podle ID
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="nfMode">Specifikuje, co se bude dít, když není nalezen prvek s daným indexem</param>
        /// <returns></returns>
        public TItem GetById(int Id, NotFoundMode nfMode)
        {
            TItem item = default(TItem);
            // An unknown id returns default(TItem) unless nfMode asks for NotFoundException.
            if (ha.ContainsKey(Id))
                item = al[ha[Id]];
            if (item == null && nfMode == NotFoundMode.ThrowException)
                throw new NotFoundException();
            return item;
        } 
        #endregion
        #region GetAllValid
        /// <summary>
        /// Returns a new collection of valid items plus the item with this id even if it is
        /// invalid, keeping list order.
        /// </summary>
        public TCol GetAllValid(int id)
        {
            TCol newCol = new TCol();
            foreach (TItem item in this)
            {
                if (item.isValid || item.id == id)
                    newCol.Add(item);
            }
            return newCol;
        }
        public TCol GetAllValid(int[] ids)
        {
            // Null is treated as no extra ids, so only valid items are returned.
            if (ids == null)
                ids = new int[0];
            TCol newCol = new TCol();
            foreach (TItem item in this)
            {
                if (item.isValid || Arr.Contains(ids, item.id))
                    newCol.Add(item);
            }
            return newCol;
        }
        #endregion
        #region Count
        /// <summary>
        /// Vrací počet prvků v číselníku
        /// </summary>
        public int Count
        {
            get { return al.Count; }
        }
        #endregion
        #region IndexOf
        /// <summary>
        /// Vrací pozici položky s daným indexem nebo -1 v případě, že není nalezena
        /// </summary>
        /// <param name="Id">Index hledaného prvku</param>
        /// <returns>Pozice nalezeného prvku</returns>
        public int IndexOf(int Id)
        {
            int idx = -1;
            if (ha.ContainsKey(Id))
                idx = ha[Id];
            return idx;
        }
        #endregion
        #region GetIDs

        /// <summary>
        /// Vrací pole indexů
        /// </summary>
        /// <returns>The Array of ids</returns>
        public int[] GetIDs()
        {
            return ids;
        }
        public int[] ids
        {
            get
            {
                // Builds a new array on each call, in insertion order.
                return this.Select(item => item.id).ToArray();
            }
        }
        #endregion
        #region enumerator
        System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
        {
            return al.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.al.GetEnumerator();
        }
        #endregion
#endregion
    }
    #endregion
}

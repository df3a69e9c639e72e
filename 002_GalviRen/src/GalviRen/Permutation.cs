using System;
using System.Collections;
using System.Collections.Generic;


namespace GalviRen {

  /// <summary>Třída abstrahuje permutace (prohození prvků v poli indexovaném ordinálně
  /// </summary>
  public class Permutation: ICol<int> {

    #region vlastnosti

    /// <summary>Pole s permutací
    /// počáteční stav je {0, 1, 2, ... , length-1}
    /// </summary>
    protected int[] arr;

    #region ICOL

    /// <summary>Vrací délka permutace
    /// </summary>
    public int Count {
      get {
        return arr.Length;
      }
    }
    /// <summary>Vrací prvek permutace
    /// </summary>
    public int this[int idx] {
      get {
        return arr[idx];
      }
    }

    object ICol.this[int idx] {
      get {
        return this[idx];
      }
    }
    #endregion

    /// <summary> Vrací klon vnitřního pole indexů
    /// </summary>
    public int[] InnerArray {
      get {
        return (int[])arr.Clone();
      }
    }

    #endregion properties

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator() {
      return arr.GetEnumerator();
    }
    IEnumerator<int> IEnumerable<int>.GetEnumerator() {
      return ((IEnumerable<int>)arr).GetEnumerator();
    }

    #endregion

    #region constructors

    /// <summary>Vytvoří novou Permutation pro prvky 0, 1, . , length-1
    /// </summary>
    public Permutation(int length) {
      arr = new int[length];
      for (int i = 0; i < arr.Length; i++)
        arr[i] = i;
    }
    /// <summary>Vytvoří novou permutaci, arr musí představovat permutaci
    /// </summary>
    public Permutation(int[] arr) {
      if (!VerifyPermutation(arr))
        throw new ArgumentException("Array must be a permutation.");
      this.arr = arr;
    }
    /// <summary>Prehází indexy v scr náhodným způsobem
    /// </summary>
    protected int[] Randomidze() {
      Random rnd = new Random();
      List<int> tmp = new List<int>(arr);
      int[] res = new int[Count];
      for (int i = 0; i < Count; i++) {
        int r = rnd.Next(tmp.Count);
        res[i] = tmp[r];
        tmp.RemoveAt(r);
      }
      return res;
    }
    /// <summary>Vytvoří novou permutaci, arr musí představovat permutaci
    /// </summary>
    protected Permutation(int[] arr, bool dontVerify) {
      this.arr = arr;
    }
    /// <summary>Statická metoda vytvoří pole {0, 1, ... ,length-1}
    /// </summary>
    public static int[] GetNew(int length) {
      int[] arr = new int[length];
      for (int i = 0; i < arr.Length; i++)
        arr[i] = i;
      return arr;
    }

    #endregion constructors

    #region methods

    /// <summary>Vrací permutované prvky z src.
    /// </summary>
    public object[] Permute(ICol src) {
      if (src == null)
        throw new ArgumentNullException("Src argument must be not null.");
      if (src.Count != arr.Length)
        throw new ArgumentException("Length of source and permutation must be the same.");

      object[] res = new object[src.Count];

      for (int i = 0; i < src.Count; i++)
        res[i] = src[arr[i]];
      
      return res;
    }
    
    /// <summary>Vrací permutované prvky z src.
    /// </summary>
    public T[] Permute<T>(ICol<T> src) {
      if (src == null)
        throw new ArgumentNullException("Src argument must be not null.");
      if (src.Count != arr.Length)
        throw new ArgumentException("Length of source and permutation must be the same.");

      T[] res = new T[src.Count];

      for (int i = 0; i < src.Count; i++)
        res[i] = src[arr[i]];

      return res;
    }

    /// <summary>Vrací permutované prvky z src.
    /// </summary>
    [HasTest]
    public object[] Permute(IList src) {
      if (src == null)
        throw new ArgumentNullException("Src argument must be not null.");
      if (src.Count != arr.Length)
        throw new ArgumentException("Length of source and permutation must be the same.");

      object[] res = new object[src.Count];

      for (int i = 0; i < src.Count; i++)
        res[i] = src[arr[i]];

      return res;
    }
    /// <summary>Vrací permutované prvky z src.
    /// </summary>
    public Array Permute(Array src) {
      if (src == null)
        throw new ArgumentNullException("Src argument must be not null.");
      if (src.Length != arr.Length)
        throw new ArgumentException("Length of source and permutation must be the same.");

      Array res = Array.CreateInstance(src.GetType().GetElementType(), src.Length);

      for (int i = 0; i < src.Length; i++)
        res.SetValue(src.GetValue(arr[i]), i);

      return res;
    }
    /// <summary>Vrací permutované prvky z src.
    /// </summary>
    public T[] Permute<T>(T[] src) {
      if (src == null)
        throw new ArgumentNullException("Src argument must be not null.");
      if (src.Length != arr.Length)
        throw new ArgumentException("Length of source and permutation must be the same.");

      T[] res = new T[src.Length];

      for (int i = 0; i < src.Length; i++)
        res.SetValue(src.GetValue(arr[i]), i);

      return res;
    }
    /// <summary>permutuje ArrayList
    /// </summary>
    public void Permute(ArrayList src) {
      Permute(src, arr, true);
    }
    /// <summary>permutuje AL podle indexu
    /// </summary>
    public static void Permute(ArrayList src, int[]indexes) {
      Permute(src, indexes, false);
    }
    /// <summary>permutuje AL podle indexu
    /// </summary>
    protected static void Permute(ArrayList src, int[]indexes, bool skipVerification) {
      // kontroly
      if (src == null)
        throw new ArgumentNullException("src");
      if (indexes == null)
        throw new ArgumentNullException("indexes");
      if (src.Count != indexes.Length)
        throw new ArgumentException("ArrayList and indexes must have the same items count.");
      if (!skipVerification)
        if (! VerifyPermutation(src.Count, indexes))
          throw new ArgumentException("Index Array must be permutation.", "indexes");
      // překopírujeme
      ArrayList tmp = new ArrayList(src);
      // setřídíme
      for (int i = 0; i < src.Count; i++)
        src[i] = tmp[indexes[i]];
    }
    /// <summary>permutuje AL podle indexu
    /// </summary>
    public void Permute<T>(List<T> src) {
      Permute<T>(src, arr, true);
    }
    /// <summary>permutuje AL podle indexu
    /// </summary>
    public static void Permute<T>(List<T> src, int[]indexes) {
      Permute<T>(src, indexes, false);
    }
    /// <summary>permutuje AL podle indexu
    /// </summary>
    protected static void Permute<T>(List<T> src, int[]indexes, bool skipVerification) {
      // kontroly
      if (src == null)
        throw new ArgumentNullException("src");
      if (indexes == null)
        throw new ArgumentNullException("indexes");
      if (src.Count != indexes.Length)
        throw new ArgumentException("List and indexes must have the same items count.");
      if (!skipVerification)
        if (!VerifyPermutation(src.Count, indexes))
          throw new ArgumentException("Index Array must be permutation.", "indexes");
      // překopírujeme
      List<T> tmp = new List<T>(src);
      // setřídíme
      for (int i = 0; i < src.Count; i++)
        src[i] = tmp[indexes[i]];
    }

    #endregion method Permute


    /// <summary>vrací Permutation pro danou kolekci a třídění
    /// </summary>
    public static Permutation GetSortOrder(ICol src, Order order) {
      List<int> lst = new List<int>(new Permutation(src.Count).arr);
      lst.Sort(new ColComparer(src, order));
      return new Permutation(lst.ToArray());
    }
    /// <summary>vrací Permutation pro daný Array a třídění
    /// </summary>
    public static Permutation GetSortOrder(Array src, Order order) {
      List<int> lst = new List<int>(new Permutation(src.Length).arr);
      lst.Sort(new ArrayComparer(src, order));
      return new Permutation(lst.ToArray());
    }

    /// <summary> vrací Permutation obsahující natřídění prvků kolekce Al tak, jak je požadováno atributem IndexComparable
    /// </summary>
    public static Permutation GetSortOrder(IList al) {
      List<int> lst = new List<int>(new Permutation(al.Count).InnerArray);
      lst.Sort(new IndexComparer(al));
      return new Permutation(lst.ToArray());
    }
    /// <summary>Vrací Permutation obsahující natřídění prvků kolekce Al dle daného komparátoru comp
    /// </summary>
    public static Permutation GetSortOrder(IList al, IComparer comp) {
      List<int> lst = new List<int>(new Permutation(al.Count).InnerArray);
      lst.Sort(new IndexComparer(al, comp));
      return new Permutation(lst.ToArray());
    }
    /// <summary> vrací Permutation obsahující natřídění prvků kolekce Al tak, jak je požadováno atributem IndexComparable
    /// </summary>
    public static Permutation GetSortOrder<T>(IList<T> al) {
      List<int> lst = new List<int>(new Permutation(al.Count).InnerArray);
      lst.Sort(new IndexComparer<T>(al));
      return new Permutation(lst.ToArray());
    }
    /// <summary>Vrací Permutation obsahující natřídění prvků kolekce Al dle daného komparátoru comp
    /// </summary>
    public static Permutation GetSortOrder<T>(IList<T> al, IComparer<T> comp) {
      List<int> lst = new List<int>(new Permutation(al.Count).InnerArray);
      lst.Sort(new IndexComparer<T>(al, comp));
      return new Permutation(lst.ToArray());
    }

    #region sort

    /// <summary>Setřídí ArrayList podle předaného Order
    /// </summary>
    public static void Sort(ArrayList src, Order order) {
      if (order == null || order.Count == 0)
        return;

      Sort(src, new ArrayListComparer(src, order));
    }
    /// <summary>Setřídí ArrayList
    /// </summary>
    public static void Sort(ArrayList src, IIndexComparer comp) {
      List<int> lst = new List<int>(new Permutation(src.Count).arr);
      lst.Sort(comp);
      ArrayList sts = new ArrayList(src);
      for (int i = 0; i < src.Count; i++)
        src[i] = sts[lst[i]];
    }
    /// <summary>Setřídí ArrayList podle předaného Permutation. Kolekce je permutována dle tohoto permutace.
    /// </summary>
    public static void Sort(ArrayList src, Permutation p) {
      p.Permute(src);
    }
    /// <summary>Setřídí List podle předaného Order
    /// </summary>
    public static void Sort<T>(List<T> src, Order order) {
      if (order == null || order.Count == 0)
        return;

      Sort(src, new ListComparer<T>(src, order));
    }
    /// <summary>Setřídí List podle předaného Ord, IComparer užije explicitně
    /// </summary>
    public static void Sort<T>(List<T> src, IIndexComparer comp) {
      List<int> lst = new List<int>(new Permutation(src.Count).arr);
      try {
        lst.Sort(comp);
      }
      catch (InvalidOperationException ex) {
        throw new SortExecuteException(ex.InnerException, comp.order, ex.InnerException.Message);
      }
      List<T> sts = new List<T>(src);
      for (int i = 0; i < src.Count; i++)
        src[i] = sts[lst[i]];
    }
    /// <summary>Setřídí List podle předaného Permutation
    /// </summary>
    public static void Sort<T>(List<T> src, Permutation p) {
      p.Permute<T>(src);
    }

    #endregion

    #region verifikace

    /// <summary>Provede verifikaci, že arr je permutationn dané délky
    /// </summary>
    public static bool VerifyPermutation(int lenght, int[]arr) {
      if (arr == null)
        return false;
      if (arr.Length != lenght)
        return false;
      return VerifyPermutation(arr);
    }
    /// <summary>Provede verifikaci, že arr je permutací
    /// </summary>
    [HasTest("T2")]
    public static bool VerifyPermutation(int[]arr) {
      // null - neni permutace
      bool ok = (arr != null);
      bool[] mask = null;
      if (ok) {
        // vytvarime a nulujeme kontrolni pole
        mask = new bool[arr.Length];
        foreach (int it in arr) {
          // hodnota v poli je vetsi nez jeho velikost nebo je zaporna - neni to permutace
          if (it < 0 || it >= arr.Length) {
            ok = false;
            break;
          }
          // nastavime masku na true
          mask[it] = true;
        }
      }
      // kontrola vsech hodnot masky
      if (ok) {
        foreach (bool it in mask)
          if (!it) {
            ok = false;
            break;
          }
      }
      return ok;
    }

    #endregion
    /// <summary>vrací náhodný seznam indexů (permutaci) do kolekce pevně dané délky 
    /// </summary>
    public static int[] GetRandom(int length) {
      List<int> src = new List<int>();
      for (int i = 0; i < length; i++)
        src.Add(i);

      List<int> res = new List<int>();
      Random rnd = new Random();
      while (src.Count > 0) {
        int r = rnd.Next(src.Count);
        res.Add(src[r]);
        src.RemoveAt(r);
      }
      return res.ToArray();
    }
  }
} // namespace

using System.Collections;
using System.Collections.Specialized;

namespace GalviRen {
	public static class Hashtables {
		/// <summary>
		/// Return hashtable with case insensitive comparer.
		/// </summary>
		public static Hashtable CaseInsensitive {
			// A new table on every read, so callers never share one; "Key" and "key" hit the same
			// entry.
			get { return	CollectionsUtil.CreateCaseInsensitiveHashtable(); }
		}

		/// <summary>
		/// Return default hastable.
		/// </summary>
		public static Hashtable CaseSensitive {
			get { return new Hashtable(); }
		}
	}
	
}

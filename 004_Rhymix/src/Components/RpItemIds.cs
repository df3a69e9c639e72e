using System.Collections;
using System.Collections.Generic;

namespace Bet.AppBase.UI
{
	/// <summary>
	/// Množina jmen (id) položek repeateru, např. rozbalených položek StructuredRepeateru.
	/// </summary>
	public class RpItemIds
	{
		protected HashSet<string> _ids = new HashSet<string>();

		/// <summary>
		/// Null ids and a null sequence are skipped; each id is kept as its ToString text, so 5 and
		/// "5" are the same item.
		/// </summary>
		public RpItemIds(IEnumerable ids)
		{
			if (ids != null)
				foreach (var id in ids)
					if (id != null)
						_ids.Add(id.ToString());
		}

		public bool Contains(object id)
		{
			return id != null && _ids.Contains(id.ToString());
		}
	}
}

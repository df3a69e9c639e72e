using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Porovnává položky stromové kolekce tak, aby po setřídění šly do hloubky: rodič před svými potomky,
	/// sourozenci podle třídění order (jako <see cref="CollectionComparer2"/>).
	/// </summary>
	public class TreeCollectionComparer : CollectionComparer2
	{
		public TreeCollectionComparer(Collection sourceCol, Language lang, Order order)
			: base(sourceCol, lang, order)
		{
		}

		public override int Compare(int id1, int id2)
		{
			int[] p1 = source.treeInfo(id1).parents;
			int[] p2 = source.treeInfo(id2).parents;
			int k = 0;
			while (k < p1.Length && k < p2.Length && p1[k] == p2[k])
				k++;
			// předek před potomkem
			if (k == p1.Length || k == p2.Length)
				return p1.Length.CompareTo(p2.Length);
			return base.Compare(p1[k], p2[k]);
		}
	}
}

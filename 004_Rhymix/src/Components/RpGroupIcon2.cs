using System;

namespace Bet.AppBase.UI
{
	/// <summary>
	/// Ikona skupiny pro repeatery s RpIndexerem (StructuredRepeater, TreeRepeater):
	/// id groupIcon-{indexer}-{idx}, třída podle rozbalení položky, volitelně odsazení podle úrovně.
	/// </summary>
	public class RpGroupIcon2 : RpGroupIcon
	{
		public bool writeLevelStyle { get; set; }

		protected override void OnDataBinding(EventArgs e)
		{
			base.OnDataBinding(e);
			var ix = RpIndexer.GetIndex(this);
			if (ix == null)
				return;
			ID = String.Format("groupIcon-{0}-{1}", ix.indexName, ix.idx);
			CssUtils.AddClass(this, ix.isExpanded ? expandedClass : colapsedClass);
			if (writeLevelStyle && ix.level > 0)
				style = String.Format("margin-left:{0}em", ix.level);
		}
	}
}

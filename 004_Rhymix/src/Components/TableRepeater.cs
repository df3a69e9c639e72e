/*
 * Lays items out in rows of rowLength. The separator before each index that is a multiple of
 * rowLength uses RowSeparatorTemplate. When EmptyItemTemplate is set, the last row is padded with
 * empty cells before the footer.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Bet.AppBase.UI
{
	public class TableRepeater : SimpleRepeater
	{
		public int rowLength { get; set; }

		public ITemplate RowSeparatorTemplate { get; set; }

		public ITemplate EmptyItemTemplate { get; set; }

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate RowSeparator
		{
			get { return RowSeparatorTemplate; }
			set { RowSeparatorTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate EmptyItem
		{
			get { return EmptyItemTemplate; }
			set { EmptyItemTemplate = value; }
		}

		protected override ITemplate SelectSectionTemplate(int idx, ListItemType itemType)
		{
			if (idx == -1)
				return NoContentTemplate;
			if (itemType == ListItemType.Header)
				return HeaderTemplate;
			if (itemType == ListItemType.Separator)
			{
				if (rowLength > 0 && idx%rowLength == 0 && RowSeparatorTemplate != null)
					return RowSeparatorTemplate;
				return SeparatorTemplate;
			}
			if (rowLength > 0 && EmptyItemTemplate != null)
			{
				// For example, with rowLength 3 and four items the footer arrives with idx 4. It
				// adds separators and empty items at idx 5 and 6, then stops because 6 % 3 is 0.
				// Each empty item gets 0 as its data item.
				while (idx%rowLength != 0)
				{
					WriteSection(SeparatorTemplate, ListItemType.Separator);
					WriteItem(EmptyItemTemplate, 0, ++idx);
				}
				return FooterTemplate;
			}
			return itemType == ListItemType.Footer ? FooterTemplate : null;
		}
	}
}

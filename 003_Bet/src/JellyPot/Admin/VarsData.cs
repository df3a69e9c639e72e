/*
 * Holds one row of the admin trees. level drives nesting in VarRepeater, itemType picks the
 * template and isLast is set by Vars. VarAdminItem makes a Var row with localized text.
 */
using Bet.JellyPot.Upload;

namespace Bet.JellyPot.Admin
{
	public class VarItem
	{
		public int level { get; set; }
		public bool isLast { get; set; }
		public string text { get; set; }
		public string desc { get; set; }
		public string onclick { get; set; }
		public ItemType itemType { get; set; }
		public bool isGroupHead { get { return itemType == ItemType.Group; } }

		/// <summary>
		/// Lets VarAdminItem set the fields itself; its level stays 0.
		/// </summary>
		protected VarItem() { }
		public VarItem(ItemType type, string text)
		{
			this.onclick = "";
			this.itemType = type;
			this.text = text;
			this.isLast = false;
		}
		public enum ItemType
		{
			Var,
			Group,
			Custom
		}
	}
	public class VarAdminItem : VarItem
	{
		public VarAdminItem(string textNode, string onclick)
		{
			this.itemType = ItemType.Var;
			this.isLast = false;
			this.text = TextUtils.GetAdminText(textNode);
			this.onclick = onclick;
		}
	}
}

/*
 * Renders a flat list of VarItem as nested ul/li markup, using each item's level as its depth. The
 * template is chosen by item type. An li gets the expanded class when its index is in the user's
 * "^^"-separated groupsExpanded list. All output is appended to Controls as literal controls.
 */
namespace Bet.JellyPot.Admin
{
	public class VarRepeater : AppBase.UI.SimpleRepeater
	{
		public System.Web.UI.ITemplate Variable { get; set; }
		public System.Web.UI.ITemplate Group { get; set; }
		public System.Web.UI.ITemplate Custom { get; set; }
		/// <summary>
		/// dp is the previous depth, starting at -1. Deeper levels open one ul/li per step,
		/// shallower ones close one per step, and same or shallower items start a sibling li. For
		/// levels 0,1,1,0 this gives open, open, sibling, close plus sibling, then one final close.
		/// </summary>
		protected override int CreateItems(System.Collections.IEnumerable source, int limit)
		{
			string br = System.Environment.NewLine;
			int dp = -1;
			bool wasContent = false;
			int[] opened = GalviRen.Strings.SplitToInt(UserPrefs.Current.mainAdmin.groupsExpanded, "^^");
			int idx = -1;
			foreach (VarItem vi in source)
			{
				idx++;
				if (idx == 0)
				{
					WriteSection(Header, System.Web.UI.WebControls.ListItemType.Header);
					wasContent = true;
				}
				string expanded = null;
				if (GalviRen.Arr.Contains(opened, idx)) expanded = "expanded";
				if (expanded != null) expanded = " class=\"" + expanded + "\"";

				int tl = vi.level;
				for (int i = dp; i < tl; i++)
				{
					WriteText("<ul><li id=\"{0}-{1}\" {2}>{3}", ID, idx, expanded, br);
				}
				for (int i = dp - 1; i >= tl; i--)
				{
					WriteText("</li></ul>{0}", br);
				}
				if (tl <= dp && idx > 0)
				{
					WriteText("</li>{3}<li id=\"{0}-{1}\"{2}>", ID, idx, expanded, br);
				}
				dp = tl;

				WriteItem(vi, idx);
			}
			// Closes dp+1 levels; with no items dp stays -1, so nothing is written, not even
			// header or footer.
			for (int i = dp - 1; i >= -1; i--)
			{
				WriteText("</li></ul>");
			}
			if (wasContent)
			{
				WriteSection(Footer, System.Web.UI.WebControls.ListItemType.Footer);
			}
			return 0;
		}
		protected void WriteText(string s, params object[] args)
		{
			WriteText(string.Format(s, args));
		}
		protected void WriteText(string s)
		{
			System.Web.UI.LiteralControl lc = new System.Web.UI.LiteralControl(s);
			Controls.Add(lc);
		}

		/// <summary>
		/// Items that Vars builds from Custom elements have type Var, so they use the Variable
		/// template.
		/// </summary>
		protected override System.Web.UI.ITemplate SelectItemTemplate(object dataItem, int idx)
		{
			VarItem i = (VarItem)dataItem;
			if (i.itemType == VarItem.ItemType.Group) return Group;
			if (i.itemType == VarItem.ItemType.Custom) return Custom;
			return Variable;
		}
	}
}

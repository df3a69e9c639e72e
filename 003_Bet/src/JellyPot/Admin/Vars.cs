/*
 * Shows the editable site variables and the admin tools as two trees. Variables come from the
 * children of the Vars element in the site config. A Group becomes a level-0 head with its
 * editable children at level 1; other elements sit at level 0. Both lists get isLast flags before
 * binding to their VarRepeater. The language selector appears only when there are several
 * languages.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using GalviRen;
using Bet.AppBase;
using Bet.JellyPot.Upload;

namespace Bet.JellyPot.Admin
{
	public class Vars : UserControl
	{
		protected Bet.AppBase.UI.Div divLangs;
		protected Bet.AppBase.UI.StringSelect selJazyky;

		protected VarRepeater rpVars;
		protected VarRepeater rpAdmin;

		protected override void OnLoad(EventArgs e)
		{
			divLangs.Visible = LangUtils.isManyLangs;
			// The language list is filled and preset to the current language only on the first
			// request, not on postbacks.
			if (LangUtils.isManyLangs && !Page.IsPostBack)
			{
				foreach (LangDefinition ld in LangUtils.GetLangDefinitions())
				{
					selJazyky.AddItem(ld.name, ld.title);
				}
				selJazyky.Value = Glob.Lang.name;
			}
			SestavSeznamPromennych();
			SestavAdministraci();
		}

		protected void SestavSeznamPromennych()
		{
			List<VarItem> al = new List<VarItem>();

			foreach (XmlNode n in SiteConfig.Current.configXml.GetElementsByTagName("Vars")[0].ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element)
				{
					if (n.Name == "Group")
					{
						List<VarItem> groupVars = new List<VarItem>();
						{
							VarItem item = new VarItem(VarItem.ItemType.Group, n.Attributes["title"].Value);
							item.level = 0;
							groupVars.Add(item);
						}
						foreach (XmlNode child in n.ChildNodes)
						{
							if (child.NodeType == XmlNodeType.Element)
								PisPromennou(groupVars, (XmlElement)child, 1);
						}
						// A group is kept only if at least one child was added. A group whose
						// children are all non-editable or CustomWriter disappears.
						if (groupVars.Count > 1)
						{
							al.AddRange(groupVars);
						}
					}
					else
					{
						PisPromennou(al, (XmlElement)n, 0);
					}
				}
			}
			// An item is marked last when the next one is a group head, or when it is the final
			// item and not a head. For G, a, b, G2, c this marks b and c.
			for (int i = 0; i < al.Count; i++)
			{
				if (i + 1 == al.Count)
				{
					if (!al[i].isGroupHead)
						al[i].isLast = true;
					continue;
				}
				if (al[i + 1].isGroupHead)
				{
					al[i].isLast = true;
				}
			}
			rpVars.DataSource = al;
			rpVars.DataBind();
		}
		protected void SestavAdministraci()
		{
			List<VarItem> al = new List<VarItem>();

			VarItem[] links = GetAdminLinks();
			if (links.Length != 0)
			{
				al.Add(new VarItem(VarItem.ItemType.Group, TextUtils.GetAdminText("Main/Admin")));
				al.AddRange(links);
			}

			// This list is empty or one head followed by links, so only the final link gets
			// marked.
			for (int i = 0; i < al.Count; i++)
			{
				if (i + 1 == al.Count)
				{
					if (!al[i].isGroupHead)
						al[i].isLast = true;
					continue;
				}
				if (al[i + 1].isGroupHead)
				{
					al[i].isLast = true;
				}
			}
			rpAdmin.DataSource = al;
			rpAdmin.DataBind();
		}
		protected VarItem[] GetAdminLinks()
		{
			List<VarItem> items = new List<VarItem>();
			// The first two groups are open to admins or sysadmins respectively, and also whenever
			// IsUsers is false. Export/import and translation need a sysadmin; translation also
			// needs languages and the enabled flag.
			if (Glob.User.rights.isAdmin || !LoginUtils.IsUsers())
			{
				items.Add(new VarAdminItem("Main/UserManagement", "BetJs.Jelly.Admin.OpenAdmin('users.aspx');"));
				items.Add(new VarAdminItem("Main/Licences", "BetJs.Jelly.Admin.OpenAdmin('licences.aspx');"));
			}
			if (Glob.User.rights.isSysAdmin || !LoginUtils.IsUsers())
			{
				items.Add(new VarAdminItem("Main/About", "BetJs.Jelly.Admin.OpenAdmin('errTest.aspx');"));
				items.Add(new VarAdminItem("Main/EmailTest", "BetJs.Jelly.Admin.OpenAdmin('emailTest.aspx');"));
				items.Add(new VarAdminItem("Main/AdminTools", "BetJs.Jelly.Admin.OpenAdmin('adminTools.aspx');"));
				items.Add(new VarAdminItem("Main/MediaAdminTools", "BetJs.Jelly.Admin.OpenAdmin('mediaAdminTools.aspx');"));
			}
			if (Glob.User.rights.isSysAdmin)
			{
				items.Add(new VarAdminItem("Main/ExportImport", "BetJs.Jelly.Admin.OpenAdmin('exi.aspx');"));
			}
			if (Glob.User.rights.isSysAdmin && LangUtils.isAnyLang && Glob.IsLangExiEnabled)
			{
				items.Add(new VarAdminItem("Main/Translation", "BetJs.Jelly.Admin.OpenAdmin('langExi.aspx');"));
			}
			return items.ToArray();
		}

		/// <summary>
		/// Skips elements that are not editable, and adds nothing for CustomWriter. Custom opens a
		/// control by its lowercased name, Spammer opens the spammer and any other element opens
		/// the variable by name. The title falls back to the name when it is empty.
		/// </summary>
		protected void PisPromennou(List<VarItem> al, XmlElement n, int treeLevel)
		{
			if (!VarUtils.isEditingAllowed(n)) return;
			if (n.Name == "Custom")
			{
				Custom v = new Custom(n);
				VarItem item = new VarItem(VarItem.ItemType.Var, v.title);
				item.level = treeLevel;
				item.onclick = string.Format("BetJs.Jelly.Admin.OpenControl('{0}'); return false;", v.name.ToLower());
				al.Add(item);
				return;
			}
			if (n.Name == "CustomWriter") return;

			if (n.Name == "Spammer")
			{
				string name = n.Attributes["name"].Value;
				string title = XmlUtils.Attribute(n, "title");
				if (title == "") title = name;

				VarItem item = new VarItem(VarItem.ItemType.Var, title);
				item.level = treeLevel;
				item.onclick = string.Format("BetJs.Jelly.Admin.OpenSpammer('{0}'); return false;", name);
				al.Add(item);
				return;
			}
			{
				string name = n.Attributes["name"].Value;
				string title = XmlUtils.Attribute(n, "title");
				if (title == "") title = name;

				VarItem item = new VarItem(VarItem.ItemType.Var, title);
				item.level = treeLevel;
				item.onclick = string.Format("BetJs.Jelly.Admin.OpenVariable('{0}'); return false;", name);
				al.Add(item);
			}
		}
	}
}

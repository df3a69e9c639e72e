/*
 * Two-list picker over the items of a ListControl. Render writes list A with the selected items,
 * list B with all items plus add and remove buttons, and a hidden field of comma-separated
 * selected values. On postback, LoadViewState reads that field back into selectedIds and the
 * Selected flags of the items. SaveViewState publishes the item values and the withOrder flag as
 * JS variables named after rpName. rpName is a random name kept in ViewState, and all element ids
 * and the hidden field name are built from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public class DragRefColPicker : ListControl, INamingContainer
	{
		/// <summary>
		/// Values of the selected items in selection order; never null after the constructor, the
		/// setter or LoadViewState.
		/// </summary>
		protected string[] selectedIds;

		public string[] SelectedItems
		{
			get
			{
				// Callers get a copy, so changing the returned array leaves the selection
				// unchanged.
				if (selectedIds == null)
				{
					return new string[] { };
				}

				string[] s = new string[selectedIds.Length];
				selectedIds.CopyTo(s, 0);

				return s;
			}
			set
			{
				//set to new
				foreach (ListItem li in Items)
				{
					li.Selected = false;
				}

				List<string> newSelected = new List<string>();
				// Each value selects the first item with that value; a value with no item, or one
				// already taken earlier in the input, is dropped. For example, items a and b with
				// input {a, x, a, b} give selectedIds {a, b}.
				foreach (string s in value)
				{
					bool found = false;
					foreach (ListItem li in Items)
					{
						if (li.Value == s)
						{
							if (li.Selected)
							{
								//duplicated item -- first is selected
								break;
							}
							else
							{
								li.Selected = true;
								found = true;
								break;
							}
						}
					}

					if (found)
					{
						newSelected.Add(s);
					}
				}

				selectedIds = newSelected.ToArray();
			}
		}

		public bool withOrder { get; set; }

		public void AddItem(string value, string text)
		{
			Items.Add(new ListItem(text, value));
		}

		protected string hiddedFieldName
		{
			// For an rpName of abcde this gives habcdeIds.
			get { return "h" + rpName + "Ids"; }
		}

		protected string rpName
		{
			get
			{
				// The first read creates five random lowercase letters and stores them in
				// ViewState, so later reads return the same name.
				string result = Conv.ToStringN(ViewState["rpName"]);
				if (result == "")
				{
					result = Crypto.RndString("abcdefghijklmnopqrstuvwxyz", 5);
					rpName = result;
				}

				return result;
			}
			set
			{
				ViewState["rpName"] = value;
			}
		}

		public string typeAndFieldName
		{
			get { return Conv.ToString(ViewState["typeAndFieldName"]); }
			set { ViewState["typeAndFieldName"] = value; }
		}

		public DragRefColPicker()
		{
			selectedIds = new string[] { };
		}

		protected override void LoadViewState(Object savedState)
		{
			base.LoadViewState(savedState);

			// The posted hidden field, not ViewState, decides the selection, and an empty value
			// clears it.
			string postHid = Conv.ToStringN(Page.Request[hiddedFieldName]);
			if (postHid == "")
			{
				selectedIds = new string[] { };
			}
			else
			{
				selectedIds = Strings.Split_ext(postHid, ",");
			}

			// The base call has already restored Items, so their Selected flags can be set here
			// from the posted values.
			foreach (ListItem li in Items)
			{
				li.Selected = Arr.Contains(selectedIds, li.Value);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			
			JsJellyLib.DragRefColPickerLib.Register();
		}

		protected override object SaveViewState()
		{
			List<string> l = new List<string>();
			foreach (ListItem li in Items)
			{
				l.Add(li.Value);
			}

			// The variables are named rpName + BAnames and rpName + WithOrder. They are registered
			// during SaveViewState, which ASP.NET runs after PreRender and before Render.
			JsUtils.RegisterJsVariable(String.Format("{0}BAnames", rpName), l.ToArray());
			JsUtils.RegisterJsVariable(String.Format("{0}WithOrder", rpName), withOrder);

			return base.SaveViewState();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			List<ListItem> selItems = new List<ListItem>();
			List<int> selItemOrder = new List<int>();
			// Collects the selected items in selectedIds order, each with the index of the first
			// item having that value; values with no item are skipped.
			foreach (string p in selectedIds)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					if (Items[i].Value == p)
					{
						selItems.Add(Items[i]);
						selItemOrder.Add(i);
						break;
					}
				}
			}

			// Without withOrder, the selected rows are sorted by item index. For example, items x,
			// y, z with selectedIds {z, x} give rows A-0 then A-2, while withOrder keeps A-2 then
			// A-0.
			if (!withOrder)
			{
				//sort by idx
				Permutation sortPerm = Permutation.GetSortOrder<int>(selItemOrder, Comparer<int>.Default);
				sortPerm.Permute(selItemOrder);
				sortPerm.Permute(selItems);
			}

			string ls = Environment.NewLine;

			w.Write(@"<div class=""refCollection"">");

			if (withOrder)
			{
				w.Write( @"<div class=""simpleCol sortableCol listA jDragPickerA"" id=""{1}A"">{0}", ls, rpName);
			}
			else
			{
				w.Write(@"<div class=""simpleCol listA jDragPickerA"" id=""{1}A"">{0}", ls, rpName);
			}

			w.Write(@"<table class="""" >{0}", ls, rpName);
			for (int s = 0; s < selItems.Count; s++)
			{
				// Row ids end in the item index, the same index used in the list B ids, so a row
				// in each list refers to the same item.
				w.Write("<tr id=\"{1}A-{2}\"><td>{3}</td></tr>{0}", ls, rpName, selItemOrder[s], HttpUtility.HtmlEncode(selItems[s].Text));
			}
			// A placeholder row marked jEmptyItem is written after the selected rows, even when
			// there are none.
			w.Write(@"<tr id=""{1}A-9999"" class=""jEmptyItem""><td>&nbsp;</td></tr>{0}", ls, rpName);
			// The newlines between the sibling divs sit inside HTML comments, so no whitespace
			// text appears between them.
			w.Write(@"</table>{0}</div><!--{0}", ls);

			//controls
			w.Write(@"--><div class=""controls"">{0}", ls);

			w.Write(@"<button class=""bt icon-arrow-left"" onclick=""BetJs.Jelly.RefCol.AddItems(event, '{1}'); return false;"">{2}</button>{0}"
					, ls, rpName, TextUtils.GetAdminText("Main/ListPickerAdd"));
			w.Write(@"<button  class=""bt icon-arrow-right"" onclick=""BetJs.Jelly.RefCol.RemoveItems(event, '{1}'); return false;"">{2}</button>{0}", ls, rpName, TextUtils.GetAdminText("Main/ListPickerRemove"));

			w.Write(@"</div><!--{0}", ls);
			string filterText = TextUtils.GetAdminText("/Variables/Filter");
			w.Write(@"--><div class=""listB"">{0}", ls);
			w.Write(@"<input type=""text"" class=""txt jPickerFilter"" id=""{1}F"" autocomplete=""off"" placeholder=""{2}"" />{0}"
				, ls, rpName, filterText);

			string s2 = "";
			// When typeAndFieldName is set, it adds a data-fieldName attribute and a height taken
			// from InputHeights.
			if (typeAndFieldName != "")
			{
				int h = InputHeights.GetRefColHeight(typeAndFieldName);
				s2 = String.Format(@" data-fieldName=""{0}"" style=""height: {1}px""", typeAndFieldName, h);
			}
			w.Write(@"<div class=""select jDragPickerB"" id=""{1}B""{2}>{0}", ls, rpName, s2);

			w.Write(@"<table><tbody>{0}", ls);

			for (int i = 0; i < Items.Count; i++)
			{
				string inListA = "";
				// Items that are not selected get the active class in list B; selected ones stay
				// in the list without it.
				if (!Items[i].Selected)
				{
					inListA = " class=\"active\"";
				}

				w.Write("<tr id=\"{1}B-{2}\"{3}><td>{4}</td></tr>{0}", ls, rpName, i, inListA, HttpUtility.HtmlEncode(Items[i].Text));
			}

			w.Write("</tbody></table>");
			w.Write("</div>");


			w.Write("</div>");


			w.Write("</div>");
			// The hidden field is written in selectedIds order, not the sorted display order, and
			// LoadViewState reads it back on the next postback.
			w.Write(@"<input type=""hidden"" name=""{1}"" value=""{2}"" />{0}"
				, ls, hiddedFieldName,
				Strings.Join(",", selectedIds)
				);
		}
	}
}

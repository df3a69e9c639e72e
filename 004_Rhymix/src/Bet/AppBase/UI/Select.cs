/*
 * A select whose value is an int, compared with the item values as strings. On postback, the
 * posted field named by ID sets the selection after view state is restored.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.UI {
	public class Select : ASelect {
		public int Value {
			get { return Conv.ToInt(this.SelectedValue); }
			set {
				// Clears the selection first. If no item matches, nothing stays selected, and only
				// the first matching item is selected.
				this.ClearSelection();
				foreach(ListItem i in this.Items) {
					if(i.Value == value.ToString()) {
						i.Selected = true;
						return;
					}
				}
			}
		}

		public void AddItem(int value, string text) {
			this.Items.Add(new ListItem(text, value.ToString()));
		}
		public void AddItem(int idx, int value, string text) {
			this.Items.Insert(idx, new ListItem(text, value.ToString()));
		}

		// ------------ Viewstate
		protected override void LoadViewState(object savedState) {
			base.LoadViewState(savedState);
			if (Page.IsPostBack) {
				// A missing or non-numeric post leaves the current Value as the fallback.
				Value = Conv.ToInt(Page.Request.Form[this.ID], Value);
			}
		}
	}
}

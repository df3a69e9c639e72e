/*
 * A select whose value is a string. On postback, the posted field named by ID sets the selection
 * after view state is restored.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.UI {
	public class StringSelect : ASelect {
		new public string Value {
			get { return this.SelectedValue; }
			set {
				// Clears the selection first. If no item matches, nothing stays selected, and only
				// the first matching item is selected.
				this.ClearSelection();
				foreach(ListItem i in this.Items) {
					if(i.Value == value) {
						i.Selected = true;
						return;
					}
				}
			}
		}

		public void AddItem(string value, string text) {
			this.Items.Add(new ListItem(text, value));
		}
		public void AddItem(int idx, string value, string text) {
			this.Items.Insert(idx, new ListItem(text, value));
		}

		// ------------ Viewstate
		protected override void LoadViewState(object savedState) {
			base.LoadViewState(savedState);
			if(Page.IsPostBack) {
				// When nothing was posted under ID, the current Value is used as the fallback.
				Value = Conv.ToStringN(Page.Request.Form[this.ID], Value);
			}
		}
	}
}

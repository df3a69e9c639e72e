/*
 * Client-side view of a ListItem. content and text both start as the item's Text, and the
 * remaining properties stay at their defaults until set.
 */
using System.Web.UI.WebControls;

namespace Bet.AppBase.UI {
    public class JListItem {
        public JListItem(ListItem item) {
            this.content = item.Text;
            this.text = item.Text;
        }
        public string content { get; set; }
        public string text { get; set; }
        public string searchText { get; set; }
        public string cssClass { get; set; }

        public bool isDisabled { get; set; }
        public bool isExtraItem { get; set; }

        public string onclick { get; set; }

    }
}

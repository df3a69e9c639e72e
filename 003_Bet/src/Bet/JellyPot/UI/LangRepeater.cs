/*
 * Repeats a template once for each defined language and binds each item to its Language, so
 * controls inside resolve that language through LangControlUtils. The current language can use a
 * separate CurrentLang template. Binding happens in DataBind, or at PreRender when nothing was
 * bound earlier.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
	   
using GalviRen;

namespace Bet.JellyPot.UI {
	public class LangRepeater : System.Web.UI.WebControls.Repeater {
		#region atributy
		public ITemplate Lang {
			get { return this.ItemTemplate; }
			set { this.ItemTemplate = value; }
		}
		public ITemplate Item {
			get { return this.ItemTemplate; }
			set { this.ItemTemplate = value; }
		}
		public ITemplate CurrentLang { get; set; }
        protected bool _isBinded;
		#endregion

		public LangRepeater()
            : base() {
                _isBinded = false;
		}

        /// <summary>
        /// Left empty so that only DataBind creates items.
        /// </summary>
        protected override void CreateChildControls() {
        }

        public override void DataBind() {
            this.Controls.Clear();
            this.ChildControlsCreated = true;

			Language curLang = LangControlUtils.GetLangForControl(this);
			int i = 0;
			foreach (Language l in LangUtils.GetLanguages()) {
				ITemplate template = ItemTemplate;
				// A language with no applicable template gets no item, but i still advances, so an
				// item's index equals its position in the language list.
				if (l == curLang && CurrentLang != null) template = CurrentLang;
				if (template != null) {
					LangRepeaterItem item = new LangRepeaterItem(i,
						ListItemType.Item, this);
					item.DataItem = l;
					template.InstantiateIn(item);
					item.DataBind();
					this.Controls.Add(item);
				}
				i++;
			}
            _isBinded = true;
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            if (!_isBinded) DataBind();
        }

	}

	/// <summary>
	/// NamingContainer returns the repeater when that is a naming container, so the language lookup
	/// can climb from an item to the repeater's ancestors.
	/// </summary>
	class LangRepeaterItem : RepeaterItem {

		protected Control _container;

		public LangRepeaterItem(int index, ListItemType itemType, Control container) : base(index, itemType) {
			_container = container;
		}


		public override Control Parent {
			get {
				return _container;
			}
		}

		public override Control NamingContainer {
			get {
				if (_container is INamingContainer) return _container;
				return _container.NamingContainer;
			}
		}
	}

}

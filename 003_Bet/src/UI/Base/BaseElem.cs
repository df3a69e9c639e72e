/*
 * Abstract base for HTML-rendering web controls that exposes common attributes (class, style,
 * title, mouse and key handlers) as properties backed by getAtt and setAtt. Just before rendering,
 * Render decides whether to add id and lang attributes, then hands off to base rendering.
 */
using System.Web.UI;
using GalviRen;
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
	public abstract class BaseElem : BaseControl, IHtmlControl, IControlAttsEvents, IControlAttsIdForClient
	{
		public bool writeID { get; set; }
		public string idForClient { get; set; }
		public bool writeLang { get; set; }

		public string Class {
			get { return getAtt("class"); }
			set { setAtt("class", value); }
		}

		public string style {
			get { return getAtt("style"); }
			set { setAtt("style", value); }
		}

		public string title {
			get { return getAtt("title"); }
			set { setAtt("title", value); }
		}

		public string onclick {
			get { return getAtt("onclick"); }
			set { setAtt("onclick", value); }
		}

		public string ondblclick {
			get { return getAtt("ondblclick"); }
			set { setAtt("ondblclick", value); }
		}

		public string onmousedown {
			get { return getAtt("onmousedown"); }
			set { setAtt("onmousedown", value); }
		}

		public string onmouseup {
			get { return getAtt("onmouseup"); }
			set { setAtt("onmouseup", value); }
		}

		public string onmouseover {
			get { return getAtt("onmouseover"); }
			set { setAtt("onmouseover", value); }
		}

		public string onmousemove {
			get { return getAtt("onmousemove"); }
			set { setAtt("onmousemove", value); }
		}

		public string onmouseout {
			get { return getAtt("onmouseout"); }
			set { setAtt("onmouseout", value); }
		}

		public string onkeypress {
			get { return getAtt("onkeypress"); }
			set { setAtt("onkeypress", value); }
		}

		public string onkeydown {
			get { return getAtt("onkeydown"); }
			set { setAtt("onkeydown", value); }
		}

		public string onkeyup {
			get { return getAtt("onkeyup"); }
			set { setAtt("onkeyup", value); }
		}


		/// <summary>
		/// View state is switched off, and no id attribute is written unless a caller asks for one.
		/// </summary>
		public BaseElem() {
			EnableViewState = false;
			writeID = false;
		}

		protected override void Render(HtmlTextWriter w) {
			if(Visible) {
				// A non-empty idForClient wins and turns writeID on. For example, idForClient
				// "box1" with writeID false renders id="box1". Otherwise writeID alone copies the
				// server ID.
				if(!Strings.IsNullOrEmpty(idForClient)) {
					writeID = true;
				}
				else if(writeID) {
					idForClient = ID;
				}
				if(writeID)
					setAtt("id", idForClient);

				if(writeLang) {
					// The language is the one LangControlUtils resolves for this control, and it
					// is written as its ISO name.
					var lang = LangControlUtils.GetLangForControl(this);
					setAtt("lang", LangUtils.LangIsoName(lang));
				}
			}
			// The attribute steps above are skipped when Visible is false, but base.Render is
			// called either way.
			base.Render(w);
		}
	}
}

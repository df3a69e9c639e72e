/*
 * Shows an EmailForm's validation messages as one block of text, hidden unless the form reported
 * errors on this request.
 */
using System;
using System.Web.UI;

using Bet.JellyPot;
using GalviRen;
using Bet.WebUtils;

namespace Bet.JellyPot.UI.EmailForms {
	[ParseChildren(true)]
	public class ErrMsgs : BaseElem {

		#region properties

		protected string _separator;
		public string separator {
			get { return _separator; }
			set { _separator = value; }
		}

		protected string _itemFormat;
		public string itemFormat {
			get { return _itemFormat; }
			set { _itemFormat = value; }
		}

		protected String _text;
		protected Boolean _isVisible;

		#endregion

		public String Tag {
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Applies itemFormat to each message in place, replacing {msg}, then joins them with
		/// separator. For example, "&lt;li&gt;{msg}&lt;/li&gt;" with messages A and B and no
		/// separator gives "&lt;li&gt;A&lt;/li&gt;&lt;li&gt;B&lt;/li&gt;".
		/// </summary>
		internal void Show (string[] errMsgs) {

			if (errMsgs == null || errMsgs.Length == 0) return;

			if (itemFormat != null && _itemFormat != "") {
				for (int i = 0; i < errMsgs.Length; i++)
					errMsgs[i] = itemFormat.Replace("{msg}", errMsgs[i]);
			}
			if (separator == null) separator = "";
			_text = Strings.Join(separator, errMsgs);

			Visible = true;
			_isVisible = true;
		}


		#region initialization

		public ErrMsgs() {
			_isVisible = false;
		}

		protected override void OnInit(EventArgs e) {
			EmailForm.RegisterEmailErrControl(this);
		}


		/// <summary>
		/// The form calls Show in its own OnLoad, which runs before its children's, so the flag set
		/// there survives this line. _isVisible is a plain field, so every request starts hidden.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			Visible = _isVisible;
		}

		#endregion

		#region rendering 

		protected override void RenderContents(HtmlTextWriter w) {
			w.Write(_text);
		}

		#endregion

	}


}

/*
 * Provides a drop-down field for an EmailForm whose items come from markup, a collection or a text
 * node. The email uses the selected item's text, while the collection row uses its encoded value.
 * Verify both checks the item source and fills Items from it. Valide runs the configured
 * validation against the selected value.
 */
using System;
using System.Web.UI;
using System.Xml;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;

namespace Bet.JellyPot.UI.EmailForms {
	public class Select : StringSelect, IEmailControl {

		#region properties

		public string name { get { return ID; } }

		public ValidationType validateAs { get; set; }

		public string validateData { get; set; }

		public string errText { get; set; }
		public string errTextValue { get; set; }

		public string targetField { get; set; }
		public bool asReference { get; set; }

		/// <summary>
		/// The display text goes into the email, while EncodedValue below uses the item value for
		/// the collection.
		/// </summary>
		public string TextValue { get { return SelectedItem.Text; } }
		public string EncodedValue {
			get { return ValidationUtils.EncodedValue(validateAs, validateData, Value); }
		}

		bool IEmailControl.allowHtml { get { return true; } }

		public string sourceCollection { get; set; }
		public string sourceCol { get { return sourceCollection; } set { sourceCollection = value; } }
		public string sourceField { get; set; }
		public string sourceText { get; set; }

		#endregion

		public Select() {
			EnableViewState = true;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (ID == null)
				throw new CmsArgumentException("Control <f:select> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!Page.IsPostBack)
				Reset();
		}

		#region IEmailControl

		void IEmailControl.Verify(ref ErrCol errs) {

			// Items given in markup exclude both other sources, and nothing is loaded in that
			// case.
			if (Items.Count > 0) {
				if (sourceCollection != null) errs.Add("Select *{0}* nesmí mít zároveň určeny položky výčtem a specifikován atribut *sourceCollection*.", ID);
				if (sourceText != null) errs.Add("Select *{0}* nesmí mít zároveň určeny položky výčtem a specifikován atribut *sourceText*.", ID);
				return;
			}
			
			if (sourceCollection != null) {

				if (sourceText != null) {
					errs.Add("Select *{0}* nesmí mít zároveň určeny atributy *sourceCollection* a *sourceText*.", ID);
					return;
				}
				
				Collection col = null;
				try {
					col = Collection.Get(LangControlUtils.GetLangForControl(this), sourceCollection);
				} catch (CmsVariableNameException) {
					errs.Add("Select *{0}* odkazuje na neexistujici kolekci *{1}*.", ID, sourceCollection);
					return;
				}

				string fn = sourceField;
				// An empty sourceField falls back to the first field of the collection's item
				// type.
				if (fn == null || fn == "") fn = col.itemType[0].fieldName;
				if (col.itemType[fn].isEmptyType) {
					errs.Add("Select *{0}* odkazuje na neexistuji pole *{2}* v kolekci *{1}*.", ID, sourceCollection, sourceField);
					return;
				}

				Items.Clear();
				foreach (Variable v in col) {
					string s = v.GetField(fn).Value(LangControlUtils.GetLangForControl(this));
					// With asReference, the item value is the encoded row id (empty for an id of
					// zero or less) and the text is the field value. Otherwise both value and text
					// are the field value.
					if (asReference) {
						string code = v.id <= 0 ? "" : VarIdUtils.CodeInt(v.id);
						AddItem(code, s);
					}
					else {
						AddItem(s, s);
					}
				}
				return;
			}
			else if (sourceText!=null)  {

				XmlNode node = TextUtils.GetNode(LangControlUtils.GetLangForControl(this), sourceText);
				if (node == null || node.NodeType != XmlNodeType.Element) {
					errs.Add("Select *{0}* v atributu sourceText odkazuje na neexistujici text *{1}*.", ID, sourceText);
					return;
				}

				Items.Clear();
				// Each element child of the text node becomes one item, with its inner XML as both
				// value and text. Other node types are ignored.
				foreach (XmlNode n in node.ChildNodes) {
					if (n.NodeType == XmlNodeType.Element)
						AddItem(n.InnerXml, n.InnerXml);
				}
				return;
			}

			errs.Add("Select *{0}* nemá určen žádný zdroj pro své položky (chybí atribut sourceCollection nebo sourceText)", ID);

		}

		public bool Valide() {
			string s = Value;
			bool b = true;
			// Validation may rewrite the value through the ref argument, and the result is written
			// back to the selection.
			b = b && ValidationUtils.IsInputValid(validateAs, validateData, ref s);
			Value = s;
			MarkAsValid(b);
			return b;
		}

		/// <summary>
		/// Adds or removes the notValid CSS class so styling can flag the field.
		/// </summary>
		public void MarkAsValid(bool ok) {
			if (ok) CssClass = CssUtils.RemoveClass(CssClass, "notValid");
			else CssClass = CssUtils.AddClass(CssClass, "notValid");
		}

		#endregion

		/// <summary>
		/// Called on the first request and by EmailForm after a send with reset; selects the first
		/// item.
		/// </summary>
		public void Reset() {
			SelectedIndex = 0;
		}

		#region IEmailControl Members

		void IEmailControl.ProcessData() {
		}

		#endregion
	}
}

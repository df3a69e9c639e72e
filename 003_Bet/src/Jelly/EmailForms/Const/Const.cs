/*
 * Supplies a hidden field for an EmailForm that renders nothing. Its value comes from the current
 * request, project settings, the clock or the language, or is set in code. It registers itself
 * with the enclosing EmailForm in OnInit. During submission the form reads TextValue for the email
 * and EncodedValue for the collection row. Only the Code type keeps state: SetValue stores the
 * value in view state, so it is still there on the postback that submits the form. Every other
 * type is computed afresh on each read.
 */
using System;
using System.Web.UI;

using Bet.AppBase;
using GalviRen;
using Bet.WebUtils;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.UI.EmailForms {

	public class Const : Control, IEmailControl {

		#region typy

		/// <summary>
		/// Selects what TextValue returns. constType is an automatic property and is not kept in
		/// view state, so it has to come from markup or be set on every request.
		/// </summary>
		public enum ConstTypeType {

			///<summary>Adresa klienta.</summary>
			IP,
			///<summary>Jeho identifikace.</summary>
			UserAgent,

			///<summary>Nazev projektu.</summary>
			ProjectName,
			///<summary>Titulek projektu.</summary>
			ProjectTitle,

			///<summary>Jméno serveru.</summary>
			ServerName,
			///<summary>Jméno serveru a cesta do kořenového adresáře.</summary>
			FullServerName,

			///<summary>Datum ve tvaru dd.mm.rrrr</summary>
			Date,
			///<summary>Datum a čas ve tvaru dd.mm.rrrr hh:nn</summary>
			DateTime,

			///<summary>Zadaná hodnota kódování.</summary>
			Code,
			///<summary>Jazyk.</summary>
			Language,
			///<summary>Titulek jazyka.</summary>
			LanguageTitle,

			///<summary>Aktuální url.</summary>
			Url,
			///<summary>Url po zpracování pomocí URL rewritingu.</summary>
			ProcessedUrl,
			///<summary>Aktuální url i se jménem serveru.</summary>
			FullUrl,
			///<summary>Url po zpracování pomocí URL rewritingu se jménem serveru.</summary>
			FullProcessedUrl
		}

		#endregion

		#region properties

		/// <summary>
		/// Backs the Code type. It is stored in view state so a value set on an earlier request
		/// reaches the submitting postback.
		/// </summary>
		protected string _value {
			get { return (string)ViewState["value"]; }
			set { ViewState["value"] = value; }
		}

		protected ValidationType _validateType {
			get { return (ValidationType)Conv.ToEnum(typeof(ValidationType), ViewState["validateType"]); }
			set { ViewState["validateType"] = value; }
		}

		public ConstTypeType constType { get; set; }

		public string name { get { return ID; } }

		/// <summary>
		/// Only Code and Date are validated. Code uses the type given to SetValue and Date is
		/// checked as a date; every other type returns None, so its computed value passes
		/// unchecked.
		/// </summary>
		public ValidationType validateAs {
			get { 
				if (constType == ConstTypeType.Code) return _validateType;
				if (constType == ConstTypeType.Date) return ValidationType.Date;
				else return ValidationType.None;
			}
		}

		public string validateData { get { return null; } }

		public string TextValue {
			get {

				if (constType == ConstTypeType.Code)
					return _value;

				// Returns the direct client address. When an X-Forwarded-For header is present,
				// its value is appended after a comma, so host address A with header value B gives
				// "A, B".
				if (constType == ConstTypeType.IP) {
					var ip = System.Web.HttpContext.Current.Request.UserHostAddress;
					var ip2 = Conv.ToStringN(System.Web.HttpContext.Current.Request.Headers["X-Forwarded-For"]);
					if (ip2 != "") ip += ", " + ip2;
					return ip;
				}

				if (constType == ConstTypeType.UserAgent)
					return System.Web.HttpContext.Current.Request.UserAgent;

				if (constType == ConstTypeType.ProjectName)
					return Glob.projectName;
				if (constType == ConstTypeType.ProjectTitle)
					return Glob.projectTitle;

				if (constType == ConstTypeType.ServerName)
					return Glob.CurrentRequest.url.server;
				if (constType == ConstTypeType.FullServerName)
					return Glob.CurrentRequest.url.fullServerName;

				if (constType == ConstTypeType.Date)
					return DateUtils.CZdate(DateTime.Now.Date);
				if (constType == ConstTypeType.DateTime)
					return DateTimeType.Encode(DateTime.Now);

				// Uses the language resolved for this control, so the result follows the page the
				// control sits on.
				if (constType == ConstTypeType.Language)
					return LangControlUtils.GetLangForControl(this).name;
				if (constType == ConstTypeType.LanguageTitle) {
					var l = LangControlUtils.GetLangForControl(this);
					var d = LangDefinition.Get(l);
					return d.title;
				}

				if (constType == ConstTypeType.Url)
					return Glob.CurrentRequest.originalUrl.fullUrl;
				if (constType == ConstTypeType.ProcessedUrl)
					return Glob.CurrentRequest.url.fullUrl;

				if (constType == ConstTypeType.FullUrl)
					return Glob.CurrentRequest.originalUrl.fullUrlWithServer;
				if (constType == ConstTypeType.FullProcessedUrl)
					return Glob.CurrentRequest.url.fullUrlWithServer;

				// Reached only for a type value not handled by any branch above.
				return null;
			}
		}

		public string EncodedValue {
			get { return ValidationUtils.EncodedValue(validateAs, validateData, TextValue); }
		}

		public string targetField { get; set; }

		#endregion

		/// <summary>
		/// For the value to be sent it must be set before the submitting postback's Load. Both the
		/// value and the validation type go to view state.
		/// </summary>
		public void SetValue(string value, ValidationType type) {
			_value = value;
			_validateType = type;
		}

		/// <summary>
		/// With no error texts, HTML always allowed and Valide always true, a Const never blocks a
		/// submission.
		/// </summary>
		public string errText { get { return null; } }
		public string errTextValue { get { return null; } }
		bool IEmailControl.allowHtml { get { return true; } }

		void IEmailControl.Verify(ref ErrCol errCol) {
		}

		bool IEmailControl.Valide() { return true; }

		/// <summary>
		/// The id is required because it becomes the name under which the value appears in the
		/// email data.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (ID == null)
				throw new CmsArgumentException("Control <f:const> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		/// <summary>
		/// Renders nothing, so the value never reaches the browser.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter w) {
		}

		void IEmailControl.Reset() {
		}

		void IEmailControl.MarkAsValid(bool ok) {
		}

		void IEmailControl.ProcessData() {
		}


	}
}

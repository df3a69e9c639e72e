/*
 * Hosts a data-entry form whose child controls register themselves with it. On a valid submission
 * it stores their values as a row in a collection, queues an email, or both, and then calls an
 * optional method. Children find the form by walking their naming-container chain and add
 * themselves to _formControls or _formErrControls in their OnInit, which runs when the form
 * instantiates its template. In OnLoad the form checks its configuration on the first request. It
 * then looks for the posted key named after its ID, which SendButton produces, validates every
 * field, processes the data and switches templates. The wasSent flag in view state keeps the sent
 * state across later postbacks.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

using Bet.AppBase;
using GalviRen;
using Bet.WebUtils;

/*
 * Komentář:
 * 
 * Základní možnost je komunikace s databází: formulář pošle requestem
 * řádek se svými políčky do určené kolekce, odkud je pak v CMSku zpracován.
 * 
 * Další možnost je posílání maliku.
 * 
 * Mal se posílá pouze při post backu, aby se vyhlo situaci, kdy se formulář
 * emailem odešle automaticky (např. prefetcherem) a pak neměl uživatel šanci
 * vstoupit na stránku.
 * 
 */


namespace Bet.JellyPot.UI.EmailForms {
	[ParseChildren(true)]
	public class EmailForm: BaseElem, INamingContainer, IContainerable {

		#region members

		protected ITemplate _formTemplate;
		/// <summary>
		/// Vykreslí se, když je formulář viditelný.
		/// </summary>
		public ITemplate FormTemplate { get { return _formTemplate; } set { _formTemplate = value; } }
		/// <summary>
		/// Vykreslí se, když je formulář viditelný.
		/// </summary>
		public ITemplate Form { get { return _formTemplate; } set { _formTemplate = value; } }

		protected ITemplate _sentTemplate;
		/// <summary>
		/// Vykreslí se po odeslání formuláře.
		/// </summary>
		public ITemplate SentTemplate { get { return _sentTemplate; } set { _sentTemplate = value; } }
		/// <summary>
		/// Vykreslí se po odeslání formuláře.
		/// </summary>
		public ITemplate Sent { get { return _sentTemplate; } set { _sentTemplate = value; } }

		protected ITemplate _errTemplate;
		public ITemplate ErrTemplate { get { return _errTemplate; } set { _errTemplate = value; } }
		public ITemplate Err { get { return _errTemplate; } set { _errTemplate = value; } }

		public string container { get; set; }

		public string emailTemplate { get; set; }
		public string targetCollection { get; set; }

		/// <summary>
		/// Filled by the children's registration calls, in the order their OnInit runs.
		/// </summary>
		protected List<IEmailControl> _formControls;
		protected List<ErrMsgs> _formErrControls;

		/// <summary>
		/// Once true, later postbacks skip sending, and CreateChildControls builds the sent
		/// template instead of the form.
		/// </summary>
		protected bool wasSent {
			get { return Conv.ToBool(ViewState["wasSent"]); }
			set { ViewState["wasSent"] = value; }
		}

		public virtual EmailFormMode mode { get; set; }

		public Bet.AppBase.Mail.Format emailFormat { get; set; }

		public bool resetOnSend { get; set; }
		
		public string unvalidContentErrTextSrc { get; set; }

		public string unvalidContentErrText { 
			get { return unvalidContentErrTextSrc; }
			set { unvalidContentErrTextSrc = value; }
		}

		public string unvalidContentErrTextValue { get; set; }

		public bool preserveFormPath { get; set; }

		public string afterMethod { get; set; }

		#endregion

		#region interface

		/// <summary>
		/// Adds every registered control to the email data by name and TextValue. A File or FileJQ
		/// control that is marked for attachment and holds a file also adds its full path as an
		/// attachment named by its TextValue.
		/// </summary>
		protected EmailFormData GetMailData() {
			var d = new EmailFormData();
			foreach (var ec in _formControls) {
				d.Add(ec.name, ec.TextValue);

				var fc = ec as File;
				if (fc != null) {
					if (fc.attachToMail && fc.isFileAttached)
						d.AddAtt(fc.TextValue, fc.fullPath);
				}
				else {
					var fcJQ = ec as FileJQ;
					if (fcJQ != null)
					if (fcJQ.attachToMail && fcJQ.isFileAttached)
						d.AddAtt(fcJQ.TextValue, fcJQ.fullPath);
				}
			}
			return d;
		}

		/// <summary>
		/// Only controls with a targetField become columns, and they contribute EncodedValue rather
		/// than TextValue. For example, a Select stores its item value here while the email shows
		/// its item text.
		/// </summary>
		protected EmailFormData GetCollectionData() {
			var d = new EmailFormData();
			foreach (var ec in _formControls) {
				if (ec.targetField != null)
					d.Add(ec.targetField, ec.EncodedValue);
			}
			return d;
		}

		/// <summary>
		/// A name starting with a dot is relative to the enclosing container: container variable
		/// "shop" with targetCollection ".orders" gives "shop.orders".
		/// </summary>
		internal string GetTargetColName() {
			if (targetCollection == null) return null;

			var s = targetCollection;			
			if (s.StartsWith_ext(".")) {
				var select = ControlUtils.GetContainerVarName(this, NotFoundMode.Error);
				if (select == null)
					throw new CmsArgumentException("EmailForm: pokud název cílové kolekce začíná tečkou, musí být control EmailForm umístěn v rámci Containeru.");

				s = select + s;
			}
			return s;
		}

		#region overrides

		/// <summary>
		/// Any access to Controls first builds the template, so the children exist and have
		/// registered before anyone reads them.
		/// </summary>
		public override ControlCollection Controls {
			get {
				EnsureChildControls();
				return base.Controls;
			}
		}

		#endregion

		public IEmailControl[] EmailControls { get { 
			EnsureChildControls();
			return _formControls.ToArray(); 
		} }

		public ErrMsgs[] ErrControls { get { 
			EnsureChildControls();
			return _formErrControls.ToArray(); 
		} }

		public static void RegisterEmailControl(IEmailControl c) {
			var ef = GetEmailForm(c);
			if (ef == null)
				throw new CmsException("Control {0} (in {1}) musí být umístěn uvnitř controlu EmailForm", c.GetType().Name, ControlUtils.AspContainer(c));
			ef._formControls.Add(c);
		}

		/// <summary>
		/// Compares names without regard to case. It returns the control already registered under
		/// that name, or adds c and returns null when c is the first.
		/// </summary>
		public static IEmailControl RegisterEmailControlOnce(IEmailControl c) {
			var ef = GetEmailForm(c);
			if (ef == null)
				throw new CmsException("Control {0} (in {1}) musí být umístěn uvnitř controlu EmailForm", c.GetType().Name, ControlUtils.AspContainer(c));
			foreach (var cc in ef._formControls) {
				if (Strings.Compare(cc.name, c.name, Case.Insenzitive))
					return cc;
			}
			ef._formControls.Add(c);
			return null;
		}

		public static void RegisterEmailErrControl(ErrMsgs c) {
			var ef = GetEmailForm(c);
			if (ef == null)
				throw new CmsException("Control {0} (in {1}) musí být umístěn uvnitř controlu EmailForm", c.GetType().Name, ControlUtils.AspContainer(c));
			ef._formErrControls.Add(c);
		}

		public static string RegisterEmailSendControl(SendButton c) {
			var ef = GetEmailForm(c);
			if (ef == null)
				throw new CmsException("Control {0} (in {1}) musí být umístěn uvnitř controlu EmailForm", c.GetType().Name, ControlUtils.AspContainer(c));
			return ef.ID;
		}

		protected static EmailForm GetEmailForm(IEmailControl c) {
			return GetEmailForm((Control)c);
		}

		/// <summary>
		/// Starts at the control's naming container, not the control itself, and returns null when
		/// no ancestor is an EmailForm. The walk can stop on an EmailForm because EmailForm is
		/// itself a naming container.
		/// </summary>
		public static EmailForm GetEmailForm(Control c) {
			Control cc = c.NamingContainer;
			while (cc != null) {
				if (cc is EmailForm) break;
				cc = cc.NamingContainer;
			}
			return (EmailForm)cc;
		}

		#endregion

		#region initialization

		public EmailForm() {
			_formControls = new List<IEmailControl>();
			_formErrControls = new List<ErrMsgs>();
			_tag = "div";
			EnableViewState = true;
			emailFormat = Mail.Format.Plain;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			VirtualForm.Register(this);
		}


		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Points the page form's action at the URL before rewriting, so a postback returns to
			// the address the user saw. This is skipped when preserveFormPath is set.
			if (Page.Form != null && !preserveFormPath)
				Page.Form.Action = Glob.CurrentRequest.originalUrl.fullUrl;
			// Building the template here makes the children register before the configuration
			// check and the submission below read the lists.
			EnsureChildControls();
			ZkontrolujForm();

			var odeslat = ZkusOdeslat();
			if (odeslat) ZmenZobrazeni();
		}

		/// <summary>
		/// After a send without reset, later requests build the sent template, so the form is not
		/// shown again.
		/// </summary>
		protected override void CreateChildControls() {
			base.CreateChildControls();
			if (wasSent && !resetOnSend)
				ApplyTemplate(_sentTemplate);
			else
				ApplyTemplate(_formTemplate);
		}

		#endregion

		#region processing of posted form

		/// <summary>
		/// Kontroluje, zda konfigurace formuláře splňuje potřebná pravidla.
		/// </summary>
		protected void ZkontrolujForm() {
			
			// Runs only on the first request. In Development a bad configuration throws; elsewhere
			// it is logged and the page goes on rendering.
			if (!Page.IsPostBack) {

				EmailFormVerifier i = new EmailFormVerifier(this);
				i.Verify();

				if (!i.IsValid) {
					if (Glob.runMode == RunMode.Development) 
						throw new ConfigException("EmailForm", String.Format("Konfigurace emailového formuláře *{0}* nesplňuje potřebná pravidla.", ID), i.ErrMsgs);
					else {
						var e = new ErrorStruct(ErrType.Error, String.Format("Chybná definicice emailového formuláře *{0}*.", ID),
							Strings.Join(Environment.NewLine, i.ErrMsgs));
						ErrorUtils.EvidujChybu(e);
					}
				}
			}
		}

		/// <summary>
		/// Zjistí, zda byl formulář odeslán (request obsahuje hodnotu pod id
		/// formuláře, kterou nastavuje SendButton). Pokud ano a všechna pole
		/// projdou validací, data uloží, případně odešle emailem.
		/// </summary>
		protected bool ZkusOdeslat() {

			bool proved = false;

			// A send is tried only on a postback that carries the form's ID as a posted key, which
			// SendButton's name attribute supplies, and only if the form was not already sent.
			if (Page.IsPostBack && !wasSent) {
				if (Page.Request.Form[ID] != null)
					proved = true;
			}
			
			var csGood = false;

			if (proved) {

				var errs = new List<string>();
				var ok = true;
				// Every control is checked even after one fails, so all messages are collected.
				// The HTML check runs first, and a field that fails it skips Valide.
				foreach (var sc in _formControls) {
					var actOk = sc.allowHtml || !EmailFormUtils.ContainsHtmlTags(sc.TextValue);
					if (!actOk) {
						sc.MarkAsValid(false);
						errs.Add(UnvalidErrText(sc));
					}
					else {
						actOk = sc.Valide();
						if (!actOk) 
							errs.Add(ErrMsg(sc));
					}

					ok &= actOk;
				}

				if (ok) {

					foreach (var sc in _formControls) 
						sc.ProcessData();

					// Sets the Cx.DisableCxCaching item for the rest of this request once the data
					// has been accepted.
					if (System.Web.HttpContext.Current != null) {
						System.Web.HttpContext.Current.Items[Cx.DisableCxCaching] = true;
					}

					// uložení

					#region uložení

					Variable newVariable = null;

					// newVariable stays null when no target collection is set, and afterMethod
					// then receives null as the row.
					if (targetCollection != null) {

						var tName = GetTargetColName();

						newVariable = EmailFormUtils.SaveToCollection(
							tName, LangControlUtils.GetLangForControl(this),
							GetCollectionData()
						);
					}
					// The email is built from the template and the mail data. The definition
					// looked up by this form's ID then fills in its remaining settings, and its
					// server's queue receives the message.
					if (mode == EmailFormMode.SendEmail) {

						var m = EmailFormUtils.FormatEmail(
							LangControlUtils.GetLangForControl(this),
							emailTemplate, 
							GetMailData(), 
							emailFormat
						);

						var fd = EmailFormDefinition.GetDefinition(ID);
						fd.FillInto(LangControlUtils.GetLangForControl(this), m);

						fd.server.AddToQueue(m, null, null);
					}

					// The method is resolved against the ASP container and called with this form
					// and with arguments holding the mail data and the saved row.
					if (afterMethod != null && afterMethod != "") {
						var mArgs = new EmailFormEventArgs();
						mArgs.data = GetMailData();
						mArgs.v = newVariable;
						Intro.MethodObject(afterMethod, ControlUtils.AspContainer(this), new object[] { this, mArgs });
					}
					
					csGood = true;
					#endregion uložení

				}
				// On failure every registered message control is shown the same list.
				if (!ok) foreach (var ec in _formErrControls)
					ec.Show(errs.ToArray());
			}
			// True only when every step ran; an exception during saving or sending propagates out
			// of this method.
			return csGood;
		}

		protected void ZmenZobrazeni() {
			// With resetOnSend the form stays usable: the fields return to their defaults and the
			// sent template is appended after them. Otherwise the form is replaced by the sent
			// template.
			if (resetOnSend) {
				wasSent = false;

				foreach (var ec in _formControls) 
					ec.Reset();

				AddTemplate(_sentTemplate);
			}
			else {
				wasSent = true;
				ApplyTemplate(_sentTemplate);
			}
		}

		protected void ApplyTemplate(ITemplate t) {
			// Uses base.Controls rather than the overriding property, which would call
			// EnsureChildControls. Setting ChildControlsCreated stops a later EnsureChildControls
			// from rebuilding over the chosen template.
			base.Controls.Clear();
			if (t != null) t.InstantiateIn(this);
			ChildControlsCreated = true;
		}

		protected void AddTemplate(ITemplate t) {
			if (t != null) t.InstantiateIn(this);
		}

		#endregion

		#region messages

		/// <summary>
		/// errText is a text key resolved in the control's language and takes precedence over the
		/// literal errTextValue.
		/// </summary>
		public string ErrMsg(IEmailControl c) {
			string s = c.errTextValue;
			if (c.errText != null)
				s = TextUtils.GetText(LangControlUtils.GetLangForControl(this), c.errText);
			return s;
		}

		public string UnvalidErrText(IEmailControl c) {
			string s = TextControlUtils.GetText(this, unvalidContentErrTextValue, unvalidContentErrTextSrc);

			// Falls back to a built-in message chosen by the field's language: Czech for "cz" or
			// "cs", English otherwise. In both, {0} becomes the field name.
			if (s == null) {

				Language lang = LangControlUtils.GetLangForControl((Control)c);
				if (lang.name == "cz" || lang.name == "cs")
					s = "Pole {0} obsahuje nepovolený obsah.";
				else
					s = "Disallowed content in control {0}.";
			}

			s = String.Format(s, c.name);
			return s;
		}
		#endregion
	}
}

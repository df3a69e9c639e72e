//css_ref ../DllTorteNo.dll;
//css_ref ../DllTorteNoUI.dll;

using System;
using System.Web;

using System.Collections.Generic;
using System.Linq;

using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.UI
{
	// Stránka která zasílá file
	public class SecureImgDownload : System.Web.UI.Control, ISecureRuleSet, System.Web.UI.INamingContainer
	{
		/// <summary>
		/// The same mask is passed to Crypto both when image IDs are coded into links and when the
		/// i query value is decoded, so both sides depend on this one value.
		/// </summary>
		protected const string codeMask = "seulqrnfyobtgdvh";
		//=============================================================

		#region GetImgLink

		public static string GetSimpleImgLink(string downloadPage, int imgID)
		{
			return GetImgLink(downloadPage, imgID, null, true);
		}

		public static string GetSimpleImgLink(string downloadPage, int imgID, bool asDownload)
		{
			return GetImgLink(downloadPage, imgID, null, asDownload);
		}

		public static string GetImgLink(string downloadPage, int imgID, string sizeName)
		{
			return GetImgLink(downloadPage, imgID, sizeName, true);
		}

		/// <summary>
		/// Builds the link from the app path, the page and the coded image ID. A null or whitespace
		/// size name adds no s parameter, and asDownload=false adds m=2. Example: page
		/// "download/default.aspx", size "big", asDownload false gives AppPath +
		/// "download/default.aspx?i=&lt;code&gt;&amp;s=big&amp;m=2".
		/// </summary>
		public static string GetImgLink(string downloadPage, int imgID, string sizeName, bool asDownload)
		{
			string tmpImgID = Crypto.CodeInt9(imgID, codeMask);
			string suffix1 = (sizeName == null || sizeName.Trim() == "") ? "" : "&s=" + sizeName;		// velikost
			string suffix2 = asDownload? "" : "&m=2";													// skrytý parametr s módem
			string imgLink = $"{Glob.AppPath}{downloadPage}?i={tmpImgID}{suffix1}{suffix2}";
			return imgLink;
		}
		#endregion

		//=============================================================
		#region Atributy kontroly

		public string type { get; set; }			// typ, který obsahuje definici obrázku (field má přednost)
		public string field { get; set; }		// název proměnné a přesný název pole (když je uvedeno, tak má přednost před type)
		public string size { get; set; }			// název velikosti popisující img

		public bool asTest { get; set; }
		protected bool isTestMode { get { return GetTestMode(); } }

		/// <summary>
		/// Reads the request-wide flag stored by RegisterTestMode. In Release it is always false,
		/// and a missing value (-1) also counts as off.
		/// </summary>
		protected bool GetTestMode()
		{
			if (Glob.runMode == RunMode.Release) return false;

			int info = System.Web.HttpContext.Current.Items[Cx.SecureControlTestMode].ToInt(-1);
			return info == 1;
		}

		/// <summary>
		/// The first control of the request stores its asTest value (1 or 0) for all later
		/// controls. A later control that asks for test mode records a parse error instead, which
		/// forces status 500.
		/// </summary>
		protected void RegisterTestMode()
		{
			if (Glob.runMode == RunMode.Release) return;
			int info = System.Web.HttpContext.Current.Items[Cx.SecureControlTestMode].ToInt(-1);
			if (asTest && info != -1)
			{
				RegisterParseErr("Atribut asTest=true může mít nastaven pouze první control.");
				return;
			}
			if (info == -1)
			{
				info = asTest ? 1 : 0;
				System.Web.HttpContext.Current.Items[Cx.SecureControlTestMode] = info;
			}
		}

		/// <summary>
		/// _405 (nothing relevant found) is also what status returns when no value has been stored
		/// for the request yet.
		/// </summary>
		protected enum Status { _405=0, _404, _403, _200, _500 }

		protected Status status
		{
			get
			{
				var s = System.Web.HttpContext.Current.Items[Cx.SecureControlStatusI].ToEnum(Status._405);
				return s;
			}
		}

		/// <summary>
		/// Status is shared by every control of the request and only moves up the order 405 &lt;
		/// 404 &lt; 403 &lt; 200 &lt; 500; a lower value is ignored. Example: one control sets 403
		/// and a later one sets 200, so the final status is 200. Once 500 is set, nothing replaces
		/// it.
		/// </summary>
		protected void SetStatus(Status s)
		{
			var old = status;
			var ok =
				s == Status._500 ||
				(s == Status._200 && old != Status._500) ||
				(s == Status._403 && (old == Status._404 || old == Status._405)) ||
				(s == Status._404 && old == Status._405) ||
				(s == Status._405 && old == Status._405);

			if (ok) System.Web.HttpContext.Current.Items[Cx.SecureControlStatusI] = s;
		}

		/// <summary>
		/// Hraje stejnou roli jako ZasliImg. Jednu z těch metod je zapotřebí vyvolat jako konec 
		/// výpočtu v kódu.
		/// </summary>
		protected void AnswerNotFound()
		{
			// In Release the not-found answer is sent at once. In other modes only 404 is
			// recorded, and Render reports it later.
			SetStatus(Status._404);

			if (Glob.runMode == RunMode.Release)
			{
				SecureUtils.NotFound();
			}
		}
		#endregion

		//=============================================================

		#region OnLoad

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Runs first so that isTestMode is already settled when JsemRelevatni reads it.
			RegisterTestMode();

			var sInfo = SecureImgInfo.Get();
			// Requests carrying only an f value are left to other code. The control hides itself,
			// so Render writes nothing.
			if(sInfo.isOtherObject)
			{
				// Image file download on url "f/x.jpg" is glob presenter job
				this.Visible = false;
				return;
			}

			// Image file download on url "image.jpg" or "download/123456.jpg" is handled by this presenter "download/default.aspx"
			if (sInfo.imgInfo == null)
			{
				// kód je v proceduru
				AnswerNotFound();
			}

			// When imgInfo is null, JsemRelevatni returns false, so after the 404 above the code
			// takes the not-relevant branch.
			var relevatni = JsemRelevatni(sInfo);
			if (relevatni)
			{
				// Rules are collected fresh for this control before evaluation. A failing result
				// records 403, which SetStatus drops if another control has already reached 200.
				GetRules();
				var ok = VyhodnotRules(sInfo);
				if (ok)
				{
					// OK bylo by mozne vyslat file
					SetStatus(Status._200);
				}
				else
				{
					SetStatus(Status._403);
				}
			}
			else
			{
				// In Debug the rules of a non-matching control are still bound, so errors in their
				// definitions get reported. Setting 405 only keeps the status at 405 and never
				// lowers it.
				if (Glob.runMode == RunMode.Debug)
				{
					GetRules();
					SetStatus(Status._405);
				}
			}
		}

		/// <summary>
		/// A control matches when its type or field attribute points at the requested image field.
		/// If size is set, the requested size name must also equal it.
		/// </summary>
		protected bool JsemRelevatni(SecureImgInfo sInfo)
		{
			bool relevatni = false;

			if (sInfo.imgInfo == null) return false;
			if (type != null)
			{
				if (Glob.runMode == RunMode.Debug)
					CheckType();	// kontrola definice kvůli chybám pro programatora

				string[] ss = PathUtils.SplitVF(type);
				// Direct match: the variable's type name equals the first part of type, and the
				// image field name equals the second part.
				if (sInfo.v.varType.name == ss[0] && sInfo.imgInfo.fieldName == ss[1]) relevatni = true;

				// Collection items arrive with field name item, in a variable whose type is the
				// second part plus InnerVarType. Such an item matches when its parent variable has
				// the type from the first part. Example: parts Gallery and photos match an item
				// variable of type photosInnerVarType under a Gallery variable.
				if (!relevatni && sInfo.imgInfo.fieldName == "item" &&
					sInfo.v.varType.name == ss[1] + "InnerVarType" && !sInfo.v.varPath.isRoot)
				{
					var varP = Variable.Get(sInfo.v.parentName);
					if (varP.varType.name == ss[0]) relevatni = true;
				}
			}

			if (field != null)
			{
				if (Glob.runMode == RunMode.Debug)
					CheckVarPath();   // kontrola definice kvůli chybám pro programatora

				string[] ss = PathUtils.SplitVF(field);
				// field is compared with the variable's type path, not its type name. A whole
				// field value equal to the type path matches collection items named item.
				if (sInfo.v.typePath == ss[0] && sInfo.imgInfo.fieldName == ss[1]) relevatni = true;

				if (!relevatni && sInfo.v.typePath == field && sInfo.imgInfo.fieldName == "item") relevatni = true;
			}


			// A size attribute narrows any match from type or field: a different requested size
			// makes the control irrelevant.
			if (size != null && size != sInfo.sizeName) relevatni = false;

			if (isTestMode & relevatni) RegisterInfoMsg("Bylo použito pravidlo {0}.", GetPravidloName());

			return relevatni;
		}

		/// <summary>
		/// CheckType and CheckVarPath resolve the attribute to a CmsVarType and hand it to
		/// CheckDefinition. They run only in Debug and report problems as parse errors.
		/// </summary>
		protected bool CheckType()
		{
			var ss = PathUtils.SplitVF(type);

			CmsVarType varType = CmsVarType.Get(ss[0]);
			bool bTypeOK = CheckDefinition(varType, ss[1], "type", type);

			return bTypeOK;
		}

		protected bool CheckVarPath()
		{
			var ss = PathUtils.SplitVF(field);

			// field holds a variable path, so it is turned into a type path before the type
			// lookup.
			string varTypePath = CmsVarType.ParseTypePath(ss[0], CmsVarType.ParseOptions.IncludeEditRights);
			CmsVarType varType = CmsVarType.Get(varTypePath);
			bool bFieldOK = CheckDefinition(varType, ss[1], "field", field);

			return bFieldOK;
		}

		/// <summary>
		/// Returns false and records a parse error in each of these cases: the type is missing; the
		/// field is missing; the field is not one of the four image kinds; or the size attribute
		/// does not fit the field. Img, ImgColItem and ImgCollection need size to be among their
		/// size names, and SimpleImg allows no size.
		/// </summary>
		protected bool CheckDefinition(CmsVarType type, string fieldName, string attName, string attValue)
		{
			bool result = !(
				type == null ||
				type[fieldName].isEmptyType ||
				type[fieldName].typeName != CmsFieldTypeName.SimpleImg &&
				type[fieldName].typeName != CmsFieldTypeName.Img &&
				type[fieldName].typeName != CmsFieldTypeName.ImgColItem &&
				type[fieldName].typeName != CmsFieldTypeName.ImgCollection
			);

			// varType musí existovat
			if (type == null)
			{
				RegisterParseErr("Typ určený v atributu {0} controlu SecureImg neexistuje ({0}=\"{1}\").", attName, attValue);
				result = false;
			}
			else
			{
				var fType = type[fieldName];

				// fieldType musí existovat
				if (fType.isEmptyType)
				{
					RegisterParseErr("Pole určené atributem {0} controlu SecureImg v rámci daného typu neexistuje ({0}=\"{1}\").", attName, attValue);
					result = false;
				}
				else if (
					fType.typeName != CmsFieldTypeName.SimpleImg &&
					fType.typeName != CmsFieldTypeName.Img &&
					fType.typeName != CmsFieldTypeName.ImgColItem &&
					fType.typeName != CmsFieldTypeName.ImgCollection)
				{
					RegisterParseErr("Pole určené atributem {0} controlu SecureImg musí typu SimpleImg, Img nebo ImgCollection ({0}=\"{1}\").", attName, attValue);
					result = false;
				}
				else
				{
					// speciální kontrola pro Img a ImgColItem
					if (fType.typeName == CmsFieldTypeName.Img || fType.typeName == CmsFieldTypeName.ImgColItem)
					{
						if (size != null)	// ale musí existovat untaged obrázek
						{
							ImgType fImgType = (ImgType)fType;
							if (!Arr.Contains(fImgType.sizeNames, size))
							{
								RegisterParseErr("Velikost {2} uvedená v atributu size controlu SecureImg neexistuje ({0}=\"{1}\").", attName, attValue, size);
								result = false;
							}
						}
					}

					// speciální kontrola pro ImgCollection a SimpleImg
					if (fType.typeName == CmsFieldTypeName.ImgCollection)
					{
						if (size != null)	// ale musí existovat untaged obrázek
						{
							ImgCollectionType fImgColType = (ImgCollectionType)fType;
							if (!Arr.Contains(fImgColType.sizeNames, size))
							{
								RegisterParseErr("Velikost {2} uvedená v atributu size controlu SecureImg neexistuje ({0}=\"{1}\").", attName, attValue, size);
								result = false;
							}
						}
					}
					else if (fType.typeName == CmsFieldTypeName.SimpleImg)
					{
						if (size != null)	// ale musí existovat untaged obrázek
						{
							RegisterParseErr("Control SecureImg odkazuje na pole typu SimpleImg. U tohoto pole nelze používat atribut size ({0}=\"{1}\").", attName, attValue);
							result = false;
						}
					}
				}
			}
			return result;
		}
		#endregion

		//=============================================================

		#region Rules

		protected List<SecureRule> _rules;
		/// <summary>
		/// RegisterRule adds to this list, so the list has to be created before DataBind and before
		/// any RegisterRule call, or Add would run on null.
		/// </summary>
		protected void GetRules()
		{
			_rules = new List<SecureRule>();
			DataBind();
		}

		public void RegisterRule(SecureRule c)
		{
			_rules.Add(c);
		}

		/// <summary>
		/// Access is granted only when there is at least one rule, the variable exists and every
		/// rule passes. All rules are evaluated even after a failure, so each name error gets
		/// recorded.
		/// </summary>
		protected bool VyhodnotRules(SecureImgInfo sInfo)
		{
			if (_rules.Count == 0) return false;
			if (sInfo.v == null) return false;

			bool ok = true;
			foreach (var c in _rules)
			{
				bool v = false;
				try
				{
					v = SecureControlUtils.VyhodnotPrava(Glob.Lang, c, sInfo.v);
				}
				catch (CmsVariableNameException ex)
				{
					// A rule marked skipValidation counts as passed when its variable name cannot
					// be resolved. Otherwise the message becomes a parse error and the status
					// turns to 500.
					if (c.skipValidation) v = true;
					else RegisterParseErr(ex.Message);
				}
				ok &= v;
			}
			return ok;
		}

		protected void ValideRule(SecureRule c)
		{
		}
		#endregion

		//=============================================================

		#region Download

		protected void KonecRelease()
		{
			// Maps the final shared status to a response: 200 sends the file, 403 and 405 deny,
			// 404 answers not found, and 500 goes to the error page.
			if (status == Status._500)
			{
				ErrorPages.GoTo500();
			}
			else if (status == Status._200)
			{
				this.ZasliImg();
			}
			else if (status == Status._403)
			{
				SecureUtils.Deny();
			}
			else if (status == Status._404)
			{
				SecureUtils.NotFound();
			}
			else if (status == Status._405)
			{
				SecureUtils.DenyForced();
			}
		}

		protected void KonecDebug()
		{
			// Same mapping as in Release, except that 500 returns an error image carrying the
			// collected messages.
			if (status == Status._500)
			{
				string msgOut = Strings.Join(Environment.NewLine, PopulateMsgs());
				ErrImg.Write(500, msgOut);
			}
			else if (status == Status._200)
			{
				this.ZasliImg();
			}
			else if (status == Status._403)
			{
				SecureUtils.Deny();
			}
			else if (status == Status._404)
			{
				SecureUtils.NotFound();
			}
			else if (status == Status._405)
			{
				SecureUtils.DenyForced();
			}
		}

		protected void KonecTest()
		{
			// Test mode never sends the file. Every status, 200 included, is answered with an
			// error image carrying the messages, and 405 is written with code 403 plus an
			// explanation line.
			var status = this.status;

			string msgOut = Strings.Join(Environment.NewLine, PopulateMsgs());

			if (status == Status._500)
			{
				ErrImg.Write(500, msgOut);
			}
			else if (status == Status._200)
			{
				ErrImg.Write(200, msgOut);
			}
			else if (status == Status._403)
			{
				ErrImg.Write(403, msgOut);
			}
			else if (status == Status._404)
			{
				msgOut = "Obrazek nebyl nalezen." + Environment.NewLine + msgOut;
				ErrImg.Write(404, msgOut);
			}
			else if (status == Status._405)
			{
				msgOut = "Žádná definice downloadu nebyla pro tento obrázek shledána jako relevatní." + Environment.NewLine + msgOut;
				ErrImg.Write(403, msgOut);
			}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Hidden controls, which serve requests for other objects, write nothing.
			if (!this.Visible) return;

			// Every visible control renders from the same shared status. Any run mode other than
			// Release or Debug is denied.
			if (Glob.runMode == RunMode.Release)
			{
				this.KonecRelease();
			}
			else if (Glob.runMode == RunMode.Debug && !isTestMode)
			{
				this.KonecDebug();
			}
			else if (Glob.runMode == RunMode.Debug && isTestMode)
			{
				this.KonecTest();
			}
			else SecureUtils.DenyForced();
		}
		#endregion

		//=============================================================

		#region Výstup

		internal static void ZasliImg(ImgInfo imgInfo, bool asDownload)
		{
			// The content type comes from the local file name. Only download mode adds the
			// Content-Disposition header with the original name; inline mode leaves the name to
			// the URL.
			var resultFile = imgInfo.fullLocalName;
			var contentMime = MimeUtils.GetMime(resultFile);

			if (asDownload)
			{
				// Je-li mode nastaven na inline, pak nelze nastavit název souboru, tento se bere z URL
				HttpContext.Current.Response.ContentType = contentMime;
				DownloadUtils.AddContentDispositionHeader(imgInfo.originalName);
			}
			else
			{
				HttpContext.Current.Response.ContentType = contentMime;
			}
			DownloadUtils.SendFileToResponseStream(imgInfo.fullLocalName);
			RedirectUtils.End();
		}

		protected void ZasliImg()
		{
			// Uses the request's cached image info, so the file and the mode are the ones parsed
			// from the query string.
			var sInfo = SecureImgInfo.Get();
			ZasliImg(sInfo.imgInfo, sInfo.asDownload);
		}

		protected void RegisterParseErr(string msg, params object[] args)
		{
			RegisterParseErr(string.Format(msg, args));
		}

		protected void RegisterParseErr(string msg)
		{
			// Any parse error forces status 500 for the rest of the request, since SetStatus lets
			// nothing replace it.
			SetStatus(Status._500);

			// Error messages are collected in one list per request, created by the first error.
			var errMsgs = (List<string>)System.Web.HttpContext.Current.Items[Cx.SecureControlErrMsgs];
			if (errMsgs == null)
			{
				errMsgs = new List<string>();
				System.Web.HttpContext.Current.Items[Cx.SecureControlErrMsgs] = errMsgs;
			}
			errMsgs.Add(msg);
		}

		protected void RegisterInfoMsg(string msg, params object[] args)
		{
			RegisterInfoMsg(string.Format(msg, args));
		}

		protected void RegisterInfoMsg(string msg)
		{
			// Info messages go to a request-wide list kept apart from the errors.
			var errMsgs = (List<string>)System.Web.HttpContext.Current.Items[Cx.SecureControlMsgs];
			if (errMsgs == null)
			{
				errMsgs = new List<string>();
				System.Web.HttpContext.Current.Items[Cx.SecureControlMsgs] = errMsgs;
			}
			errMsgs.Add(msg);
		}

		protected string[] PopulateMsgs()
		{
			// Errors take precedence: info messages are returned only when no error list exists,
			// and an empty array when neither list exists.
			var errMsgs = (List<string>)System.Web.HttpContext.Current.Items[Cx.SecureControlErrMsgs];
			if (errMsgs == null) errMsgs = (List<string>)System.Web.HttpContext.Current.Items[Cx.SecureControlMsgs];
			if (errMsgs == null) return new string[0];

			return errMsgs.ToArray();
		}

		/// <summary>
		/// Describes the control by the attributes it has set, for messages. Example: type "A.b"
		/// and size "big" give "type=A.b size=big".
		/// </summary>
		protected string GetPravidloName()
		{
			List<string> r = new List<string>();
			if (type != null) r.Add( string.Format("type={0}", type));
			if (field != null) r.Add(string.Format("field={0}", field));
			if (size != null) r.Add(string.Format("size={0}", size));

			return Strings.Join(" ", r.ToArray());
		}
		#endregion

		//====================================

		protected class SecureImgInfo
		{
			public int imgID { get; protected set; }
			public ImgInfo imgInfo { get; protected set; }
			public string sizeName { get; protected set; }

			public Variable v { get; protected set; }

			public bool asDownload { get; protected set; }
			public bool isOtherObject { get; protected set; }

			protected SecureImgInfo() {}
			/// <summary>
			/// Parses the query string once per request and caches the result, so every control on
			/// the page sees the same image info.
			/// </summary>
			public static SecureImgInfo Get()
			{
				var sInfo = (SecureImgInfo)System.Web.HttpContext.Current.Items[Cx.SecureImgInfo];
				if (sInfo == null)
				{
					sInfo = GetFromRequest();
					System.Web.HttpContext.Current.Items[Cx.SecureImgInfo] = sInfo;
				}
				return sInfo;
			}

			protected static SecureImgInfo GetFromRequest()
			{
				var sInfo = new SecureImgInfo();

				var code = System.Web.HttpContext.Current.Request.QueryString["i"];
				var fileCode = System.Web.HttpContext.Current.Request.QueryString["f"];
				// Only an f value without an i value marks another object, and then nothing else
				// is parsed.
				if(Strings.IsNullOrEmpty(code) && !Strings.IsNullOrEmpty(fileCode))
				{
					sInfo.isOtherObject = true;
					return sInfo;
				}
				sInfo.imgID = 0;

				// A code that fails to decode leaves imgID at 0 instead of throwing.
				try { sInfo.imgID = Crypto.DecodeInt9(code, codeMask); } catch { }
				// m=2 selects inline display; any other or missing value means download.
				sInfo.asDownload = !(System.Web.HttpContext.Current.Request.QueryString["m"].ToInt() == 2);

				sInfo.sizeName = System.Web.HttpContext.Current.Request.QueryString["s"].ToStringN();
				// A size name picks the sized image; without one, the simple-image lookup is used.
				if (sInfo.sizeName != "")
				{
					sInfo.imgInfo = Bet.JellyPot.ImgInfo.Get(sInfo.imgID, sInfo.sizeName);
				}
				else
				{
					sInfo.imgInfo = Bet.JellyPot.ImgInfo.GetForSimpleImg(sInfo.imgID);
				}
				if (sInfo.imgInfo != null)
				{
					// The image info is dropped when its variable is not found, so OnLoad treats
					// the request as not found.
					sInfo.v = Variable.GetById(sInfo.imgInfo.varID, NotFoundMode.FakeNull);
					if (sInfo.v == null) sInfo.imgInfo = null;
				}
				return sInfo;
			}
		}
	}
}

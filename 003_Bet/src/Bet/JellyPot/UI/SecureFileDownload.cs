/*
 * Guards file downloads on an ASP.NET page, where several instances of the control can share one
 * page and each covers files picked by variable type or type path plus field name. During Load
 * every visible instance reads the same request-wide SecureFileInfo, checks whether the requested
 * file is its concern, evaluates its rules and pushes a status into HttpContext.Items, where a
 * priority scheme keeps the strongest result. At Render the accumulated status becomes the
 * response: the file is streamed, denied or reported missing, or diagnostics are written in debug
 * and test modes. Test mode, status and messages are shared only through that per-request state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.JellyPot.UI {
    public class SecureFileDownload : Control, ISecureRuleSet, INamingContainer {
        /// <summary>
        /// The same mask is used by GetFileLink to encode an ID and by GetFromRequest to decode it,
        /// so the two must stay identical.
        /// </summary>
        protected const string codeMask = "uvioxajqzyshpcwe";
        /// <summary>
        /// Null until GetRules runs, so RegisterRule may only be called after it.
        /// </summary>
        protected List<SecureRule> _rules;

        /// <summary>
        /// Builds the download URL with the encoded file ID in the f parameter and m=2 when the
        /// file should open in the browser. For example, GetFileLink("Download.aspx", 42, true)
        /// gives AppPath + "Download.aspx?f=&lt;encoded 42&gt;&amp;m=2".
        /// </summary>
        public static string GetFileLink(string downloadPage, int fileID, bool directOpen) {
            string i9 = Crypto.CodeInt9(fileID, codeMask);
            string modeQ = directOpen ? "&m=2" : "";
            string link = string.Format("{0}{1}?f={2}{3}", Glob.AppPath, downloadPage, i9, modeQ);
            return link;
        }

        // == properties
        public string type { get; set; }
        public string field { get; set; }
        public bool asTest { get; set; }

        /// <summary>
        /// Recomputed from HttpContext.Items on every read, so a mode set later by another control
        /// is seen.
        /// </summary>
        protected bool isTestMode { get { return GetTestMode(); } }

        // == methods
        protected bool GetTestMode() {
            if (Glob.runMode == RunMode.Release)
                return false;

            // The shared value is -1 while no control has registered, 0 for normal and +1 for
            // test. Only +1 means test mode.
            int m = Conv.ToInt(HttpContext.Current.Items[Cx.SecureControlTestMode], -1);
            return m == +1;
        }

        /// <summary>
        /// Only the first control on the request decides the test mode, from its own asTest. A
        /// later control with asTest=true records a parse error, which forces status 500.
        /// </summary>
        protected void RegisterTestMode() {
            if (Glob.runMode == RunMode.Release)
                return;
     
            int m = Conv.ToInt(HttpContext.Current.Items[Cx.SecureControlTestMode], -1);
            if (asTest == true && m != -1) {
                RegisterParseErr("Atribut asTest=true může mít nastaven pouze první control.");
                return;
            }

            if (m == -1) {
                m = asTest ? +1 : 0;
                HttpContext.Current.Items[Cx.SecureControlTestMode] = m;
            }
        }

        // == status - prepis 500, prepis 200, prepis 403, prepis 404, nic nemeni 405

        protected enum Status { _405, _404, _403, _200, _500 }

        /// <summary>
        /// Defaults to 405 when no control has stored a status yet, so 405 is the starting point of
        /// the priority chain.
        /// </summary>
        protected Status status {
            get {
                Status status = Conv.ToEnum(HttpContext.Current.Items[Cx.SecureControlStatusF], Status._405);
                return status;
            }
        }

        /// <summary>
        /// Priority from strongest to weakest is 500, 200, 403, 404, 405, except that a 403 cannot
        /// replace a 200. For example, control A sets 403 and control B sets 200, giving 200. A
        /// later 403 from control C leaves 200, because 403 only replaces 404 or 405. Any single
        /// grant therefore wins over denials from other controls.
        /// </summary>
        protected void SetStatus(Status s) {
            Status cs = status;
            bool prepis =
                s == Status._500 ||
                (s == Status._200 && cs != Status._500) ||
                (s == Status._403 && (cs == Status._404 || cs == Status._405)) ||
                (s == Status._404 && cs == Status._405) ||
                (s == Status._405 && cs == Status._405);

            if (prepis) HttpContext.Current.Items[Cx.SecureControlStatusF] = s;
        }

        /// <summary>
        /// Outside Release the 404 is only recorded, and the response is produced later in Render.
        /// </summary>
        protected void AnswerNotFound() {
            SetStatus(Status._404);
            if (Glob.runMode == RunMode.Release)
                SecureUtils.NotFound();
        }

        // metody
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Must run before rules are evaluated, because JsemRelevatni reads isTestMode to log
            // the matching rule.
            RegisterTestMode();

            SecureFileInfo info = SecureFileInfo.Get();
            // A request carrying the i parameter targets something else, so the control hides
            // itself and Render does nothing.
            if (info.isOtherObject) {
                Visible = false;
                return;
            }

            if (info.fileInfo == null) {
                AnswerNotFound();
            }

            // Also false when fileInfo is null, so a missing file keeps its 404: the Debug
            // branch's 405 cannot override it.
            bool jr = JsemRelevatni(info);
            if (jr) {
                // Rules reach _rules through RegisterRule during data binding, so the list must be
                // reset before each evaluation.
                GetRules();
                bool vr = VyhodnotRules(info);
                if (vr) {
                    SetStatus(Status._200);
                } else {
                    SetStatus(Status._403);
                }
            } else if (Glob.runMode == RunMode.Debug) {
                // kvuli prechodzimu stavu, kdy se control nasazi pred definicema v configu
                GetRules();
                SetStatus(Status._405);
            }
        }

        /// <summary>
        /// A file is relevant when either the type or the field attribute matches, and both checks
        /// can set the result. In Debug mode each attribute's definition is validated first, and a
        /// bad definition records a 500 error.
        /// </summary>
        protected bool JsemRelevatni(SecureFileInfo sInfo) {
            bool r = false;
            if (sInfo.fileInfo == null) return false;

            // na zakl. type
            if (type != null) {
                if (Glob.runMode == RunMode.Debug)
                    CheckType();

                // pp[0] is compared with the variable's type name and pp[1] with the file's field
                // name.
                string[] pp = PathUtils.SplitVF(type);
                if (sInfo.v.varType.name == pp[0] && sInfo.fileInfo.fieldName == pp[1]) {
                    r = true;
                }

                // item
                if (!r) {
                    // at tohle je jenom pro wordprocessor v 1.6
                    if (sInfo.fileInfo.fieldName == "item" && sInfo.v.varType.name == pp[1] + "InnerVarType" && !sInfo.v.varPath.isRoot) {
                        // Fallback match: the file sits in the item field of a non-root variable
                        // whose type name is pp[1] + "InnerVarType", and the parent variable has
                        // type pp[0].
                        Variable v2 = Variable.Get(sInfo.v.parentName);
                        if (v2.varType.name == pp[0]) {
                            r = true;
                        }
                    }
                }
            }


            // na zakl. field
            if (field != null) {
                if (Glob.runMode == RunMode.Debug)
                    CheckVarPath();

                // Matches on the variable's type path in ff[0] and the file's field name in ff[1].
                // The fallback accepts a type path equal to the whole field attribute when the
                // file is in the item field.
                string[] ff = PathUtils.SplitVF(field);
                if (sInfo.v.typePath == ff[0] && sInfo.fileInfo.fieldName == ff[1]) {
                    r = true;
                }

                // item
                if (!r) {
                    if (sInfo.v.typePath == field && sInfo.fileInfo.fieldName == "item") {
                        r = true;
                    }
                }
            }

            // logovani testu
            if (isTestMode & r) {
                RegisterInfoMsg("Bylo použito pravidlo {0}.", GetPravidloName());
            }

            return r;
        }

        protected bool CheckType() {
            string[] pp = PathUtils.SplitVF(type);
            CmsVarType t = CmsVarType.Get(pp[0]);
            bool b = CheckDefinition(t, pp[1], "type", type);
            return b;
        }

        protected bool CheckVarPath() {
            string[] pp = PathUtils.SplitVF(field);
            // Unlike CheckType, the first part is parsed as a type path, including edit rights,
            // before the type lookup.
            string typePath = CmsVarType.ParseTypePath(pp[0], CmsVarType.ParseOptions.IncludeEditRights);
            CmsVarType t = CmsVarType.Get(typePath);

            bool b = CheckDefinition(t, pp[1], "field", field);
            return b;
        }

        /// <summary>
        /// Returns false and records a 500 error when the type is missing, the field is absent from
        /// it, or the field is neither File nor FileCollection.
        /// </summary>
        protected bool CheckDefinition(CmsVarType type, string fieldName, string attName, string attValue) {
            bool r = true;
            if (type == null) {
                RegisterParseErr("Typ určený v atributu {0} controlu SecureFile neexistuje ({0}=\"{1}\").", attName, attValue);
                r = false;
            } else {
                CmsFieldType ft = type[fieldName];
                if (ft.isEmptyType) {
                    RegisterParseErr("Pole určené atributem {0} controlu SecureFile v rámci daného typu neexistuje ({0}=\"{1}\").", attName, attValue);
                    r = false;
                }
                else if (ft.typeName != CmsFieldTypeName.File && ft.typeName != CmsFieldTypeName.FileCollection) {
                    RegisterParseErr("Pole určené atributem {0} controlu SecureFile musí typu File nebo FileCollection ({0}=\"{1}\").", attName, attValue);
                    r = false;
                }
            }

            return r;
        }

        protected void GetRules() {
            _rules = new List<SecureRule>();
            DataBind();
        }

        public void RegisterRule(SecureRule c) {
            _rules.Add(c);
        }

        /// <summary>
        /// Every registered rule must pass. An empty rule list or a missing variable denies access.
        /// </summary>
        protected bool VyhodnotRules(SecureFileInfo sInfo) {
            if (_rules.Count == 0)
                return false; // kdyz nejsou pravidla

            if (sInfo.v == null)                
                return false; // kdyz neni dobre nastaveno Variable
            
            bool r = true;
            foreach (SecureRule c in _rules) {
                bool rule = false;
                try {
                    // Only CmsVariableNameException is caught here. With skipValidation the rule
                    // counts as passed; otherwise it counts as failed and records a 500 error. Any
                    // other exception propagates.
                    rule = SecureControlUtils.VyhodnotPrava(Glob.Lang, c, sInfo.v);
                } catch (CmsVariableNameException ex) {
                    if (c.skipValidation) {
                        rule = true;
                    } else {
                        RegisterParseErr(ex.Message);
                    }
                }
                r &= rule;
            }
            return r;
        }

        protected void ValideRule(SecureRule c) {
            
        }

        /// <summary>
        /// Maps the final shared status to the real response. All instances read the same status
        /// because OnLoad of every control has already run.
        /// </summary>
        protected void KonecRelease() {
            Status s = status;

            if (s == Status._500) {
                ErrorPages.GoTo500();
            } else if (s == Status._200) {
                ZasliFile();
            } else if (s == Status._403) {
                SecureUtils.Deny();
            } else if (s == Status._404) {
                SecureUtils.NotFound();
            } else if (s == Status._405) {
                SecureUtils.DenyForced();
            }
        }

        /// <summary>
        /// Same as KonecRelease except for 500, which shows the collected error messages instead of
        /// the error page.
        /// </summary>
        protected void KonecDebug() {
            Status s = status;

            if (s == Status._500) {
                string msg = Strings.Join("<br />", PopulateMsgs());
                WriteMsg(500, msg);
            } else if (s == Status._200) {
                ZasliFile();
            } else if (s == Status._403) {
                SecureUtils.Deny();
            } else if (s == Status._404) {
                SecureUtils.NotFound();
            } else if (s == Status._405) {
                SecureUtils.DenyForced();
            }
        }

        /// <summary>
        /// Writes the status and messages instead of acting. A 405 is shown as 403 with an
        /// explanation that no definition was relevant.
        /// </summary>
        protected void KonecTest() {
            Status s = status;
            string msg = Strings.Join("<br />", PopulateMsgs());

            if (s == Status._500) {
                WriteMsg(500, msg);
            } else if (s == Status._200) {
                WriteMsg(200, msg);
            } else if (s == Status._403) {
                WriteMsg(403, msg);
            } else if (s == Status._404) {
                msg = "Soubor nebyl nalezen.<br />" + msg;
                WriteMsg(404, msg);                
            } else if (s == Status._405) {
                msg = "Žádná definice downloadu nebyla pro tento soubor shledána jako relevatní.<br />" + msg;
                WriteMsg(403, msg);
            }
        }

        /// <summary>
        /// The status is only printed as text in the body. Ten spaces repeated 105 times add 1050
        /// characters of padding before the response is ended.
        /// </summary>
        protected void WriteMsg(int status, string msg) {
            // popisek testu
            Page.Response.Write(string.Format("Page status: {0}<br />&nbsp;<br />", status));

            // popisky controlu
            Page.Response.Write(msg);

            Page.Response.Write(Strings.Repeat("          ", 105));

            RedirectUtils.End();
        }

        /// <summary>
        /// Release always takes the real path, and Debug picks KonecDebug or KonecTest by test
        /// mode. Any other run mode is force-denied.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            if (!Visible)
                return;

            if (Glob.runMode == RunMode.Release) {
                KonecRelease();
                return;
            }
            
            if (Glob.runMode == RunMode.Debug && !isTestMode) {
                KonecDebug();
                return;
            }

            if (Glob.runMode == RunMode.Debug && isTestMode) {
                KonecTest();
                return;
            }

            SecureUtils.DenyForced();
        }

        protected void ZasliFile() {
            SecureFileInfo info = SecureFileInfo.Get();
            ZasliFile(info.fileInfo, info.directOpen);
        }

        /// <summary>
        /// The MIME type comes from the stored local file name. The Content-Disposition header with
        /// the original name is skipped only when directOpen is set and the extension is openable;
        /// for example, directOpen with ext "PDF" matches pdf case-insensitively, so no header is
        /// added.
        /// </summary>
        internal static void ZasliFile(FileInfo fileInfo, bool directOpen) {
            string mime = MimeUtils.GetMime(fileInfo.fullLocalName);
            HttpContext.Current.Response.ContentType = mime;

            if (!directOpen || !IsOpenable(fileInfo.ext)) {
                DownloadUtils.AddContentDispositionHeader(fileInfo.originalName);
            }

            DownloadUtils.SendFileToResponseStream(fileInfo.fullLocalName);
            RedirectUtils.End();
        }

        protected static bool IsOpenable(string ext) {
            string[] openables = { "pdf", "jpg", "jpeg", "png", "gif", "svn" };
            foreach (string o in openables) {
                if (Strings.Compare(ext, o, Case.Insenzitive))
                    return true;
            }

            return false;
        }

        protected void RegisterParseErr(string msg, params object[] args) {
            RegisterParseErr(string.Format(msg, args));
        }

        /// <summary>
        /// Any parse error forces status 500, which no later SetStatus can replace. Messages
        /// accumulate in one request-wide list.
        /// </summary>
        protected void RegisterParseErr(string msg) {
            SetStatus(Status._500);

            List<string> errMsgs = (List<string>)HttpContext.Current.Items[Cx.SecureControlErrMsgs];
            if (errMsgs == null) {
                errMsgs = new List<string>();
                HttpContext.Current.Items[Cx.SecureControlErrMsgs] = errMsgs;
            }
            errMsgs.Add(msg);
        }

        protected void RegisterInfoMsg(string msg, params object[] args) {
            RegisterInfoMsg(string.Format(msg, args));
        }

        protected void RegisterInfoMsg(string msg) {
            List<string> infoMsgs = (List<string>)HttpContext.Current.Items[Cx.SecureControlMsgs];
            if (infoMsgs == null) {
                infoMsgs = new List<string>();
                HttpContext.Current.Items[Cx.SecureControlMsgs] = infoMsgs;
            }
            infoMsgs.Add(msg);
        }

        /// <summary>
        /// Returns the error messages when any error was registered and the info messages only
        /// otherwise, never both lists together.
        /// </summary>
        protected string[] PopulateMsgs() {
            List<string> ml = (List<string>)HttpContext.Current.Items[Cx.SecureControlErrMsgs];
            if (ml == null) {
                ml = (List<string>)HttpContext.Current.Items[Cx.SecureControlMsgs];
            }

            if (ml == null)
                return new string[] { };

            return ml.ToArray();
        }

        /// <summary>
        /// For type "T" and field "F" this gives "type=T field=F". An unset attribute is simply
        /// left out.
        /// </summary>
        protected string GetPravidloName() {
            List<string> sb = new List<string>();
            if (type != null)
                sb.Add(string.Format("type={0}", type));
            if (field != null)
                sb.Add(string.Format("field={0}", field));

            return Strings.Join(" ", sb.ToArray());
        }

        // == Secure File info - 1 instatnce na request ==
        protected class SecureFileInfo {
            public int fileID { get; protected set; }
            public FileInfo fileInfo { get; protected set; }
            public Variable v { get; protected set; }
            public bool directOpen { get; protected set; }
            public bool isOtherObject { get; protected set; }

            protected SecureFileInfo() { }

            public static SecureFileInfo Get() {
                SecureFileInfo r = (SecureFileInfo)HttpContext.Current.Items[Cx.SecureFileInfo];
                if (r == null) {
                    r = GetFromRequest();
                    HttpContext.Current.Items[Cx.SecureFileInfo] = r;
                }
                return r;
            }

            protected static SecureFileInfo GetFromRequest() {
                SecureFileInfo info = new SecureFileInfo();
                string i9q = HttpContext.Current.Request.QueryString["f"];
                string iq = HttpContext.Current.Request.QueryString["i"];

                if (!Strings.IsNullOrEmpty(iq)) {
                    info.isOtherObject = true;
                    return info;
                }

                info.fileID = 0;

                try {
                    // A decode failure is swallowed and leaves fileID at 0, so the lookup below
                    // runs with ID 0.
                    info.fileID = Crypto.DecodeInt9(i9q, codeMask);
                } catch { }

                info.directOpen = Conv.ToInt(HttpContext.Current.Request.QueryString["m"]) == 2;
                info.fileInfo = FileInfo.Get(info.fileID);
                if (info.fileInfo != null) {
                    // A file whose owning variable cannot be found is treated as missing: fileInfo
                    // is cleared, which leads OnLoad to the 404 path.
                    info.v = Variable.GetById(info.fileInfo.varID, NotFoundMode.Null);
                    if (info.v == null)
                        info.fileInfo = null;
                }

                return info;
            }
        }
    }
}

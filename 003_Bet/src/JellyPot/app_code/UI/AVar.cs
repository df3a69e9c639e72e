/*
 * Renders a link, or the bare URL as text, that points at a page chosen by one to four container
 * variables. SetContent resolves the variables and builds the target URL from href or the current
 * request URL. HrefUtils then adjusts it for the application path and language, and
 * UrlRewriteModule rewrites it with the variables. Depending on mode, the control either becomes
 * an "a" tag, with optional CSS marks added by MakeMark, or stores the URL string in _text. Render
 * writes _text for the Text and Sitemap modes and uses the base rendering for the other modes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;
using Bet.AppBase;


namespace Bet.JellyPot.UI {
/// <summary>
/// Summary description for AVar
/// </summary>
public class AVar : BaseContainerable, IContainerable, ILinkControl, ILangContainerable, IControlAttsAtts {
    /// <summary>
    /// Holds the URL string computed in Text or Sitemap mode; Render writes it directly, with no
    /// tag or attributes.
    /// </summary>
    protected string _text;

    #region Atributy

    /// <summary>
    /// link na nějakou varku - například help
    /// </summary>
    public string href { get; set; }

    /// <summary>
    /// Fixed to Allways with no setter, so markup cannot change it and HrefUtils always sees this
    /// inclusion mode for AVar.
    /// </summary>
    public HrefUtils.IncludeVariableMode includeVariable {
        get {
            return HrefUtils.IncludeVariableMode.Allways;
        }
    }

    public bool preservePath { get; set; }
    public bool preserveLangDir { get; set; }


    public string secondContainer { get; set; }
    public string thirdContainer { get; set; }
    public string fourthContainer { get; set; }


    public string target { get { return getAtt("target"); } set { setAtt("target", value); } }

    public string mark { get; set; }

    public LinkControlMode mode { get; set; }

    #endregion






    #region Methods
    

    /// <summary>
    /// The main container is mandatory and throws if its variable is not found. The other three are
    /// looked up only when their attribute is set; otherwise they stay null, and CalculateUrl
    /// receives them as null.
    /// </summary>
    protected override void SetContent() {
        Variable var = null;
        Variable sec = null;
        Variable third = null;
        Variable fourth = null;

        //AVar vždy čte místní proměnnou pro určení
        var = this.GetContainerVariable(this.container, NotFoundMode.ThrowException, "(atribut Container)");
        if (this.secondContainer != null) {
            sec = this.GetContainerVariable(this.secondContainer, NotFoundMode.ThrowException, "(atribut secondContainer)");
        }
        if (this.thirdContainer != null) {
            third = this.GetContainerVariable(this.thirdContainer, NotFoundMode.ThrowException, "(atribut thirdContainer)");
        }
        if (this.fourthContainer != null) {
            fourth = this.GetContainerVariable(this.fourthContainer, NotFoundMode.ThrowException, "(atribut fourthContainer)");
        }

        // An id of -1 alone does not disable the link. The container expression must also contain
        // one of Variable.relativeFieldNames, in which case the control becomes a span with class
        // wiLinkDisabled and no URL is computed.
        if (var != null && var.id == -1) {
            //proměnná je prelinkovaná
            bool isPrelinked = false;
            if (this.container != null) {
                foreach (string fn in Variable.relativeFieldNames) {
                    if (this.container.Contains(fn)) {
                        isPrelinked = true;
                        break;
                    }
                }
            }
            if (isPrelinked) {
                _tag = "span";
                CssUtils.AddClass(this, "wiLinkDisabled");
                return;
            }
        }

        //Aplikace(dle modu) vypočítaného url 
        Url url = href != null && href != "" ? new Url(href) : Glob.CurrentRequest.url;
        // The language is resolved once and passed to both the app/language adjustment and the
        // rewrite, so both steps use the same language.
        Language lang = this.GetLang();
        Url siteUrl = HrefUtils.AdjustAppAndLang(this, url, lang);
        siteUrl = UrlRewriteModule.Current.CalculateUrl(lang, siteUrl, var, sec, third, fourth);

        //přidáme hash
		siteUrl.anchor = AttributeUtils.ReplaceVariables(this, siteUrl.anchor, "href");



        //npdle modu nastavíme atributy controlu
        if (this.mode == LinkControlMode.Anchor || this.mode == LinkControlMode.FullLink) {
            _tag = "a";

            // Anchor produces a server-relative href; FullLink prefixes the computed URL's
            // fullServerName, giving an absolute address.
            if (this.mode == LinkControlMode.Anchor) {
                setAtt("href", siteUrl.fullUrl);
            } else if (this.mode == LinkControlMode.FullLink) {
                setAtt("href", siteUrl.fullServerName + siteUrl.fullUrl);
            }

            // Marks are evaluated only in the two tag modes, since the text modes render no
            // element that could carry the classes.
            MakeMark(url, var);
        }
        if (this.mode == LinkControlMode.Text || this.mode == LinkControlMode.Sitemap) {
            // Text and Sitemap output only the URL string, so any child content would be lost; an
            // exception is thrown instead.
            if (this.Controls.Count > 0) {
                throw new CmsException("Control RpLink mode=\"text\" nesmí obsahovat žádný další obsah.");
            }
            _text = siteUrl.fullUrl;
            // Sitemap differs from Text only by the server-name prefix, which is taken from the
            // current request rather than from siteUrl.
            if (this.mode == LinkControlMode.Sitemap) {
                _text = Glob.CurrentRequest.url.fullServerName + _text;
            }
        }
    }


    /// <summary>
    /// Adds CSS classes for each parsed marker whose activity test passes. Here v is the main
    /// container variable, which the byVar and byVarGroup tests check. A null mark skips
    /// everything.
    /// </summary>
    protected void MakeMark(Url siteUrl, Variable v) {
        if (this.mark == null) {
            return;
        }
        // Syntax errors in mark raise an exception only in Debug; in other run modes the string
        // goes straight to Parse.
        if (Glob.runMode == RunMode.Debug) {
            MarkUtils.MarkValidateResult markParseInfo = MarkUtils.Valide(this.mark);
            if (!markParseInfo.isValid) {
                throw new CmsException(
                    "Chyba parsování hodnoty atributu *mark*. {0} (Control AVar in {1})",
                    Strings.Join("; ", markParseInfo.errMsgs),
                    ControlUtils.AspContainer(this));
            }
        }


        // Markers are evaluated independently: several can match, and each adds its own
        // classNames, so a mark with both a page marker and a variable marker may add both sets.
        MarkUtils.MarkInfo[] markers = MarkUtils.Parse(this.mark);
		foreach(MarkUtils.MarkInfo markInfo in markers) {
			if (markInfo.markType == MarkUtils.MarkType.byPage) {
                if (HrefUtils.IsHrefActive(siteUrl)) {
                    CssUtils.AddClass(this, markInfo.classNames);
                }
			} else if (markInfo.markType == MarkUtils.MarkType.byPageGroup) {
                if (HrefUtils.IsGroupHrefActive(siteUrl)) {
                    CssUtils.AddClass(this, markInfo.classNames);
                }
            } else if (markInfo.markType == MarkUtils.MarkType.byVirtualGroup) {
                if (HrefUtils.IsGroupHrefActiveByVirtualGroup(markInfo.vitualGroupName)) {
                    CssUtils.AddClass(this, markInfo.classNames);
                }
            } else if (markInfo.markType == MarkUtils.MarkType.byVar) {
                if (HrefUtils.IsVariableActive(v)) {
                    CssUtils.AddClass(this, markInfo.classNames);
                }
			} else if (markInfo.markType == MarkUtils.MarkType.byVarGroup) {
                if (HrefUtils.IsVariableGroupActive(v)) {
                    CssUtils.AddClass(this, markInfo.classNames);
                }
			}
		}
        
    }
    


    protected override void  Render(HtmlTextWriter w) {
        if (this.mode == LinkControlMode.Text || this.mode == LinkControlMode.Sitemap) {
            w.Write(_text);
        } else {
            base.Render(w);
        }
    }

    #endregion
}}

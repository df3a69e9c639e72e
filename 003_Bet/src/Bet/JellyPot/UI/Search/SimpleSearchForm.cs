/*
 * Renders a text box and a submit button for a site search. When that button is posted back, it
 * redirects to a configured results page with the typed text in the sq query parameter. The
 * control registers with VirtualForm during Init. On Load it first checks its configuration with
 * VerifyResultPage, which throws on any error, and only then reads the posted fields named by
 * searchInputId and searchButtonId, the same names RenderContents writes into the markup.
 */
namespace Bet.JellyPot.UI.Search
{
  using System;
  using System.Linq;
  using System.Web;
  using System.Web.UI;

  using GalviRen;

  public class SimpleSearchForm : BaseElem
  {

    public string resultPage { get; set; }
    public string buttonTextSrc { get; set; }
    public string buttonTextValue { get; set; }

    /// <summary>
    /// Form field names are built from the control ID, e.g. ID "top" gives "sfitop" and "sfbtop",
    /// so OnLoad finds its own posted values and forms with different IDs use different fields.
    /// </summary>
    protected string searchInputId { get { return string.Format("sfi{0}", this.ID); } }
    protected string searchButtonId { get { return string.Format("sfb{0}", this.ID); } }

    public new string Tag
    {
      get
      {
        return _tag;
      }
      set
      {
        _tag = value;
      }
    }


    /// <summary>
    /// Inicializuje instanci třídy <see cref="SimpleSearchForm"/>.
    /// </summary>
    public SimpleSearchForm()
      : base()
    {
      base._defaultTag = "div";
    }

    /// <summary>
    /// Obsluha události <see cref="Control.Init"/>
    /// </summary>
    /// <param name="e"> Data události</param>
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      VirtualForm.Register(this);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      TextControlUtils.CheckTextNodeVsLanguages(this, this.buttonTextSrc);
      VerifyResultPage();
      // A non-empty value under the button name means this form's button was clicked; the input
      // text is URL-encoded, so "a b" becomes "?sq=a+b", and appended to the results page
      // translated into the control's language.
      if (GalviRen.Conv.ToStringN(this.Page.Request.Form[searchButtonId]) != "")
      {
        string s = string.Format ("?{0}={1}", HttpUtility.UrlEncode("sq"), HttpUtility.UrlEncode(Conv.ToStringN(this.Page.Request.Form[searchInputId])));
        string rp = LangUtils.TranslateUrl(Glob.AppPath + this.resultPage, LangControlUtils.GetLangForControl(this));
        RedirectUtils.Redirect(rp + s);
      }
    }

    protected override void RenderContents(HtmlTextWriter w)
    {
      w.Write("<input type=\"text\" name=\"{0}\" class=\"searchInput\" />", this.searchInputId);
      w.Write("<input type=\"submit\" name=\"{0}\" value=\"{1}\" class=\"searchButton\" />", this.searchButtonId, GetButtonDesc());
    }

    protected void VerifyResultPage()
    {
      ErrCol errs = new ErrCol();
      // Checks run in order, each later one only if the earlier passed: a leading slash, then that
      // translating the path to the default language leaves it unchanged (case-insensitively),
      // then that the file exists on disk.
      if (!Strings.StartsWith_ext(this.resultPage, "/"))
        errs.Add("Adresa stránky {0} pro zobrazení výsledků hledání musí být uvedena absolutně z kořene aplikace (tj. musí začínat lomítkem).", this.resultPage);
      else
      {
        string path = Glob.AppPath + this.resultPage;
        string translatedPath = LangUtils.TranslateUrl(path, LangUtils.DefaultLang);
        if (!Strings.Compare (path, translatedPath, Case.Insenzitive))
          errs.Add("Stránka {0} pro zobrazení výsledků hledání musí být umístěna v základním jazykovém adresáři (tj. v adresáři /{1}).", this.resultPage, LangUtils.DefaultLang.name);
        else
        {
          string p = string.Format("{0}{1}", Glob.LocalAppPath, this.resultPage);
          if (!System.IO.File.Exists(p))
            errs.Add("Stránka {0} určená pro zobrazení výsledků hledání na disku neexistuje.", this.resultPage);
        }
      }
      if (errs.isErrs)
        this.ZobrazChyby(errs);
    }

    protected void ZobrazChyby(ErrCol errs)
    {
      string s = Strings.Join(System.Environment.NewLine, errs.errMsgs);
      throw new CmsException("Chyba definice controlu Search.SimpleSeachForm.{0}{0}{1}", System.Environment.NewLine, s);
    }

    protected string GetButtonDesc()
    {
      string s = TextControlUtils.GetText(this, this.buttonTextValue, buttonTextSrc);
      // When neither buttonTextValue nor buttonTextSrc yields text, the language's default search
      // caption is used.
      if (s == null)
        s = SearchTexts.SearchButtonDesc(LangControlUtils.GetLangForControl(this));
      return s;
    }

  }
}

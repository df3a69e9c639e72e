/*
 * Renders a hyperlink whose href is resolved during data binding, and which can get extra CSS
 * classes when it matches the current page, group or variable. FinishContent runs once, from the
 * base binding sequence, after attributes are filled. An href containing a colon is kept as
 * written; any other href is first checked for marking and then resolved through HrefUtils. The
 * mode property then decides the output: Default and FullLink keep an anchor tag, while Text and
 * Sitemap store the URL in _text. Render then writes it as bare text, and the control must have no
 * child controls.
 */
using System;
using System.Web.UI;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
  public class A : BaseContainerable, ILinkControl, ILangContainerable
  {
    /// <summary>
    /// Holds the bare URL that Render writes in Text and Sitemap modes; in the other modes it stays
    /// null.
    /// </summary>
    protected string _text;
    /**
     * Control A slouzi k jednoduchemu vytvoreni hypertextoveho odkazu. Zpracovani atributu *href* proběhne stejně jako zpracování hrefu definovaného pomocí konstrukce `<@href=/ a/cesta/k/url>`. Ostatní atributy jsou předány HTML elementu, stejně jako všechny atributy pro Controly. Typické provedení je
     * `<JPC:A href="~/" id="home" class="classicka" >Prejit na home</JPC:A>`.
     **/
    public string name
    {
      get { return getAtt("name"); }
      set { setAtt("name", value); }
    }
    /// <summary>
    /// Stored in the base attribute dictionary: reading an unset attribute gives null, and
    /// assigning null or an empty value removes it. FinishInnerHref overwrites this value with the
    /// resolved URL.
    /// </summary>
    public string href
    {
      get { return getAtt("href"); }
      set { setAtt("href", value); }
    }
    public string target
    {
      get { return getAtt("target"); }
      set { setAtt("target", value); }
    }
    public string rel
    {
      get { return getAtt("rel"); }
      set { setAtt("rel", value); }
    }
    public bool preservePath { get; set; }
    public bool preserveLangDir { get; set; }
    /// <summary>
    /// Mark specification parsed by MakeMark; when it is null, no classes are added.
    /// </summary>
    public String mark { get; set; }
    public LinkControlMode mode { get; set; }


    public A()
    {
      // A non-empty _tag makes StartTag write an a element even when no attributes end up set.
      _tag = "a";
    }

    protected override void SetContent()
    {
    }

    protected override void FinishContent()
    {
      // A colon marks an href that already names a scheme, such as one starting with http: or
      // mailto:, and that href skips resolution and marking. A null href takes the inner path.
      if (href != null && href.Contains(":"))
        FinishOuterHref();
      else
        FinishInnerHref();
      base.FinishContent();
    }

    protected void FinishOuterHref()
    {
      // Default and FullLink leave an outer href untouched; FullLink does not prepend a server
      // name here.
      if (mode == LinkControlMode.Default || mode == LinkControlMode.FullLink)
      {
        // nechame stejne
      }
      else if (mode == LinkControlMode.Text || mode == LinkControlMode.Sitemap)
      {
        // Text and Sitemap output replaces the whole anchor, so child content would be lost; it is
        // rejected instead.
        if (Controls.Count > 0)
          throw new CmsException("Control A mode=\"{0}\" nesmí obsahovat žádný další obsah.", mode);
        // nechame stejne
        _text = href;
      }
    }

    protected void FinishInnerHref()
    {
      // Marking runs before href is rewritten, so it sees the href as written in the markup.
      MakeMark();

      Url u = HrefUtils.CalculateHrefEvenEmpty(this, href);
      if (mode == LinkControlMode.Default || mode == LinkControlMode.FullLink)
      {
        // Default writes the resolved URL; FullLink prefixes the server name, giving an absolute
        // link.
        if (mode == LinkControlMode.Default)
          href = u.fullUrl;
        else if (mode == LinkControlMode.FullLink)
          href = u.fullServerName + u.fullUrl;
      }
      else if (mode == LinkControlMode.Text)
      {
        if (Controls.Count > 0)
          throw new CmsException("Control A mode=\"{0}\" nesmí obsahovat žádný další obsah.", mode);
        // href is not rewritten in this branch, so Text mode shows the href as written, while
        // Sitemap shows the absolute resolved URL.
        _text = href;
      }
      else if (mode == LinkControlMode.Sitemap)
      {
        if (Controls.Count > 0)
          throw new CmsException("Control A mode=\"{0}\" nesmí obsahovat žádný další obsah.", mode);
        _text = u.fullServerName + u.fullUrl;
      }
    }

    protected void MakeMark()
    {
      if (mark == null)
        return;

      // An empty or missing href is marked against the current request URL, so the link is tested
      // as the page itself.
      Url u = (href == null || href == "") ? Glob.CurrentRequest.url : new Url(href);

      // Validation with readable error messages runs only in Debug run mode; in other modes Parse
      // gets the value unchecked.
      if (Glob.runMode == Bet.JellyPot.RunMode.Debug)
      {
        MarkUtils.MarkValidateResult r = MarkUtils.Valide(mark);
        if (!r.isValid)
          throw new CmsException("Chyba parsování hodnoty atributu *mark*. {0} (Control A in {1})", GalviRen.Strings.Join("; ", r.errMsgs), ControlUtils.AspContainer(this));
      }
      MarkUtils.MarkInfo[] infos = MarkUtils.Parse(mark);

      // Each parsed entry is tested on its own, so several entries can add their classes together;
      // entries of other types add nothing.
      foreach (MarkUtils.MarkInfo info in infos)
      {
        if (info.markType == MarkUtils.MarkType.byPage)
        {
          if (HrefUtils.IsHrefActive(u))
          {
            CssUtils.AddClass(this, info.classNames);
          }
        }
        else if (info.markType == MarkUtils.MarkType.byPageGroup)
        {
          if (HrefUtils.IsGroupHrefActive(u))
          {
            CssUtils.AddClass(this, info.classNames);
          }
        }
        else if (info.markType == MarkUtils.MarkType.byVirtualGroup)
        {
          if (HrefUtils.IsGroupHrefActiveByVirtualGroup(info.vitualGroupName))
          {
            CssUtils.AddClass(this, info.classNames);
          }
        }
        else if (info.markType == MarkUtils.MarkType.byVar)
        {
          // The variable-based kinds test the enclosing container's variable, not the link target.
          Variable var = ControlUtils.GetContainerVariable(this);
          if (HrefUtils.IsVariableActive(var))
          {
            CssUtils.AddClass(this, info.classNames);
          }
        }
        else if (info.markType == MarkUtils.MarkType.byVarGroup)
        {
          Variable var = ControlUtils.GetContainerVariable(this);
          if (HrefUtils.IsVariableGroupActive(var))
          {
            CssUtils.AddClass(this, info.classNames);
          }
        }
      }
    }

    protected override void Render(HtmlTextWriter w)
    {
      // These modes write _text with no tag, so classes and other attributes set on the control
      // are not output.
      if (mode == LinkControlMode.Text || mode == LinkControlMode.Sitemap)
      {
        w.Write(_text);
      }
      else
      {
        base.Render(w);
      }
    }
  }
}

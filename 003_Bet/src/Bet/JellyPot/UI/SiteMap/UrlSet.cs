namespace Bet.JellyPot.UI.SiteMap
{
  using System.Web.UI;

  /// <summary>
  /// Being a naming container lets A find it by walking its NamingContainer chain.
  /// </summary>
  public class UrlSet : Control, ILangContainer, ILangPlainContainer, INamingContainer
  {
    #region ILangPlainContainer Members

    public string lang
    {
      get { return "empty"; }
    }

    #endregion

    /// <summary>
    /// Udává zda se mají generovat položky lastmod pro jednotlivé položky v sitemapě.
    /// Někdy není nutné (nemá to žádný benefit pro search engine).
    /// </summary>
    public bool writeLastmod
    {
      get;
      set;
    }

    protected override void Render(HtmlTextWriter w)
    {
      // The xhtml prefix is declared here because A writes xhtml:link elements.
      w.Write("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/1999/xhtml\">");
      this.RenderChildren(w);
      w.Write("</urlset>");
    }

  }
}

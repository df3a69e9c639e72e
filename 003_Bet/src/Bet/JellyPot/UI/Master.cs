/*
 * Loads a master layout control from the path in href during init and adds it as this control's
 * child. The href is resolved like a link. If no file exists at the resolved path and
 * preserveLangDir is off, the default-language translation of that URL is tried; if that fails
 * too, an exception is thrown.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public class Master : Control, IMasterControl, ILinkControl, ILangContainerable
  {
    public string href { get; set; }
    public bool preserveLangDir { get; set; }
    public bool preservePath { get; set; }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      if (href == null || href.Trim() == "")
        throw new CmsException("Control Master musí mít zadán atribut *href*.");

      string adr = GetMasterHref();
      Control c = TemplateControl.LoadControl(adr);
      Controls.Add(c);
    }

    protected string GetMasterHref()
    {
      Url u = HrefUtils.CalculateHrefEvenEmpty(this, href);
      // The physical file behind each candidate path is checked, and the first one that exists is
      // used.
      if (File.Exists(HttpContext.Current.Server.MapPath(u.fullPath)))
        return u.fullPath;

      if (!preserveLangDir)
      {
        u = u.GetTranslation(LangUtils.DefaultLang);
        if (File.Exists(HttpContext.Current.Server.MapPath(u.fullPath)))
          return u.fullPath;
      }

      throw new CmsException("Soubor *{0}* odkazovaný controlem Master na disku neexistuje.", href);
    }
  }
}

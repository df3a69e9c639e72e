/*
 * Registers the FancyBox jQuery plugin scripts and its screen stylesheet from the admin UI library
 * folder during load. The mousewheel script is registered before the plugin script.
 */
using System;

using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public class FancyBox : JsTag
  {
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      JsSimpleLibrary jl;
      jl = new JsSimpleLibrary(Glob.AppPath + Glob.AdminUiPath + "/AppLibs/FancyBox/jquery.mousewheel-3.0.4.pack.js");
      jl.alterVerse = false;
      jl.Register();

      jl = new JsSimpleLibrary(Glob.AppPath + Glob.AdminUiPath + "/AppLibs/FancyBox/jquery.fancybox-1.3.4.pack.js");
      jl.alterVerse = false;
      jl.Register();
      JsUtils.RegisterCssFile(Glob.AppPath + Glob.AdminUiPath + "/AppLibs/FancyBox/jquery.fancybox-1.3.4.css", "screen");
    }
  }
}

/*
 * Exposes the base JQuery control under this namespace without adding anything.
 */
using System.Web.UI;

using Bet.AppBase;
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public class JQuery : Bet.AppBase.UI.JQuery
  {
  }
}

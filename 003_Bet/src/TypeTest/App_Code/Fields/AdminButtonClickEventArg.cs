/*
 * Carries the Variable that an admin button click refers to; only the constructor sets it.
 */
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
  public class AdminButtonClickEventArg
  {
    public Variable variable { get; protected set; }

    public AdminButtonClickEventArg(Variable v)
    {
      variable = v;
    }


  }

}

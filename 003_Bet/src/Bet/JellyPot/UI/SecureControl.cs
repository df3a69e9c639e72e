/*
 * Declares a visibility rule. On data binding, the rule registers itself with the nearest
 * enclosing naming container that is an ISecureRuleSet. The lookup climbs NamingContainer links
 * and returns null when no such set is found.
 */
using System.Web.UI;

using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
  [ParseChildren(true)]
  public class SecureRule : Control, ISecureControl
  {
    public string visibleFor { get; set; }
    public string hiddenFor { get; set; }
    public bool skipValidation { get; set; }

    protected override void OnDataBinding(System.EventArgs e)
    {
      base.OnDataBinding(e);
      ISecureRuleSet secRules = SecureRuleUtils.GetSecureRuleSet(this);
      secRules.RegisterRule(this);
    }
  }
  public class SecureRuleUtils
  {
    public static ISecureRuleSet GetSecureRuleSet(Control c)
    {
      Control pc = c.NamingContainer;

      while (pc != null)
      {
        if (pc is ISecureRuleSet)
          return (ISecureRuleSet)pc;
        pc = pc.NamingContainer;
      }
      return null;
    }
  }
}

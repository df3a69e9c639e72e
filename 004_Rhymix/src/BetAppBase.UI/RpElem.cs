namespace Bet.AppBase.UI
{
  /// <summary>
  /// Element v šabloně repeateru (základ RpGroup, RpGroupIcon, RpGroupItem)
  /// </summary>
  public class RpElem : Div
  {
  }//class RpElem
}//namespace Bet.AppBase.UI

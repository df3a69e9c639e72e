using System.Xml;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot
{
  /// <summary>
  /// Zapisuje chyby do log souborů a e-mailů z runtime.config (/Settings/Exceptions/LogFile a LogMail),
  /// které atributem for přijímají daný druh chyb (ErrorTarget).
  /// </summary>
  public class ErrorHandler : Bet.AppBase.ErrorHandler
  {
    public ErrorHandler()
    {
    }

    public override void EvidujChybu(ErrorStruct err)
    {
      EvidujChybu(err, ErrorTarget.Main);
    }

    public static void EvidujChybu(ErrorStruct err, ErrorTarget target)
    {
      ErrorMsgFormat emf = new ErrorMsgFormat();
      emf.appName = Glob.projectName;

      foreach (XmlElement x in RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogMail"))
      {
        if (!ErrLogUtils.ForAttIsSuitable(x, target)) continue;
        try { WriteToErrMail(err, emf, new LogMailServerDefinition(x)); }
        catch { }
      }

      foreach (XmlElement x in RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogFile"))
      {
        if (!ErrLogUtils.ForAttIsSuitable(x, target)) continue;
        try { WriteToErrLog(err, emf, new LogFile(x)); }
        catch { }
      }
    }
  }
}

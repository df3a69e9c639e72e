using System;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot
{
  public class ErrorUtils
  {
        public static void EvidujChybu(ErrorStruct err, ErrorTarget target)
    {
      ErrorHandler.EvidujChybu(err, target);
    }

        public static void EvidujChybu(ErrType type, string subject, string detail, Exception e = null)
    {
        EvidujChybu(new ErrorStruct(type, subject, detail, e), ErrorTarget.Main);
    }
    
    /// <summary>
    /// Chyba se nezapisuje hned, ale uloží se do zásobníku chyb,
    /// které se zapíšou posléze na konci stránky.
    /// </summary>
        public static void EvidujChybu(ErrorStruct err)
    {
        EvidujChybu(err, ErrorTarget.Main);
    }
  }
}

/*
 * Static shortcuts that pass an error to ErrorHandler.Current.EvidujChybu, either built from type,
 * subject, detail and exception or handed over already packed.
 */
using GalviRen;

namespace Bet.AppBase
{
    public static class ErrorUtils
    {
        public static void EvidujChybu(ErrType type, string subject, string detail, System.Exception e)
        {
            ErrorHandler.Current.EvidujChybu(new ErrorStruct(type, subject, detail, e));
        }

        public static void EvidujChybu(ErrorStruct err)
        {
            ErrorHandler.Current.EvidujChybu(err);
        }
    }
}

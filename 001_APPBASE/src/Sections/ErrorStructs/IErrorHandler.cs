/*
 * Error handler contract: HandleError takes no arguments, and EvidujChybu takes a caller-built
 * ErrorStruct.
 */
using GalviRen;

namespace Bet.AppBase
{
	public interface IErrorHandler
	{
		void HandleError();
		void EvidujChybu(ErrorStruct err);
	}
}

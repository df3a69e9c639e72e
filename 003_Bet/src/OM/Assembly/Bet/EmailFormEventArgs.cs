/*
 * Pairs an EmailFormData value with a Variable in two public fields.
 */
using GalviRen;


namespace Bet.JellyPot
{
	public class EmailFormEventArgs
	{
		public EmailFormData data ;
		public Variable v ;
	}

}

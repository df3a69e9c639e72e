using System;
using GalviRen;

namespace Bet.AppBase.UI
{

	/// <summary>
	/// Jakakoli chyba pri initializaci a pri sparovani controlu Content s konkretnim Regionem.
	/// </summary>
	public class RegionContentException : Exception
	{

		public RegionContentException()
		{
		}

		public RegionContentException(String msg) : base(msg) {
		}

		public RegionContentException(Exception innerException, String msg) : base(msg, innerException) {
		}

		public RegionContentException(String msg, params object[] args) : base(String.Format(msg, args)) {
		}

		public RegionContentException(Exception innerException, String msg, params object[] args) : base(String.Format(msg, args), innerException) {
		}

	}
}

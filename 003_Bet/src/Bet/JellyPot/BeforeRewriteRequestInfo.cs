/*
 * Request information for the phase before URL rewriting, when only the language directory of the
 * original URL is known. Lang is derived from that directory, while url, mainVariable, variables
 * and args each throw the CmsException built by GetBadPhaseException.
 */
namespace Bet.JellyPot
{
	public class BeforeRewriteRequestInfo : RequestInfo
	{
		#region PUBLIC PROPERTIES

		public override Language Lang
		{
			get
			{
				// A new Language is built from langDir on each read.
				return new Language(_originalUrl.langDir);
			}
		}

		public override Url url
		{
			get
			{
				throw GetBadPhaseException();
			}
		}

		public override Variable mainVariable
		{
			get
			{
				throw GetBadPhaseException();
			}
		}

		public override RequestInfo.VarsInfo variables
		{
			get
			{
				throw GetBadPhaseException();
			}
		}

		public override RequestInfo.ArgsInfo args
		{
			get
			{
				throw GetBadPhaseException();
			}
		}

		private CmsException GetBadPhaseException()
		{
			return new CmsException("Tato vlastnost je dostupna az po dokonceni prekladu adresy.");
		}
		#endregion



		protected BeforeRewriteRequestInfo(Url originalUrl)
			: base(originalUrl)
		{
		}

		internal static RequestInfo Create(Url originalUrl)
		{
			BeforeRewriteRequestInfo retVal = new BeforeRewriteRequestInfo(originalUrl);
			

			return retVal;
		}

		/// <summary>
		/// Builds an instance with a null original URL.
		/// </summary>
		internal static RequestInfo CreateForThread()
		{
			BeforeRewriteRequestInfo retVal = new BeforeRewriteRequestInfo(null);

			return retVal;
		}
		}
}

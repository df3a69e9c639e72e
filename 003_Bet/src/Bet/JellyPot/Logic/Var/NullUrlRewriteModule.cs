/*
 * Builds and reads page URLs that carry up to MAX_VARS variable ids as coded query parameters
 * named r, r2, r3 and so on. It also copies the server part of the current request into each URL
 * it builds.
 */
using GalviRen;

namespace Bet.JellyPot
{
	public class NullUrlRewriteModule : UrlRewriteModule
	{
		/// <summary>
		/// Vrací pouze this.
		/// </summary>
		protected override UrlRewriteModule GetCurrentModule()
		{
			return this;
		}

        /// <summary>
        /// Both MakeUrl and ParseUrl read this limit, so a subclass that overrides it changes both
        /// directions together.
        /// </summary>
        protected virtual int MAX_VARS { get { return 4; } }
        
		protected override Url MakeUrl(Language lang, Url siteUrl, Variable[] vars)
		{
			Url result = new Url(siteUrl);

			//zkopírování domény
			result.CopyServerPart(Glob.CurrentRequest.originalUrl);
			
			if (vars != null)
			{
				for (int i = 0; i < vars.Length && i < MAX_VARS; i++)
				{
					Variable v = vars[i];
					// A null variable or one with id -1 is skipped, but i still advances. A later
					// variable therefore keeps its own key, e.g. vars[2] always goes to r3.
					if (v != null && v.id != -1)
					{
						// i=0 gives "r", i=1 gives "r2" and i=3 gives "r4".
						string key = i == 0 ? "r" : "r" + (i + 1);
						result.query[key] = VarIdUtils.CodeInt(v.id);
					}
				}
			}

			return result;
		}


		protected override RewriteInfo ParseUrl(Url url)
		{
			RewriteInfo result = new RewriteInfo(url);
			
			for (int i = 0; i < MAX_VARS; i++)
			{
				string key = i == 0 ? "r" : "r" + (i+1);
				string param = url.query[key];
				if (param != null)
				{
					result.args[i] = param;

					int id = VarIdUtils.DecodeInt(param);
					// The raw parameter text is kept in args even when the decoded id is negative
					// and no variable is looked up.
					if (id > -1)
					{
						Variable v = Variable.GetById(id, NotFoundMode.Undefined);
						result.variables[i] = v;
					}
				}
			}

			return result;
		}
	}
}

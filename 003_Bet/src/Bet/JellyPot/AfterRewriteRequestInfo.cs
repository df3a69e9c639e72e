/*
 * Request information for the phase after URL rewriting. Create builds it from the earlier
 * RequestInfo and a RewriteInfo, taking the URL, language, optional user, variables and arguments
 * from the rewrite result. The properties then expose that data, which the before-rewrite variant
 * refuses to provide.
 */
using System;
using System.Collections.Generic;

namespace Bet.JellyPot
{
	public class AfterRewriteRequestInfo : RequestInfo
	{
                protected Language _lang;
                protected Url _url;
                protected List<Variable> _vars;
                protected VarsInfo _variables;
                protected List<string> _arguments;
                protected ArgsInfo _args;

                #region PUBLIC PROPERTIES

		public override Language Lang
		{
			get
			{
				return _lang;
			}
		}

		public override Url url
		{
			get
			{
				// A new Url is built from the stored one on each read.
				return new Url(_url);
			}
		}

		public override Variable mainVariable
		{
			get
			{
				// The first variable counts as the main one; an empty list yields null rather than
				// an exception.
				if (_vars.Count != 0)
					return _vars[0];
				else
					return null;
			}
		}

		public override RequestInfo.VarsInfo variables
		{
			get
			{
				return _variables;
			}
		}

		public override RequestInfo.ArgsInfo args
		{
			get
			{
				return _args;
			}
			}
		#endregion

		/// <summary>
		/// The language starts from the source RequestInfo, but Create overwrites it with the
		/// rewrite's language.
		/// </summary>
		protected AfterRewriteRequestInfo(RequestInfo rInfo)
			: base(rInfo)
		{
			_lang = rInfo.Lang;
			_vars = new List<Variable>();
			_variables = new VarsInfo(_vars);
			_arguments = new List<string>();
			_args = new ArgsInfo(_arguments);
		}

		internal static RequestInfo  Create(RequestInfo brInfo, RewriteInfo rwInfo)
		{
			AfterRewriteRequestInfo retVal = new AfterRewriteRequestInfo(brInfo);
			retVal._url = rwInfo.url;
			retVal._lang = rwInfo.lang;

            if (rwInfo.userInfo != null)
                retVal.SetCurrentUser(rwInfo.userInfo);

			// The indexed assignments below need the list to hold Count entries already, as
			// List<T> indexing requires, so it is lengthened first; the arguments list is handled
			// the same way.
			GalviRen.ArrList.IncreaseLength<Variable>(retVal._vars, rwInfo.variables.Count, null);
			for (int i = 0; i < rwInfo.variables.Count; i++)
			{
				retVal._vars[i] = rwInfo.variables[i];
			}

			GalviRen.ArrList.IncreaseLength<string>(retVal._arguments, rwInfo.args.Count, null);
			for (int i = 0; i < rwInfo.args.Count; i++)
			{
				retVal._arguments[i] = rwInfo.args[i];
			}

			return retVal;
		}
        }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using GalviRen;
using Bet.AppBase;


namespace Bet.JellyPot
{
/// <summary>
/// Obsahuje základní informace o aktuální zpracovávaném požadavku.
/// </summary>
public abstract class RequestInfo
{

	#region Core

	protected UserInfo _user;

	/// <summary>
	/// Informace o aktuálním uživateli.
	/// </summary>
	public UserInfo User
	{
		get {

			if (_user == null)
				// Tuto klauzuli nelze přidat do implementace konstruktorů, protože jinak by se v podmínkách režimu autentizace Default, 
				// která je default pro ASP.NET, znehodnocovaly autentifikace vyžádané přímo ASP.
				LoginUtils.Autentize(); 

			return _user;
		}
	}



	/// <summary>
	/// Nemělo by se to volat v FormsAuthentication PostAuthentication event
	/// </summary>
	/// <param name="uInfo"></param>
	internal void SetCurrentUser(UserInfo uInfo)
	{
		_user = uInfo;
		// http://support.microsoft.com/default.aspx?scid=kb;en-us;306590
	}


	protected  Url _originalUrl;  // URL před rewritem

	/// <summary>
	/// Originální URL předaná v http requestu.
	/// </summary>
	public Url originalUrl
	{
		get
		{
			return new Url( _originalUrl);
		}
	}


	protected RequestInfo(Url originalUrl)
	{
		
		_originalUrl = originalUrl;

	}



	protected RequestInfo(RequestInfo r)
	{
		
		_originalUrl = r._originalUrl;
		_user = r._user;

	}



	internal static void RegisterBeforeRewrite(Url originalUrl)
	{

		RequestInfo r = BeforeRewriteRequestInfo.Create(originalUrl);

		HttpContext.Current.Items[Cx.RequestInfo] = r;

	}

	internal static void RegisterAfterRewrite(RewriteInfo rwInfo)
	{

		RequestInfo r = (RequestInfo)HttpContext.Current.Items[Cx.RequestInfo];

		RequestInfo r2 = AfterRewriteRequestInfo.Create(r, rwInfo);

		HttpContext.Current.Items[Cx.RequestInfo] = r2;


		string cacheKey = rwInfo.GetOutputCacheKey();

        Url internalUrl;

        if ((cacheKey == null) || (Glob.OutputCache.isEnabled == false))
        {
            internalUrl = rwInfo.url;
        }
        else
        {
            // bez tohoto parametru by se cachovaly všechny stránky v jednom objektu
            internalUrl = new Url(rwInfo.url);
            internalUrl.query["jellyCaKey"] = cacheKey;

        }

		HttpContext.Current.RewritePath ( internalUrl.path, "", internalUrl.queryString);

	}


	/// <summary>
	/// Pokud request ještě nebyl přepsán, zaregistruje pro něj informace po rewritu s danou url.
	/// </summary>
	/// <param name="url"></param>
	internal static void EnsureInCaseOfException(Url url)
	{

		RequestInfo r = (RequestInfo)HttpContext.Current.Items[Cx.RequestInfo];

		if ( r is BeforeRewriteRequestInfo) 
		{		
			RewriteInfo rw = new RewriteInfo(url);
			RequestInfo r2 = AfterRewriteRequestInfo.Create( r, rw );
			HttpContext.Current.Items[Cx.RequestInfo] = r2;	
		}

	}






	/// <summary>
	/// Registrace informací o requestu pro aktuální thread s anonymním uživatelem.
	/// </summary>
	internal static void RegistrerForThread()
	{

		RequestInfo r = BeforeRewriteRequestInfo.CreateForThread();

		r._user = UserInfo.Anonymous;

		LocalDataStoreSlot slot = Thread.GetNamedDataSlot(ThreadSlot.RequestInfo);

        Thread.SetData(slot, r);

    }

	#endregion



    #region VarsInfo

    public abstract VarsInfo variables { get; }


	public class VarsInfo : IEnumerable<Variable>
	{

		protected List<Variable> _vars;

		/// <summary>
		/// Počet aktuálních proměnných.
		/// </summary>
		public int Count { get { return _vars.Count; } }

		/// <summary>
		/// Nalezena proměnná v argumentu na idx indexu v URL.
		/// </summary>
		public Variable this[int idx]
		{
			get {
				if (0 <= idx && idx < _vars.Count)
					return _vars[idx];
				else
					return null;
			}
		}



		internal VarsInfo(List<Variable> vars)
		{

			_vars = vars;

		}


		#region interface

		public IEnumerator<Variable> GetEnumerator()
		{
			return _vars.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _vars.GetEnumerator();
		}

		#endregion
		
	}

	#endregion






	#region ArgsInfo

    /// <summary>
    /// Informace o argumentech z URL.
    /// </summary>
    public abstract ArgsInfo args { get; }


	public class ArgsInfo : IEnumerable<string>
	{

		protected List<string> _args;

		/// <summary>
		/// Počet aktuálních parametrů z URL.
		/// </summary>
		public int Count { get { return _args.Count; } }


		/// <summary>
		/// Nalezena proměnná v argumentu na idx indexu v URL, nebo null, pokud není nalezeno.
		/// </summary>
		public string this[int idx]
		{
			get
			{
				if (0 <= idx && idx < _args.Count)
					return _args[idx];
				else
					return null;
			}
		}


		internal ArgsInfo(List<string> args)
		{

			_args = args;

		}



		#region interface

		public IEnumerator<string> GetEnumerator()
		{
			return _args.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _args.GetEnumerator();
		}

		#endregion

	}

	#endregion





	public abstract Language Lang { get; }
    public abstract Url url { get; }
	public abstract Variable mainVariable { get; }
}
}

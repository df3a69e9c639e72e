using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{

public static class RegionUiUtils
{

	#region prozatim

	/// <summary>
	/// Control Region by mel vsehcny volat tuto metodu na Init event.
	/// Slouzi k nacteni aktualniho kontrolniho seznamu controlu Region.
	/// </summary>
	public static void RegisterRegion(IRegion c)
	{
		String rkey = c.ID.ToLower();
		var regions = (Dictionary<String, IRegion>)HttpContext.Current.Items["GalviRen.RegionRegions"];
		if (regions == null)
		{
			regions = new Dictionary<string,IRegion>();
			HttpContext.Current.Items.Add("GalviRen.RegionRegions", regions);
		}
		if (regions.ContainsKey(rkey)) { throw new RegionContentException("Control Region uživá duplicitní ID *"+c.ID+"*."); }
		regions.Add(rkey, c);
	}

	/// <summary>
	/// Control Region volá vzdy na konci tvoji metody RenderSelf nebo
	/// pokud tato metoda neexistuje tak v Control.Render() v situaci,
	/// kdy je Region vykreslen jako klasicky control, tj. nikoliv z master page.
	/// </summary>
	public static void ForgetAll()
	{
		HttpContext.Current.Items.Remove("GalviRen.RegionRegions");
	}

	public static void RegisterContent(IContent c)
	{
		var icontents = (List<IContent>)HttpContext.Current.Items["GalviRen.RegionContents"];
		if (icontents == null)
		{
			icontents = new List<IContent>();
			HttpContext.Current.Items.Add("GalviRen.RegionContents", icontents);

			c.Page.Init += delegate(object sender, EventArgs e) {
				BindContents();
			};
		}
		icontents.Add(c);
	}

	public interface IContent
	{
		Page    Page {get;}
		String  forRegion {get;}
	}

	public interface IRegion
	{
		String ID {get;}
		void PlaceContent(IContent c);
	}

	/// <summary>
	/// Sparuje controly Region s controly Content, tj. spojeni controlu Content
	/// do prislusneho controlu Region.
	/// </summary>
	/// <exception cref="RegionContentException">"Pro jeden nebo více controlů Content nebyl nalezen odpovídající Region. (pro hodnoty atributu for *XXX*)"</exception>
	public static void BindContents()
	{
		var regions  = (Dictionary<String, IRegion>)HttpContext.Current.Items["GalviRen.RegionRegions"];
		var contents = (List<IContent>)HttpContext.Current.Items["GalviRen.RegionContents"];
		if (regions != null && contents != null)
		{
			List<String> notfound = new List<String>();
			foreach (IContent c in contents)
			{
				String rkey = c.forRegion.ToLower();
				if (!regions.ContainsKey(rkey))
				{
					notfound.Add(c.forRegion);
				}
				else
				{
					regions[rkey].PlaceContent(c);
				}
			}
			if (notfound.Count > 0)
			{
				throw new RegionContentException("Pro jeden nebo více controlů Content nebyl nalezen odpovídající Region. (pro hodnoty atributu for *"+Strings.Join(", ", notfound.ToArray())+"*)");
			}
		}
		if (regions == null && contents != null)
		{
			List<String> notfound = new List<String>();
			foreach (IContent c in contents)
			{
				var rkey = c.forRegion.ToLower();
				notfound.Add(c.forRegion);
			}
			if (notfound.Count > 0)
			{
				throw new RegionContentException("Pro jeden nebo více controlů Content nebyl nalezen odpovídající Region. (pro hodnoty atributu for *"+Strings.Join(", ", notfound.ToArray())+"*)");
			}
		}

		HttpContext.Current.Items.Remove("GalviRen.RegionRegions");
		HttpContext.Current.Items.Remove("GalviRen.RegionContents");
	}

	public static void CheckContents()
	{
		var icontents = (List<IContent>)HttpContext.Current.Items["GalviRen.RegionContents"];
		if (icontents != null && icontents.Count > 0)
		{
			throw new RegionContentException(
			    "\r\nNeproběhlo přiřazení obsahu controlů typu IContent do jednotlivých regionů (viz poznamky"+
			    "\r\nve zdrojovem kodu).\r\n"
			);
		}
	}

	#endregion

}
}

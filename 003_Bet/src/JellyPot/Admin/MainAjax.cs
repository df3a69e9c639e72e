/*
 * Stores admin layout preferences sent by ajax: the query value "akce" selects which setting of
 * the current user's main admin preferences receives "v", and the response then ends with no body
 * written.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Xml.XPath;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	/// <summary> Stránka pro ajaxový update.</summary>
	public class MainAjax : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			PageUtils.Expires();

			string akce = Conv.ToStringN(Page.Request.QueryString["akce"]);

			if (akce == "expanded")
			{
				UserPrefs.Current.mainAdmin.groupsExpanded = (Page.Request.QueryString["v"]);
			}
			else if (akce == "barAposition")
			{
				UserPrefs.Current.mainAdmin.barAposition = Conv.ToInt(Page.Request.QueryString["v"]);
			}
			else if (akce == "barBposition")
			{
				UserPrefs.Current.mainAdmin.barBposition = Conv.ToInt(Page.Request.QueryString["v"]);
			}
			else if (akce == "taHeight")
			{
				string tname = Page.Request.QueryString["t"];
				int h = Conv.ToInt(Page.Request.QueryString["v"]);
				// A null or empty t is dropped by the InputHeights indexer, so no height is saved.
				UserPrefs.Current.mainAdmin.inputHeights[tname] = h;
			}
			Page.Response.End();
		}
	}
}

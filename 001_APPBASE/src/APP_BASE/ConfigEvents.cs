/*
 * Declares an internal class with no members and only a protected constructor.
 */
using System.Web;
using System.Web.Security;
using System.Web.Caching;
using System.Runtime.Remoting;
using System.Web.Configuration;

using GalviRen;

namespace Bet.AppBase
{
	internal class ConfigEvents
	{
		protected ConfigEvents() { }
	}
}

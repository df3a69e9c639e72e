/*
 * Finds ancestor controls: data containers along NamingContainer links, and the enclosing
 * ASP-generated control along Parent links.
 */
using System;
using System.Web.UI;
using GalviRen;


namespace Bet.AppBase.UI
{
	public static class ControlUtils
	{

		/// <summary>
		/// Vrati data kontainer v hierarchii zacinaje bezprostredne nadrazenym
		/// (-bez test-)
		/// </summary>
		public static IDataContainer DataContainer(Control c)
		{
			// Starts one level up, so c itself is never returned even when it is a data container.
			return DataContainerStartFromMe(c.NamingContainer);
		}

		/// <summary>
		/// Vrati data kontainer v hierarchii zacinaje timto
		/// </summary>
		public static IDataContainer DataContainerStartFromMe(Control c)
		{
			IDataContainer result = null;
			for (Control i = c; i != null; i = i.NamingContainer)
			{
				if (i is IDataContainer)
				{
					return (IDataContainer)i;
				}
				if (i is System.Web.UI.WebControls.RepeaterItem)
				{
					// Repeater rows count as data containers through the RpItemContainer
					// conversion; null results when the walk passes the root.
					return (RpItemContainer)(System.Web.UI.WebControls.RepeaterItem)i;
				}
			}
			return result;
		}


		public static Control AspContainer(Control c) {
			return AspContainer(c, NotFoundMode.Throw);
		}

		public static Control AspContainer(Control c, NotFoundMode mode) {
			bool cont = false;
			Control me;
			for (me = c; me != null; me = me.Parent) {				
				if (me is IContentControl) { cont = true; }
				if (me.GetType().Namespace == "ASP" || me.GetType().Namespace == "_ASP") {
					// Once an IContentControl has been passed, an ASP control whose Parent is an
					// IMasterControl is skipped and the walk goes on upward.
					if (!cont || me.Parent == null || !(me.Parent is IMasterControl)) { break; }					
				}
			}
			// With any other mode the null is returned to the caller.
			if (me == null && mode == NotFoundMode.Throw) { throw new InvalidOperationException("ASP Container was not found."); }
			return me;
		}

	}
}

using System.Text;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public class MainResizeHelper
	{
		/// <summary> Miniální šířka Menu v pixelech.</summary>
		public const int navMinWidth = 150;
		/// <summary> Miniální šířka Contentu v pixelech.</summary>
		public const int contentMinWidth = 400;

		/// <summary> Default hodnota pozice pro sizeBarA.</summary>
		public const int barAdefaultPos = 220;
		/// <summary> Default hodnota pozice pro sizeBarB.</summary>
		public const int barBdefaultPos = 920;
		/// <summary> Šířka odsazení se kterým pracuje AB sizeBar.</summary>
		public const int abDelta = 8;
		/// <summary> Šířka taskbaru.</summary>
		public const int taskbarWidth = 108;

		/// <summary> Výpočet nových pozic AB sizeBaru, zápis pozic do css. </summary>
		public static void AjdustAndWriteWidths()
		{
			int a = UserPrefs.Current.mainAdmin.barAposition;
			int b = UserPrefs.Current.mainAdmin.barBposition;

			// b je vztaženo k pozici barA, musim zavést posunutí - offset
			b -= a;

			if (a < navMinWidth)
				a = navMinWidth;

			if (b < contentMinWidth)
				b = contentMinWidth;

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("#sizeBarA {{ left: {0}px; }} ", a);
			sb.AppendFormat("#sizeBarB {{ left: {0}px; }} ", b);

			sb.AppendFormat("#nav {{ width: {0}px; }} ", a);
			sb.AppendFormat("#content {{ left: {0}px; width: {1}px; }} ", a + abDelta, b + 2);

			JsUtils.RegisterCssCode(sb.ToString());
		}
	}
}

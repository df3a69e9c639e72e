using System;
using System.Drawing;

namespace Bet.JellyPot.ImgResizing
{
	/// <summary>
	/// Paramtery pro zmenu obrazku formou true color.
	/// </summary>
	public class ResizeParams
	{
		/// <summary>
		/// Pomerove zmenseni obrazku.
		/// </summary>
		public Double resizeRatio { get; set; }

		/// <summary>
		/// Rozliseni zmeneneho obrazku.
		/// </summary>
		public Single resolution { get; set; }

		/// <summary>
		/// Barva pozadi.
		/// </summary>
		public Color backgroundColour { get; set; }

		/// <summary>
		/// Vytvori default instanci.
		/// </summary>
		protected ResizeParams()
		{
		}

		/// <summary>
		/// Vrati novou instanci s nastavenou typickymi hodnotami.
		/// </summary>
		public static ResizeParams GetDefault()
		{
			// The constructor is protected, so outside code gets instances only through here, with
			// every field set.
			ResizeParams ret = new ResizeParams();
			// Ratio 1 keeps the size.
			ret.resizeRatio = 1;
			ret.resolution = ImgUtils.defaultResolution; // default,  72
			// Three-argument FromArgb gives opaque white.
			ret.backgroundColour = Color.FromArgb(255, 255, 255);
			return ret;
		}
	}
}

/*
 * Works out the target size of an image resize from the original size, a ResizeDefinition (min/max
 * width and height, crop mode, enlarge mode) and an optional ratio. The result keeps three sizes:
 * the final box (width, height), the scaled image that goes into it (widthR, heightR), and the
 * original. The properties compare these to tell whether the size changes, whether the box matches
 * the scaled image, and whether that image is cropped to the box or placed inside it. The
 * protected CalculateSize classifies the width and height modes. When both are ranges, it picks
 * one side, pins it with SetWidth/SetHeight and calls itself again, so the second call lands in a
 * fixed-plus-range branch.
 */
using System;
using System.Drawing;

namespace Bet.JellyPot.ImgResizing
{
	/// <summary>
	/// Obsahuje informace o resize zmene.
	/// </summary>
	public class ResizeCalculation
	{
		/// <summary>
		/// Sirka vysledne zmeny.
		/// </summary>
		public Int32 width { get; protected set; }

		/// <summary>
		/// Vyska vysledne zmeny.
		/// </summary>
		public Int32 height { get; protected set; }

		/// <summary>
		/// Velikost vysledne zmeny.
		/// </summary>
		public Size size
		{
			// Built on each read from the current width and height, so it never goes stale.
			get { return new Size(width, height); }
		}

		/// <summary>
		/// Sirka vysledne zmeny.
		/// </summary>
		protected internal Int32 widthR { get; set; }

		/// <summary>
		/// Vyska vysledne zmeny.
		/// </summary>
		protected internal Int32 heightR { get; set; }

		/// <summary>
		/// Sirka puvodniho obrazku.
		/// </summary>
		public Int32 origWidth { get; protected set; }

		/// <summary>
		/// Vyska puvodniho obrazku.
		/// </summary>
		public Int32 origHeight { get; protected set; }

		/// <summary>
		/// Velikost puvodniho obrazku.
		/// </summary>
		public Size origSize
		{
			get { return new Size(origWidth, origHeight); }
		}

		/// <summary>
		/// Zjisti, zda ke zmene velikosti dojde.
		/// </summary>
		public Boolean isSizeChange
		{
			// True when either final dimension differs from the original, for example 400x300
			// resized to 200x150.
			get { return width != origWidth || height != origHeight; }
		}

		/// <summary>
		/// Zjisti, ze zmena probehne v nezmenenem pomerum.
		/// </summary>
		public Boolean isOrigRatio
		{
			get { return width == widthR && height == heightR; }
		}

		/// <summary>
		/// Zjisti, o jaky typ zmeny se jedna. Pokud se obrazek musi zvetsit.
		/// tak musi dojit k orezani, nebo pridani kraju.
		/// </summary>
		internal CropMode cropMode
		{
			get
			{
				// If the scaled image covers the box in both dimensions, the overflow is cut off
				// (Crop). Otherwise the image sits inside the box with empty edges (Place). For a
				// 200x200 box, a scaled 267x200 gives Crop and a scaled 200x150 gives Place.
				if (width <= widthR && height <= heightR)
					return CropMode.Crop;
				return CropMode.Place;
			}
		}

		/// <summary>
		/// Vytvori prazdnou instanci.
		/// </summary>
		protected ResizeCalculation()
		{
		}

		/// <summary>
		/// Spocita velikost zmeny obrazku. Vrati instanci o 2 cislech - rozmerova
		/// a pomerova.
		/// </summary>
		/// <param name="originalSize">Velikost obrazku, ktery chci zmenit.</param>
		/// <param name="sInfo">Pozadavky na zmenu velikosti.</param>
		public static ResizeCalculation CalculateSize(Size originalSize, ImgSizeInfo sInfo)
		{
			Double resizeRatio = 1;
			// A ratio of zero or below counts as unset and falls back to 1, which leaves the
			// original size unscaled.
			if (sInfo.resizeRatio > 0)
				resizeRatio = sInfo.resizeRatio;
			return CalculateSize(originalSize, resizeRatio, sInfo.resizeDef);
		}

		/// <summary>
		/// Spocita rozmery zmeny pomoci ResizeDefinition.
		/// </summary>
		/// <param name="originalSize"></param>
		/// <param name="sizeInfo"></param>
		public static ResizeCalculation CalculateSize(Size originalSize, ResizeDefinition sizeInfo)
		{
			// Without an ImgSizeInfo there is no ratio, so 1 keeps the original size as the
			// starting point.
			return CalculateSize(originalSize, 1, sizeInfo);
		}

		/// <summary>
		/// Spocita velikost zmeny obrazku. Vrati instanci o 2 cislech - rozmerova
		/// a pomerova.
		/// </summary>
		/// <param name="originalSize">Velikost obrazku, ktery chci zmenit.</param>
		/// <param name="resizeRatio">Pomerova zmena.</param>
		/// <param name="sizeInfo">Pozadavky na zmenu rozmeru obrazku.</param>
		protected static ResizeCalculation CalculateSize(Size originalSize, Double resizeRatio, ResizeDefinition sizeInfo)
		{
			// Ratio scaling, for example 400x300 at 0.5 gives 200x150. Branches that assign width
			// and height work from originalSize, not from these values, so the ratio only survives
			// where no branch assigns them, as when both modes are NoSet.
			Int32 width = (Int32)Math.Round(originalSize.Width * resizeRatio);
			Int32 height = (Int32)Math.Round(originalSize.Height * resizeRatio);
			// Zero marks "scaled image equals final box" and is replaced with width/height at the
			// end.
			Int32 widthR = 0;
			Int32 heightR = 0;
			if (sizeInfo.widthMode != DimensionMode.NoSet || sizeInfo.heightMode != DimensionMode.NoSet)
			{
				// Vyska ma pevny rozmer
				if (sizeInfo.widthMode == DimensionMode.NoSet
					&& sizeInfo.heightMode == DimensionMode.Fixed)
				{
					// Only the height is given, so the width follows the original aspect ratio.
					// With 400x300 and height 150, width = round(400*150/300) = 200.
					height = sizeInfo.maxHeight;
					width = (Int32)Math.Round((Double)originalSize.Width * height / originalSize.Height);
				}
				// Vyska ma omezen rozsah
				else if (sizeInfo.widthMode == DimensionMode.NoSet
					&& sizeInfo.heightMode == DimensionMode.Range)
				{
					// The height comes from GalviRen's MoveToInterval over the original height and
					// the min/max range. The width then keeps the aspect ratio.
					height = GalviRen.Ints.MoveToInterval(originalSize.Height, sizeInfo.minHeight, sizeInfo.maxHeight);
					width = (Int32)Math.Round((Double)originalSize.Width * height / originalSize.Height);
				}
				// Sirka ma pevny rozmer
				else if (sizeInfo.widthMode == DimensionMode.Fixed
					&& sizeInfo.heightMode == DimensionMode.NoSet)
				{
					width = sizeInfo.maxWidth;
					height = (Int32)Math.Round((Double)originalSize.Height * width / originalSize.Width);
				}
				// Vyska i sirka maji pevny rozmer
				else if (sizeInfo.widthMode == DimensionMode.Fixed
					&& sizeInfo.heightMode == DimensionMode.Fixed)
				{
					// Both sides are fixed, so the box is exact and only the scaled image size
					// (widthR/heightR) still has to be chosen.
					width = sizeInfo.maxWidth;
					height = sizeInfo.maxHeight;
					Double wr = (Double)width / originalSize.Width;
					Double hr = (Double)height / originalSize.Height;
					if (sizeInfo.cropMode == CropMode.Crop)
					{
						// Crop scales by the larger ratio so the image covers the box. For 400x300
						// into 200x200: wr=0.5, hr=0.667, which gives 267x200, cropped to 200x200.
						wr = Math.Max(wr, hr);
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
					else if (sizeInfo.cropMode == CropMode.Place)
					{
						// Place scales by the smaller ratio so the whole image fits. The same
						// input gives 200x150 inside a 200x200 box.
						wr = Math.Min(wr, hr);
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
				}
				// Sirka je pevna, vyska ma range
				else if (sizeInfo.widthMode == DimensionMode.Fixed
					&& sizeInfo.heightMode == DimensionMode.Range)
				{
					width = sizeInfo.maxWidth;
					height = (Int32)Math.Round((Double)originalSize.Height * width / originalSize.Width);
					// The width is pinned and the height follows the ratio. Only a height outside
					// [minHeight, maxHeight] needs a correction. Inside the range, widthR/heightR
					// stay 0.
					if (height < sizeInfo.minHeight && sizeInfo.cropMode == CropMode.Crop) // vyska je mensi, nez range:
					{
						// vyska = min
						height = sizeInfo.minHeight;
						// The image is scaled up until its height reaches the minimum. For
						// 400x300, width 200 and minHeight 180: wr=0.6, which gives a 240x180
						// image cropped to 200x180.
						Double wr = (Double)sizeInfo.minHeight / originalSize.Height;
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
					else if (height < sizeInfo.minHeight && sizeInfo.cropMode == CropMode.Place) // vyska je mensi, nez range:
					{
						// vyska = min
						widthR = width;
						// The ratio-scaled image (200x150 in the example above) is kept whole, and
						// the box grows to minHeight, leaving empty space above or below.
						heightR = height;
						height = sizeInfo.minHeight;
					}
					else if (height > sizeInfo.maxHeight && sizeInfo.cropMode == CropMode.Crop) // vyska je vetsi, nez range:
					{
						// vyska = max
						widthR = width;
						// The scaled image stays as computed, and the box height is cut to
						// maxHeight, cropping the excess.
						heightR = height;
						height = sizeInfo.maxHeight;
					}
					else if (height > sizeInfo.maxHeight && sizeInfo.cropMode == CropMode.Place) // vyska je vetsi, nez range:
					{
						// vyska = max
						height = sizeInfo.maxHeight;
						// The image is shrunk so its height fits maxHeight, which leaves it
						// narrower than the fixed width, so it is placed with side borders.
						Double wr = (Double)sizeInfo.maxHeight / originalSize.Height;
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
				}
				// Sirka ma range, vyska neni nastavena
				else if (sizeInfo.widthMode == DimensionMode.Range
					&& sizeInfo.heightMode == DimensionMode.NoSet)
				{
					width = GalviRen.Ints.MoveToInterval(originalSize.Width, sizeInfo.minWidth, sizeInfo.maxWidth);
					height = (Int32)Math.Round((Double)originalSize.Height * width / originalSize.Width);
				}
				// Sirka ma range, vyska je pevna
				else if (sizeInfo.widthMode == DimensionMode.Range
					&& sizeInfo.heightMode == DimensionMode.Fixed)
				{
					height = sizeInfo.maxHeight;
					width = (Int32)Math.Round((Double)originalSize.Width * height / originalSize.Height);
					// Mirror of the fixed-width-with-height-range case with the axes swapped: the
					// height is pinned and only a width outside the range is corrected.
					if (width < sizeInfo.minWidth && sizeInfo.cropMode == CropMode.Crop) // sirka je mensi, nez range:
					{
						// sirka = min
						width = sizeInfo.minWidth;
						Double wr = (Double)sizeInfo.minWidth / originalSize.Width;
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
					else if (width < sizeInfo.minWidth && sizeInfo.cropMode == CropMode.Place) // sirka je mensi, nez range:
					{
						// sirka = min
						widthR = width;
						heightR = height;
						width = sizeInfo.minWidth;
					}
					else if (width > sizeInfo.maxWidth && sizeInfo.cropMode == CropMode.Crop) // sirka je vetsi, nez range:
					{
						// sirka = max
						widthR = width;
						heightR = height;
						width = sizeInfo.maxWidth;
					}
					else if (width > sizeInfo.maxWidth && sizeInfo.cropMode == CropMode.Place) // sirka je vetsi, nez range:
					{
						// sirka = max
						width = sizeInfo.maxWidth;
						Double wr = (Double)sizeInfo.maxWidth / originalSize.Width;
						widthR = (Int32)Math.Round(wr * originalSize.Width);
						heightR = (Int32)Math.Round(wr * originalSize.Height);
					}
				}
				// Sirka i vyska ma range
				else if (sizeInfo.widthMode == DimensionMode.Range
					&& sizeInfo.heightMode == DimensionMode.Range)
				{
					// Every sub-case here recurses with one side pinned, so the real work is done
					// by the fixed-plus-range branches.
					if (sizeInfo.enlargeMode == EnlargeMode.Maximize)
					{
						Double wr = (Double)sizeInfo.maxWidth / originalSize.Width;
						Double hr = (Double)sizeInfo.maxHeight / originalSize.Height;
						// Maximize pins whichever side hits its maximum first. For 800x400 with
						// max 400x300: wr=0.5 < hr=0.75, so the width is pinned at 400 and the
						// height becomes 200. Both crop modes choose the same side.
						if (wr < hr && sizeInfo.cropMode == CropMode.Crop)
							return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
						else if (wr < hr && sizeInfo.cropMode == CropMode.Place)
							return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
						else if (wr >= hr && sizeInfo.cropMode == CropMode.Crop)
							return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
						else if (wr >= hr && sizeInfo.cropMode == CropMode.Place)
							return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
					}
					else if (sizeInfo.enlargeMode == EnlargeMode.Minimize)
					{
						Double wr = (Double)sizeInfo.minWidth / originalSize.Width;
						Double hr = (Double)sizeInfo.minHeight / originalSize.Height;
						// Minimize pins the side that needs the larger scale to reach its minimum,
						// which keeps the other side at or above its own minimum. For 100x100 with
						// min 50x80, the height is pinned at 80 and the width becomes 80.
						if (wr < hr && sizeInfo.cropMode == CropMode.Crop)
							return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
						else if (wr < hr && sizeInfo.cropMode == CropMode.Place)
							return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
						else if (wr >= hr && sizeInfo.cropMode == CropMode.Crop)
							return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
						else if (wr >= hr && sizeInfo.cropMode == CropMode.Place)
							return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
					}
					else if (sizeInfo.enlargeMode == EnlargeMode.NotSet || sizeInfo.enlargeMode == EnlargeMode.MaintainCrop)
					{
						// Originalni a vysledny rozmer vypadaji takto:
						//             mf             of
						//          |__|___|.   |_____|___.
						//          |  |   |.   |     |   |.
						//       w  |  |   |.   |     |   |.
						//          |__|___|.   |_____|___|.
						//             |   |.   |         |.
						//             |   |.   |         |.
						//           . . . . .  |_________|.
						if (originalSize.Width > sizeInfo.maxWidth && originalSize.Height > sizeInfo.maxHeight
							&& sizeInfo.enlargeMode == EnlargeMode.NotSet)
						{
							// With NotSet and the image exceeding both maximums, the side choice
							// is the same as in Maximize.
							Double wr = (Double)sizeInfo.maxWidth / originalSize.Width;
							Double hr = (Double)sizeInfo.maxHeight / originalSize.Height;
							if (wr < hr && sizeInfo.cropMode == CropMode.Crop)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
							else if (wr < hr && sizeInfo.cropMode == CropMode.Place)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
							else if (wr >= hr && sizeInfo.cropMode == CropMode.Crop)
								return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
							else if (wr >= hr && sizeInfo.cropMode == CropMode.Place)
								return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
						}
						else if (originalSize.Width > sizeInfo.maxWidth && originalSize.Height > sizeInfo.maxHeight
							&& sizeInfo.enlargeMode == EnlargeMode.MaintainCrop)
						{
							Double wr = (Double)sizeInfo.maxWidth / originalSize.Width;
							Double hr = (Double)sizeInfo.maxHeight / originalSize.Height;
							// With MaintainCrop and Crop, the choice is reversed. For 800x400 with
							// max 400x300, the height is pinned at 300, the width becomes 600, and
							// the fixed-height branch crops it to 400 (widthR=600).
							if (wr < hr && sizeInfo.cropMode == CropMode.Crop)
								return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight)); // obraceny pomer
							else if (wr < hr && sizeInfo.cropMode == CropMode.Place)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
							else if (wr >= hr && sizeInfo.cropMode == CropMode.Crop)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth)); // obraceny pomer
							else if (wr >= hr && sizeInfo.cropMode == CropMode.Place)
								return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
						}
						// Originalni obrazek je sirsi, nez max, je ale nizsi, nez min.
						else if (originalSize.Width > sizeInfo.maxWidth && originalSize.Height < sizeInfo.minHeight)
						{
							// The image is too wide but too short. Crop scales up to the minimum
							// height and lets the width overflow to be cut. Place fits the width
							// to its maximum instead.
							if (sizeInfo.cropMode == CropMode.Crop)
								return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
							else if (sizeInfo.cropMode == CropMode.Place)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
						}
						else // Originalni rozmer neprovedl alespon 1 wr < hr
						{
							// The checks run in order, so the first match wins. With MaintainCrop,
							// a too-wide image keeps its original height, and the width overflow
							// is handled by the Range/Fixed branch.
							if (originalSize.Width > sizeInfo.maxWidth && sizeInfo.enlargeMode == EnlargeMode.NotSet)
								return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.maxWidth));
							else if (originalSize.Width > sizeInfo.maxWidth && sizeInfo.enlargeMode == EnlargeMode.MaintainCrop)
								return CalculateSize(originalSize, sizeInfo.SetHeight(originalSize.Height));
							else if (originalSize.Width < sizeInfo.minWidth && originalSize.Height > sizeInfo.maxHeight)
							{
								// The image is too narrow and too tall. Crop scales it to the
								// minimum width and crops the height. Place fits the height to its
								// maximum and adds side borders.
								if (sizeInfo.cropMode == CropMode.Crop)
									return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
								else if (sizeInfo.cropMode == CropMode.Place)
									return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
							}
							else if (originalSize.Width < sizeInfo.minWidth && originalSize.Height < sizeInfo.minHeight)
							{
								// Both sides are below their minimums. Pinning the side with the
								// larger ratio at its minimum also lifts the other side past its
								// own minimum.
								Double wr = (Double)sizeInfo.minWidth / originalSize.Width;
								Double hr = (Double)sizeInfo.minHeight / originalSize.Height;
								if (wr < hr && sizeInfo.cropMode == CropMode.Crop)
									return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
								else if (wr < hr && sizeInfo.cropMode == CropMode.Place)
									return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
								else if (wr >= hr && sizeInfo.cropMode == CropMode.Crop)
									return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
								else if (wr >= hr && sizeInfo.cropMode == CropMode.Place)
									return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
							}
							else
							{
								// None of the earlier cases matched, so at most one side is out of
								// range. It is corrected in the order: width too small, height too
								// large, height too small.
								if (originalSize.Width < sizeInfo.minWidth)
									return CalculateSize(originalSize, sizeInfo.SetWidth(sizeInfo.minWidth));
								else if (originalSize.Height > sizeInfo.maxHeight && sizeInfo.enlargeMode == EnlargeMode.NotSet)
									return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.maxHeight));
								else if (originalSize.Height > sizeInfo.maxHeight && sizeInfo.enlargeMode == EnlargeMode.MaintainCrop)
									return CalculateSize(originalSize, sizeInfo.SetWidth(originalSize.Width));
								else if (originalSize.Height < sizeInfo.minHeight)
									return CalculateSize(originalSize, sizeInfo.SetHeight(sizeInfo.minHeight));
								// The original already lies within both ranges and is kept
								// unchanged.
								width = originalSize.Width;
								height = originalSize.Height;
							}
						}
					}
				}
			}
			// Rounding can give zero, for example 1000x1 scaled to width 100 gives height
			// round(0.1) = 0. Sizes are therefore kept at least 1.
			if (width == 0) width = 1;
			if (height == 0) height = 1;
			// Where no branch set a separate scaled size, the scaled image equals the final box,
			// so isOrigRatio is true and cropMode is Crop.
			if (widthR == 0) widthR = width;
			if (heightR == 0) heightR = height;
			// The setters are protected, so the values are assigned here and callers only get a
			// read-only result.
			ResizeCalculation raz = new ResizeCalculation();
			raz.width = width;
			raz.widthR = widthR;
			raz.origWidth = originalSize.Width;
			raz.height = height;
			raz.heightR = heightR;
			raz.origHeight = originalSize.Height;
			return raz;
		}
	}
}

/*
 * Renders srcImg into a new bitmap of size.width by size.height, choosing a plain copy, a
 * whole-image stretch, a centred crop or a fitted placement on a background from the flags and
 * cropMode of size. The caller owns the returned bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Bet.JellyPot.ImgResizing
{
	/// <summary>
	/// Funkce spojene se zmenou obrazku.
	/// </summary>
	public class ResizeUtils
	{
		/// <summary>
		/// Provede zmenu zadaneho obrazku. Zaroven zachova transparency.
		/// </summary>
		/// <param name="srcImg">Orignalni obrazek.</param>
		/// <param name="size">Informace o zmene obrazku.</param>
		/// <param name="resizeParams"></param>
		/// <exception cref="Exception">Doslo k chybe pri zmene obrazku.</exception>
		public static Bitmap Resize(Bitmap srcImg, ResizeCalculation size, ResizeParams resizeParams)
		{
			// A null resizeParams falls back to the defaults, so resolution and backgroundColour
			// are always set below.
			if (resizeParams == null)
				resizeParams = ResizeParams.GetDefault();
			Int32 width, height;
			width = size.width;
			height = size.height;
			Bitmap img = null;
			Graphics g = null;
			try
			{
				img = new Bitmap(width, height);
				img.SetResolution(resizeParams.resolution, resizeParams.resolution);
				g = Graphics.FromImage(img); // vysledny obrazek pro kopirovani
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				if (!size.isSizeChange)
				{
					// Kopirovani 1:1
					g.DrawImage(srcImg, new Rectangle(0, 0, width, height));
				}
				else if (size.isOrigRatio)
				{
					// The -1 offset and +1 size stretch the drawn image one pixel past each edge
					// of the target.
					g.DrawImage(srcImg,
						new Rectangle(-1, -1, width + 1, height + 1),
						new Rectangle(0, 0, srcImg.Width, srcImg.Height),
						GraphicsUnit.Pixel);
				}
				else if (size.cropMode == CropMode.Crop)
				{
					// Scale factors per axis. For a 100x50 target from a 400x400 source, xr =
					// 101/400 = 0.2525 and yr = 51/400 = 0.1275.
					Double xr = (Double)(width + 1) / srcImg.Width;
					Double yr = (Double)(height + 1) / srcImg.Height;
					// The larger factor covers the target. In that example xr wins, so a centred
					// source strip at y = (400 - 50/0.2525)/2 ≈ 101, about 198 tall, fills the
					// whole 100x50.
					if (xr > yr)
						g.DrawImage(srcImg,
							new Rectangle(0, 0, width, height),
							new Rectangle(0, (Int32)((srcImg.Height - height / xr) / 2), srcImg.Width, (Int32)(height / xr)),
							GraphicsUnit.Pixel);
					else
						g.DrawImage(srcImg,
							new Rectangle(0, 0, width, height),
							new Rectangle((Int32)((srcImg.Width - width / yr) / 2), 0, (Int32)(width / yr), srcImg.Height),
							GraphicsUnit.Pixel);

				}
				else if (size.cropMode == CropMode.Place)
				{
					// Place fits the whole image inside the target, and the background shows in
					// the margins.
					SolidBrush sf = new SolidBrush(resizeParams.backgroundColour);
					g.FillRectangle(sf, 0, 0, width, height);
					Double xr = (Double)(width + 1) / srcImg.Width;
					Double yr = (Double)(height + 1) / srcImg.Height;
					// The smaller factor fits the image, with width filled when xr is smaller.
					if (xr < yr)
					{
						// kreslim na X
						g.DrawImage(srcImg, new Rectangle(-1, (Int32)((height - xr * srcImg.Height) / 2) - 1,
							width + 1, (Int32)(xr * srcImg.Height)));
						// Repaints the top margin with the background colour after the image is
						// drawn.
						g.FillRectangle(sf, 0, 0, width, (Int32)((height - xr * srcImg.Height) / 2));
					}
					else
					{
						// kreslim na Y
						g.DrawImage(srcImg, new Rectangle((Int32)((width - yr * srcImg.Width) / 2) - 1, -1,
							(Int32)(yr * srcImg.Width), height + 1));
						g.FillRectangle(sf, 0, 0, (Int32)((width - yr * srcImg.Width) / 2), height);
					}
				}
			}
			catch (Exception exc)
			{
				// Disposes the partly built bitmap, so a failed call returns nothing that needs
				// disposal.
				if (img != null) img.Dispose();
				throw exc;
			}
			finally
			{
				if (g != null) g.Dispose();
			}
			return img;
		}
	}
}

using System;
using System.Text.RegularExpressions;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot.ImgResizing
{
	/// <summary>
	/// Soucast definice Image.
	/// </summary>
	public class ResizeDefinition
	{
		/// <summary>
		/// Minimalni sirka.
		/// </summary>
		public Int32 minWidth { get; protected set; }

		/// <summary>
		/// Maximalni sirka.
		/// </summary>
		public Int32 maxWidth { get; protected set; }

		/// <summary>
		/// Jak se definuje sirka obrazku?
		/// </summary>
		internal DimensionMode widthMode
		{
			get
			{
				if (minWidth == 0 && maxWidth == 0)
					return DimensionMode.NoSet;
				else if (minWidth == maxWidth)
					return DimensionMode.Fixed;
				return DimensionMode.Range;
			}
		}

		/// <summary>
		/// Minimalni vyska.
		/// </summary>
		public Int32 minHeight { get; protected set; }

		/// <summary>
		/// Maximalni vyska.
		/// </summary>
		public Int32 maxHeight { get; protected set; }

		/// <summary>
		/// Jak se definuje vyska obrazku?
		/// </summary>
		internal DimensionMode heightMode
		{
			get
			{
				if (minHeight == 0 && maxHeight == 0)
					return DimensionMode.NoSet;
				else if (minHeight == maxHeight)
					return DimensionMode.Fixed;
				return DimensionMode.Range;
			}
		}

		/// <summary>
		/// Jak se bude image oriznovat.
		/// </summary>
		public CropMode cropMode { get; protected set; }

		/// <summary>
		/// Jak se obrazek bude zvetsovat.
		/// </summary>
		public EnlargeMode enlargeMode { get; protected set; }

		/// <summary>
		/// Vytvori se instance tridy ResizeDefinition.
		/// </summary>
		/// <param name="minWidth">Min. sirka miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv sirky na vypocet rozmeru miniatury.</param>
		/// <param name="maxWidth">Max. sirka miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv sirky na vypocet rozmeru miniatury.</param>
		/// <param name="minHeight">Min. vyska miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv vysky na vypocet rozmeru miniatury.</param>
		/// <param name="maxHeight">Max. vyska miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv vysky na vypocet rozmeru miniatury.</param>
		public ResizeDefinition(
			Int32 minWidth, Int32 maxWidth, Int32 minHeight, Int32 maxHeight)
			: this(minWidth, maxWidth, minHeight, maxHeight, CropMode.Crop, EnlargeMode.Maintain)
		{
		}

		/// <summary>
		/// Vytvori se instance tridy ResizeDefinition.
		/// </summary>
		/// <param name="minWidth">Min. sirka miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv sirky na vypocet rozmeru miniatury.</param>
		/// <param name="maxWidth">Max. sirka miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv sirky na vypocet rozmeru miniatury.</param>
		/// <param name="minHeight">Min. vyska miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv vysky na vypocet rozmeru miniatury.</param>
		/// <param name="maxHeight">Max. vyska miniatury. Pokud je nastavena na 0,
		/// pak ignoruje vliv vysky na vypocet rozmeru miniatury.</param>
		/// <param name="cropMode">Jak se bude image oriznovat.</param>
		/// <param name="enlargeMode">Jak se obrazek bude zvetsovat.</param>
		public ResizeDefinition(
			Int32 minWidth, Int32 maxWidth, Int32 minHeight, Int32 maxHeight, CropMode cropMode, EnlargeMode enlargeMode)
		{
			this.minWidth = minWidth;
			this.maxWidth = maxWidth;
			this.minHeight = minHeight;
			this.maxHeight = maxHeight;
			this.cropMode = cropMode;
			this.enlargeMode = enlargeMode;
			AdjustSizes();
		}

		/// <summary>
		/// Upravi rozmery tak, aby se daly pouzit pro vypocet.
		/// </summary>
		protected void AdjustSizes()
		{
			if (minWidth < 0)
				throw new ArgumentException("Rozmer nemuze byt zaporny", "minWidth");
			if (maxWidth < 0)
				throw new ArgumentException("Rozmer nemuze byt zaporny", "maxWidth");
			if (minHeight < 0)
				throw new ArgumentException("Rozmer nemuze byt zaporny", "minHeight");
			if (maxHeight < 0)
				throw new ArgumentException("Rozmer nemuze byt zaporny", "maxHeight");
			if (maxWidth > 0 && minWidth > maxWidth)
				throw new ArgumentException("Minimalni rozmer nemuze byt vetsi, nez maximalni", "minWidth");
			if (maxHeight > 0 && minHeight > maxHeight)
				throw new ArgumentException("Minimalni rozmer nemuze byt vetsi, nez maximalni", "minHeight");
			if (minWidth > 0 || maxWidth > 0)
			{
				if (minWidth == 0)
					minWidth = 1;
				if (maxWidth == 0)
					maxWidth = 5000;
			}
			if (minHeight > 0 || maxHeight > 0)
			{
				if (minHeight == 0)
					minHeight = 1;
				if (maxHeight == 0)
					maxHeight = 5000;
			}
		}

		/// <summary>
		/// Vytvori se instance tridy ResizeDefinition.
		/// </summary>
		/// <param name="xEl"></param>
		internal ResizeDefinition(XmlElement xEl)
		{
			if (xEl.Name != "Size")
				throw new CmsArgumentException();
			Int32 w1, w2;
			if (xEl.HasAttribute("width"))
			{
				Parse(xEl.Attributes["width"].Value, out w1, out w2);
				minWidth = w1;
				maxWidth = w2;
			}
			if (xEl.HasAttribute("height"))
			{
				Parse(xEl.Attributes["height"].Value, out w1, out w2);
				minHeight = w1;
				maxHeight = w2;
			}
			cropMode = CropMode.Crop;
			if (XmlUtils.Attribute(xEl, "cropMode") == "place")
				cropMode = CropMode.Place;
			enlargeMode = EnlargeMode.Maintain;
			if (XmlUtils.Attribute(xEl, "enlargeMode") == "maximize")
				enlargeMode = EnlargeMode.Maximize;
			else if (XmlUtils.Attribute(xEl, "enlargeMode") == "minimize")
				enlargeMode = EnlargeMode.Minimize;
			else if (XmlUtils.Attribute(xEl, "enlargeMode") == "maintainCrop")
				enlargeMode = EnlargeMode.MaintainCrop;
			AdjustSizes();
		}

		/// <summary>
		/// Nastavi pevnou sirku. Vraci novou instanci.
		/// </summary>
		/// <param name="w">Pevna sirka.</param>
		internal ResizeDefinition SetWidth(Int32 w)
		{
			ResizeDefinition rd = new ResizeDefinition(w, w, this.minHeight, this.maxHeight, this.cropMode, this.enlargeMode);
			return rd;
		}

		/// <summary>
		/// Nastavi pevnou vysku. Vraci novou instanci.
		/// </summary>
		/// <param name="h">Pevna vyska.</param>
		internal ResizeDefinition SetHeight(Int32 h)
		{
			ResizeDefinition rd = new ResizeDefinition(this.minWidth, this.maxWidth, h, h, this.cropMode, this.enlargeMode);
			return rd;
		}

		#region[  ]

		/// <summary>
		/// Zjisti, zda je definice velikosti spravna.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="errMsg"></param>
		public static Boolean IsSizeDefCorrect(String s, out String errMsg)
		{
			errMsg = null;
			Boolean ret = false;

			if (s == null)
				return false;
			if (s == "")
				return false;

			ret = ret || reA.IsMatch(s);
			ret = ret || reB.IsMatch(s);
			ret = ret || reC.IsMatch(s);
			ret = ret || reD.IsMatch(s);
			if (ret)
			{
				Int32 min, max;
				Parse(s, out min, out max);
				if (min == 0 && max == 0)
				{
					errMsg = "Zadaná hodnota musí být kladné číslo.";
					ret = false;
				}
				else if (min != 0 && max != 0 && min > max)
				{
					errMsg = "Dolní limit nesmí být větší než horní limit.";
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// Zparsuje retezec a prevede jej do ciselne podoby.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="minS"></param>
		/// <param name="maxS"></param>
		protected static void Parse(String s, out Int32 minS, out Int32 maxS)
		{
			minS = 0;
			maxS = 0;
			Match m;
			m = reA.Match(s);
			if (m.Success)
			{
				minS = Conv.ToInt(m.Groups["cislo"].Value);
				maxS = minS;
				return;
			}
			m = reB.Match(s);
			if (m.Success)
			{
				minS = Conv.ToInt(m.Groups["cislo"].Value);
				maxS = 0;
				return;
			}
			m = reC.Match(s);
			if (m.Success)
			{
				minS = 0;
				maxS = Conv.ToInt(m.Groups["cislo"].Value);
				return;
			}
			m = reD.Match(s);
			if (m.Success)
			{
				minS = Conv.ToInt(m.Groups["cisloA"].Value);
				maxS = Conv.ToInt(m.Groups["cisloB"].Value);
				return;
			}
		}

		#region[ RE ]

		/// <summary>
		/// <![CDATA[
		/// Regularni vyraz pro definici rozsahu velikosti.
		/// Hleda po format: ##. Napr. 10.
		/// ]]>
		/// </summary>
		protected static Regex reA = new Regex(@"^(?<cislo>\d+)$", RegexOptions.Compiled);
		/// <summary>
		/// <![CDATA[
		/// Regularni vyraz pro definici rozsahu velikosti.
		/// Hleda po format: min##. Napr. min10.
		/// ]]>
		/// </summary>
		protected static Regex reB = new Regex(@"^min\s*(?<cislo>\d+)$", RegexOptions.Compiled);
		/// <summary>
		/// <![CDATA[
		/// Regularni vyraz pro definici rozsahu velikosti.
		/// Hleda po format: max##. Napr. max10.
		/// ]]>
		/// </summary>
		protected static Regex reC = new Regex(@"^max\s*(?<cislo>\d+)$", RegexOptions.Compiled);
		/// <summary>
		/// <![CDATA[
		/// Regularni vyraz pro definici rozsahu velikosti.
		/// Hleda po format: XX - YY. Napr. 10 - 20  (mezery nejsou rozhodujici).
		/// ]]>
		/// </summary>
		protected static Regex reD = new Regex(@"(?<cisloA>\d+)\s*-\s*(?<cisloB>\d+)$", RegexOptions.Compiled);

		#endregion

		#endregion
	}
}

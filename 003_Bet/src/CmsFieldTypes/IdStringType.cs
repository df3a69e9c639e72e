using System;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Identifikaèní textové pole. Je speciální textové pole, které je pevnì dáno v jádru, proto je "pøímo v kódu"
	/// </summary>
	[Serializable]
	public class IdStringType : CmsFieldType
	{
		
		public override CmsFieldTypeName typeName
		{
			get { return CmsFieldTypeName.IdString; }
		}

		public override bool isSortable
		{
			get { return false; }
		}

		public override LangDepend langDepend
		{
			get { return LangDepend.None; }
		}
		#region Konstruktor
		public static IdStringType GetNew()
		{
			return new IdStringType();
		}
		
		protected IdStringType()
		{
		}
		#endregion


		#region Konvertory hodnot
		/// <summary>
		/// Pokusí se formátovat pole.
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="value">Value reprezentace typu</param>
		/// <returns></returns>
		public override string Format( Language lang, string value, string formatName )
		{
			return value;
		}

		/// <summary>
		/// Vrací øetìzec.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object RealValue( string value )
		{
			return Conv.ToString( value );
		}
		#endregion
		
		public override int CompareWith( string valueA, string valueB )
		{
			return 0;
		}

	}
}

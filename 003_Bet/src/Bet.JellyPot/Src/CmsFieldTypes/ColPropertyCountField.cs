/*
 * Yields the item count of the collection named by the field type, fetched for the requested
 * language, as this field's value.
 */
using GalviRen;
using Bet.JellyPot.Crates;

namespace Bet.JellyPot.CmsFieldTypes
{
	internal class ColPropertyCountField : AColPropertyField
	{
		internal ColPropertyCountField( ColPropertyFieldType fType ) : base( fType ) { }
        
		public override object RealValue( Language lang )
		{
            Collection col = Collection.Get( lang, _fType.colName );
            return col.Count;
        }
	}
}

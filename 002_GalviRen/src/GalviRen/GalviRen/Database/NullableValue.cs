using Bet.Xml;

namespace Bet.Database
{
    /// <summary>
    /// Když chci uložit do tabulky nulovou hodnotu, tak se mi nedá použít běžný klíček null.
    /// Proto jsem si udělal typ, do kterého se dají ukládat i nulové hodnoty.
    /// Primitivní datové typy se automaticky implicitně konvertují na tento typ
    /// a je možné pro naplňení hodnotou použít i konstuktor NullableValue
    /// </summary>
    public struct NullableValue
    {
        internal object value;
        internal bool isNull;
        internal NullableValue(object value, bool isNull)
        {
            this.value = value;
            this.isNull = isNull;
        }

        /// <summary>
        /// Tato vlastnost vrací typ NullableValue, který reprezentuje prázdnou hodnotu null.
        /// Nevolá se konstuktor, proto je tato vlastnost raději statická.
        /// </summary>
        internal static NullableValue Null { get { return new NullableValue(null, true); } }
    }
}

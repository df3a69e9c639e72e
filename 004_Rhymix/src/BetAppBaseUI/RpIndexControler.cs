using System;
using System.Web.UI;

namespace Bet.AppBase.UI
{
    /// <summary>Definuje typ ID indexeru.</summary>
    public enum RpItemIdType
    {
        /// <summary>ID indexeru jako celé číslo.</summary>
        Int,

        /// <summary>ID idexeru jako dlouhé celé číslo.</summary>
        Long,

        /// <summary>ID indexeru jako textový řetězec.</summary>
        String
    } //RpItemIdType

    /// <summary>Rozhraní pro ovládací prvek stránkovače indexování řádků v datovém kontejneru.</summary>
    public interface IRpIndexControler
    {
        /// <summary>Vyjadřuje indexer v datovém kontejneru.</summary>
        RpIndexer indexer { get; }

        /// <summary>Identifikuje typ ID přes enumerace RpItemIdType.</summary>
        RpItemIdType IdItemType { get; }

        /// <summary>Identifikátor IRpIndexControler.</summary>
        string ID { get; }

    } //IRpIndexControler
}

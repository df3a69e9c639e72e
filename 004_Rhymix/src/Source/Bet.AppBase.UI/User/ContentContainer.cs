/*
 * Wraps a data item together with an integer type tag and an optional string-keyed bag of extra
 * values, so callers can look up fields on either. The static helpers accept any object, return
 * null or false when it is not a ContentContainer, and otherwise delegate to the instance members.
 * PropertyObject resolves a field first on the wrapped item, then in the bag, then on the passed
 * object itself.
 */
using System;
using System.Collections.Generic;
using GalviRen;
using System.Web.UI;


namespace Bet.AppBase.UI
{
    public class ContentContainer
    {
        /// <summary>
        /// Created lazily by the first indexer set; while it is null, the getter treats every key
        /// as missing.
        /// </summary>
        Dictionary<string, object> _values = null;

        public object dataItem { get; set; }

        /// <summary>
        /// Pokud dataItem neexistuje nebo neni daneho typu, vraci null.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object GetDataItem(Type type)
        {
            if (dataItem == null)
            {
                return null;
            }
            // Requires an exact type match, so an instance of a subclass of the requested type
            // also yields null.
            if (dataItem.GetType() != type)
            {
                return null;
            }
            return dataItem;
        }

        /// <summary>
        /// Pokud dataItem neexistuje nebo neni daneho typu, vraci null.
        /// </summary>
        public static object GetDataItem(object dataItem)
        {
            if (! (dataItem is ContentContainer))
            {
                return null;
            }
            return ((ContentContainer)dataItem).dataItem;
        }

        public int type { get; set; }

        public bool IsType(int intType)
        {
            return type == intType;
        }

        public static  bool IsType(object dataItem, int intType)
        {
            if (!(dataItem is ContentContainer))
            {
                return false;
            }
            return ((ContentContainer)dataItem).IsType(intType);
        }


        public object this[string key]
        {
            get
            {
                // A missing dictionary and a missing key both yield null, so a stored null looks
                // the same as an absent key.
                if (_values == null)
                {
                    return null;
                }
                if (!_values.ContainsKey(key))
                {
                    return null;
                }
                return _values[key];
            }
            set
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                }
                // Overwrites an existing key instead of throwing, as Add would.
                _values[key] = value;
            }
        }

        public ContentContainer(int type)
        {
            this.type = type;
        }

        public ContentContainer(int type, object dataItem)
        {
            this.type = type;
            this.dataItem = dataItem;
        }

        public static object PropertyObject(string fieldName, object dataItem)
        {
            object value = null;

            if (dataItem is ContentContainer)
            {
                ContentContainer cc = (ContentContainer)dataItem;
                if (cc.dataItem != null)
                {
                    // Uses the Ignore mode, so a field absent on the wrapped item falls through to
                    // the bag lookup below.
                    value = Intro.PropertyObject(fieldName, cc.dataItem, NotFoundMode.Ignore);
                }
                if (value == null)
                {
                    value = (cc)[fieldName];
                }
            }
            if (value == null)
            {
                // Runs when nothing was found inside a container, or when dataItem is not a
                // container; for a container whose item and bag both lack the field, the lookup
                // runs on the container object itself.
                value = Intro.PropertyObject(fieldName, dataItem);
            }

            return value;
        }

        public static string PropertyText(string fieldName, object dataItem)
        {
            // A null result becomes an empty string through Convert.ToString.
            return Convert.ToString(PropertyObject(fieldName, dataItem));
        }

    }
}

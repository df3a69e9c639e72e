/*
 * Adapts two typed delegates to IDataBinder so list controls can read text and values from items
 * of one known type. GetText and GetValue check three things in order before calling the delegate:
 * that the item is not null, that the matching delegate is set, and that the item is an InputType.
 */
using System;

namespace Bet.AppBase.UI {
    public class ListDataBinder<InputType, ValueType> : IDataBinder {
        public DataTextMethod<InputType> dataTextMethod { get; set; }
        public DataValueMethod<InputType, ValueType> dataValueMethod { get; set; }

        public string GetText(Object item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            if(dataTextMethod == null) {
                throw new ArgumentNullException("dataTextMethod", "ListDataBinder.dataTextMethod must not be null.");
            }
            if(item is InputType) {
                var x = (InputType)item;
                return dataTextMethod(x);
            } else {
                // An item of the wrong type throws ArgumentException naming both the expected and
                // the actual type; no default is returned.
                throw new ArgumentException(string.Format("Unexpected item type (excepted type: {0}, real type: {1}).", typeof(InputType).Name, item.GetType().Name));
            }
        }
        public ValueType GetValue(Object item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            if(dataValueMethod == null) {
                throw new ArgumentNullException("dataValueMethod", "ListDataBinder.dataValueMethod must not be null.");
            }
            if(item is InputType) {
                var x = (InputType)item;
                return dataValueMethod(x);
            } else {
                throw new ArgumentException(string.Format("Unexpected item type (excepted type: {0}, real type: {1}).", typeof(InputType).Name, item.GetType().Name));
            }
        }
        Object IDataBinder.GetValue(Object item) {
            // The non-generic interface receives the typed result as an object, which boxes value
            // types.
            return this.GetValue(item);
        }
    }
}

using System;

namespace GalviRen
{
    /// <summary>
    /// Struktura nesoucí informaci nutnou pro implementaci 1 složky třídění
    /// </summary>
    [Serializable]
    public struct OrderField
    {
        private string _fieldName;
        private OrderDirection _direction;
        #region properties
        /// <summary>
        /// Název pole podle kterého se bude třídit
        /// </summary>
        public string fieldName { get { return _fieldName; } }
        /// <summary>
        /// Směr, kterým se bude provádět třídění podle dané složky
        /// </summary>
        public OrderDirection direction { get { return _direction; } }
        #endregion
        #region constructors
        public OrderField(string fieldName, OrderDirection direction)
        {
            _fieldName = fieldName;
            _direction = direction;
        }
        public OrderField(OrderField ord)
        {
            _fieldName = ord.fieldName;
            _direction = ord.direction;
        }
        #endregion
    }
}

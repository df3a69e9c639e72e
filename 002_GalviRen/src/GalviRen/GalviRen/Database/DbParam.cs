/*
 * Wraps a single SQL parameter value and renders it as literal SQL text. DbParams keeps a
 * collection of these, keyed by name, and expands them into statements. Implicit conversions let
 * callers assign an int, string, date, array or NullableValue straight into DbParams[name].
 * DbParams gives every name an "@" prefix. When a statement is built, SqlQuery substitutes the
 * parameters into query text and SqlList lists them as "name = value" pairs. Both call
 * DbParam.SqlValue to produce the SQL text and skip parameters whose Direction is not Input.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bet.Xml;

namespace Bet.Database
{
    /// <summary>
    /// Projistou do tohoto objektu promemou v DbQuery a DbSp
    /// </summary>
    public class DbParam
    {
        #region Implicit operators
        public static implicit operator DbParam(int value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(int? value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(long value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(long? value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(decimal value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(decimal? value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(string value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(DateTime value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(DateTime? value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(bool value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(bool? value)
        {
            return new DbParam(value);
        }

        public static implicit operator DbParam(int[] value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(long[] value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(byte[] value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(string[] value)
        {
            return new DbParam(value);
        }
        public static implicit operator DbParam(NullableValue value)
        {
            // The struct's isNull flag is copied onto the new parameter, so SqlValue renders it as
            // SQL null whatever value it carries.
            return new DbParam(value.value) {_isNull = value.isNull};
        }
        public static implicit operator DbParam(XDataRow value)
        {
            // XML data objects are passed on as their ToString text and later quoted like any
            // string; a null object gives a null value, which renders as SQL null.
            return new DbParam(value == null ? null : value.ToString());
        }
        public static implicit operator DbParam(XDataRowCol value)
        {
            return new DbParam(value == null ? null : value.ToString());
        }
        public static implicit operator DbParam(XDataTable value)
        {
            return new DbParam(value == null ? null : value.ToString());
        }
        #endregion
        #region Private fields
        private object _value;
        private bool _isNull;
        private DbParamDirection _direction;
        #endregion
        #region Constructors
        /// <summary>
        /// Used by the DbParams indexer when null is assigned; the resulting parameter has no value
        /// and renders as SQL null.
        /// </summary>
        internal DbParam()
        {
            _value = null;
            _direction = DbParamDirection.Input;
        }
        private DbParam(object value)
        {
            _value = value;
            _isNull = false;
            _direction = DbParamDirection.Input;
        }
        #endregion
        #region Vlastnosti
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public bool IsNull
        {
            get { return _isNull; }
            set { _isNull = value; }
        }
        internal DbParamDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        #endregion
        #region SqlValue
        /// <summary>
        /// Tests the runtime type in a fixed order. Null, DBNull and the IsNull flag all give
        /// "null" before any type is checked. asSp is true only from SqlList, where int and long
        /// arrays are also passed through Db.Qstring; SqlQuery passes false, so arrays go into
        /// query text exactly as Db.QArray returns them. A type that matches no branch, such as a
        /// double, leaves the result null and ends in the exception below.
        /// </summary>
        internal string SqlValue(bool asSp)
        {
            string value = null;
            if(this.Value == null)
                value = "null";
            else if(this.Value == DBNull.Value)
                value = "null";
            else if (_isNull)
                value = "null";
            else if(_value is bool) value = Db.QBool((bool)_value);
            else if(_value is int) value = _value.ToString();
            else if(_value is long) value = _value.ToString();
            else if(_value is decimal) value = Db.QDec((decimal)_value);
            else if(_value is bool?) value = Db.QBool((bool)_value);
            else if(_value is int?) value = _value.ToString();
            else if(_value is long?) value = _value.ToString();
            else if(_value is decimal?) value = Db.QDec((decimal)_value);
            else if(_value is DateTime) value = Db.QDate((DateTime)_value);
            else if(_value is DateTime?) value = Db.QDate((DateTime)_value);
            else if(_value is int[] && asSp != false) value = Db.Qstring(Db.QArray((int[])_value));
            else if (_value is long[] && asSp != false) value = Db.Qstring(Db.QArray((long[])_value));
            else if (_value is int[]) value = Db.QArray((int[])_value);
            else if (_value is long[]) value = Db.QArray((long[])_value);
            else if(_value is byte[]) value = Db.QImage((byte[])_value);
            else if(_value is string) value = Db.Qstring((string)_value);
            else if(_value is string[]) value = Db.QArray((string[])_value);
            if(value == null)
                throw new Exception(String.Format("Parametr s hodnotou {0}, typu {1} se nepodařilo vyhodnotit.", this.Value, this.Value.GetType()));
            return value;
        }
        #endregion
    }
    #region DbParams...
    public class DbParams
    {
        /// <summary>
        /// Keys always carry the "@" prefix added by FixName; the dictionary compares them
        /// case-sensitively.
        /// </summary>
        private Dictionary<string, DbParam> _params = new Dictionary<string, DbParam>();

        // Průchozí vlastnost, která umožňuje načitat i některé vlastnosti DbParam
        public virtual DbParam this[string name]
        {
            get
            {
                // A name that was never set makes the dictionary throw KeyNotFoundException.
                return _params[FixName(name)];
            }
            set
            {
                if(value == null)   // Zde rozpoznáme požadavek na smazání parametru
                {
                    // The name is not removed: it keeps an empty parameter, so it is still
                    // substituted and listed, as SQL null.
                    _params[FixName(name)] = new DbParam();
                    return;
                }
                _params[FixName(name)] = value;
            }
        }

        /// <summary>
        /// Nastaví parametry a jejich hodnoty podle zadaného objektu.
        /// </summary>
        public IDbParams Params
        {
            // The assigned object writes its values into this collection through WriteParams;
            // assigning null does nothing, and there is no getter.
            set { if(value != null) value.WriteParams(this); }
        }
        public DbParams() { }

        private static string FixName(string name)
        {
            string ret = name;
            if(name.Substring(0,1) != "@")
                ret = "@" + name;
            return ret;
        }

        #region SqlQuery
        internal string SqlQuery(string dot)
        {
            // všechny parametry jedním průchodem, aby se nenahrazovalo uvnitř už vložených hodnot
            List<string> names = _params.Keys.Where(pname => _params[pname].Direction == DbParamDirection.Input).ToList();
            // With no input parameters the text is returned unchanged.
            if (names.Count == 0)
                return dot;
            // One case-insensitive alternation of all input names, each followed by \b. Example:
            // with @id and @name set, the pattern is "(@id|@name)\b", so "x = @id" is replaced but
            // "@idx" is left alone, because no word boundary follows "@id" there.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("(" + string.Join("|", names) + @")\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The regex ignores case but the dictionary does not, so each match is mapped back to
            // its key by an ordinal case-insensitive search of names, taking the first that fits,
            // then rendered with SqlValue(false).
            return re.Replace(dot, m => _params[names.First(pname => string.Equals(pname, m.Value, StringComparison.OrdinalIgnoreCase))].SqlValue(false));
        }
        internal string SqlList()
        {
            List<string> outPar = new List<string>();
            foreach (string pname in _params.Keys)
            {
                DbParam dbP = _params[pname];
                if (dbP.Direction == DbParamDirection.Input)
                {
                    string s = dbP.SqlValue(true);
                    outPar.Add(string.Format("{0} = {1}", pname, s));
                }
            }
            return string.Join(", " + Environment.NewLine, outPar.ToArray());
        }
        #endregion
    }
    #endregion
}

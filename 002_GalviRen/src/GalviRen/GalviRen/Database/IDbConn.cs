/*
 * Abstract base for database connections; concrete subclasses run SQL text and return scalars,
 * typed columns, rows, tables, data sets or XML elements. A connection string or DbConnProp
 * converts implicitly into a new SingleDbConn or SingleDbConnWithProp, one fresh instance per
 * conversion.
 */
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Bet.Xml;

namespace Bet.Database
{
    public abstract class IDbConn
    {
        public abstract void RunSQL(string SQLPrikaz);
        public abstract object GetValue(string SQLprikaz);
        public T[] GetColumn<T>(string SQLprikaz)
        {
            // Passes a null converter, leaving element conversion to the subclass's overload.
            return GetColumn<T>(SQLprikaz, null);
        }
        public abstract T[] GetColumn<T>(string SQLprikaz, ColItemConverter<T> converter);
        public abstract DataRow GetDataRow(string SQLprikaz);
        public abstract DataRow[] GetDataRows(string SQLprikaz);
        public abstract DataTable GetDataTable(string SQLprikaz);
        public abstract DataSet GetDataSet(string SQLprikaz);
        public abstract Bet.Xml.XmlDataElement GetXmlDataElement(string SQLprikaz);
        public abstract bool withoutLog { get; set; }

        public delegate T ColItemConverter<T>(object o);
        public static implicit operator IDbConn(string connString)
        {
            return new SingleDbConn(connString);
        }

        public static implicit operator IDbConn(DbConnProp dbProp)
        {
            return new SingleDbConnWithProp(dbProp);
        }
    }
}

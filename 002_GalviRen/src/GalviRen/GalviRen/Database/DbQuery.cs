/*
 * Holds SQL text whose @-named parameters are kept in the inherited DbParams, and runs it through
 * an IDbConn. Every execution method expands the input parameters with SqlQuery at call time, so
 * values set after construction are used. The finished string then goes to the matching IDbConn
 * method.
 */
using System.Data;

using GalviRen;
using Bet.Xml;

namespace Bet.Database
{
    /// <summary>
    /// Objekt reprezentující SQLprikaz včetně parametrů.
    /// Obsahuje metody pro kompilaci a spuštění SQL dotazu
    /// </summary>
    public class DbQuery: DbParams
    {
        private string _sql;
        public string SQLquery { get { return _sql; } }
        /// <summary>
        /// Gives the same expanded text the execution methods send, for inspecting the final
        /// statement.
        /// </summary>
        public string FullSQLquery { get { return this.SqlQuery(_sql); } }
        public DbQuery(string SQLquery)
        {
            _sql = SQLquery;
        }
        public static implicit operator DbQuery(string SQLquery)
        {
            return new DbQuery(SQLquery);
        }
        /// <summary>
        /// Appends to the existing query and returns the same instance, so q + "..." modifies q
        /// itself rather than producing a copy.
        /// </summary>
        public static DbQuery operator +(DbQuery q, string SQLquery)
        {
            q._sql += SQLquery;
            return q;
        }

        public void RunSQL(IDbConn cn)
        {
            (cn).RunSQL(SqlQuery(_sql));
        }
        public object GetValue(IDbConn cn)
        {
            return (cn).GetValue(SqlQuery(_sql));
        }
        public T[] GetColumn<T>(IDbConn cn)
        {
            return (cn).GetColumn<T>(SqlQuery(_sql));
        }
        public T[] GetColumn<T>(IDbConn cn, IDbConn.ColItemConverter<T> converse)
        {
            return (cn).GetColumn(SqlQuery(_sql), converse);
        }
        public DataRow GetDataRow(IDbConn cn)
        {
            return (cn).GetDataRow(SqlQuery(_sql));
        }
        public DataRow[] GetDataRows(IDbConn cn)
        {
            return (cn).GetDataRows(SqlQuery(_sql));
        }
        public DataTable GetDataTable(IDbConn cn)
        {
            return (cn).GetDataTable(SqlQuery(_sql));
        }
        public DataSet GetDataSet(IDbConn cn)
        {
            return (cn).GetDataSet(SqlQuery(_sql));
        }
        public XmlDataElement GetXmlDataElement(IDbConn cn)
        {
            return (cn).GetXmlDataElement(SqlQuery(_sql));
        }
    }
}

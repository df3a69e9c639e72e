/*
 * Runs a stored procedure by building an EXEC statement from the procedure name and the input
 * parameters kept in DbParams. The built text is handed to the matching IDbConn method, and it is
 * rebuilt on every call.
 */
using System.Data;

using GalviRen;

namespace Bet.Database
{
    public class DbSp: DbParams
    {
        private string _procName;
        public string procName { get { return _procName; } }
        public DbSp(string procName)
        {
            _procName = procName;
        }
        public static implicit operator DbSp(string procName)
        {
            return new DbSp(procName);
        }

        public string SqlQuery()
        {
            return string.Format("EXEC {0}\r\n{1}", procName, SqlList());
        }

        #region Operace s DB
        public void RunSQL(IDbConn cn)
        {
            (cn).RunSQL(SqlQuery());
        }
        public object GetValue(IDbConn cn)
        {
            return (cn).GetValue(SqlQuery());
        }
        public T[] GetColumn<T>(IDbConn cn)
        {
            return (cn).GetColumn<T>(SqlQuery());
        }
        public T[] GetColumn<T>(IDbConn cn, IDbConn.ColItemConverter<T> converse)
        {
            return (cn).GetColumn<T>(SqlQuery(), converse);
        }
        public DataRow GetDataRow(IDbConn cn)
        {
            return (cn).GetDataRow(SqlQuery());
        }
        public DataRow[] GetDataRows(IDbConn cn)
        {
            return (cn).GetDataRows(SqlQuery());
        }
        public DataTable GetDataTable(IDbConn cn)
        {
            return (cn).GetDataTable(SqlQuery());
        }
        public DataSet GetDataSet(IDbConn cn)
        {
            return (cn).GetDataSet(SqlQuery());
        }
        public Xml.XmlDataElement GetXmlDataElement(IDbConn cn)
        {
            return (cn).GetXmlDataElement(SqlQuery());
        }
        #endregion
    }
}

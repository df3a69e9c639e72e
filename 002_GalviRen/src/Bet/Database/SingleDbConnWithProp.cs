/*
 * Runs each IDbConn call on a new DbConn built from the stored DbConnProp without a transaction,
 * copies withoutLog and the command timeout to it, and closes it before returning. No session
 * state survives between calls, so temp tables, SET options and @@IDENTITY from one call are gone
 * in the next, and statements run in autocommit mode. The returned DataRow, DataTable and DataSet
 * objects are filled in memory and stay usable after the connection closes.
 */
using System.Data;
using Bet.Xml;
using GalviRen;

namespace Bet.Database
{
    //s ohledem na context pooling
    public class SingleDbConnWithProp : IDbConn
    {
        /// <summary>
        /// Read on every call, so changes made to this object after construction apply to later
        /// calls.
        /// </summary>
        private DbConnProp _dbProp;

        public override bool withoutLog { get; set; }

        public SingleDbConnWithProp(DbConnProp dbProp)
        {
            _dbProp = dbProp;
        }

        public override void RunSQL(string SQLprikaz)
        {
            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                // Set after construction: the DbConn constructor received -1, but WithoutTran
                // means no command has run yet, so this timeout covers the caller's SQL.
                cnn.cmdTimeout = _dbProp.commandTimeout;

                cnn.RunSQL(SQLprikaz);
                // An explicit Close is followed by Dispose from using. Without a transaction both
                // only close the SqlConnection, which allows a repeated Close.
                cnn.Close();
            }
        }

        public override object GetValue(string SQLprikaz)
        {
            object result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetValue(SQLprikaz);
                cnn.Close();
            }

            return result;
        }

        public override T[] GetColumn<T>(string SQLprikaz, ColItemConverter<T> converter)
        {
            T[] result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                // The converter is passed through unchanged, so null still selects DbConn's
                // built-in conversion for the common types.
                result = cnn.GetColumn<T>(SQLprikaz, converter);
                cnn.Close();
            }

            return result;
        }

        public override System.Data.DataRow GetDataRow(string SQLprikaz)
        {
            System.Data.DataRow result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetDataRow(SQLprikaz);
                cnn.Close();
            }

            return result;
        }

        public override System.Data.DataRow[] GetDataRows(string SQLprikaz)
        {
            System.Data.DataRow[] result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetDataRows(SQLprikaz);
                cnn.Close();
            }

            return result;
        }

        public override System.Data.DataTable GetDataTable(string SQLprikaz)
        {
            System.Data.DataTable result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetDataTable(SQLprikaz);
                cnn.Close();
            }

            return result;
        }

        public override System.Data.DataSet GetDataSet(string SQLprikaz)
        {
            System.Data.DataSet result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetDataSet(SQLprikaz);
                cnn.Close();
            }

            return result;

        }

        /// <summary>
        /// Like the other members, opens a fresh connection for this one call and returns the XML
        /// built by DbConn from the rows' first column.
        /// </summary>
        public override XmlDataElement GetXmlDataElement(string SQLprikaz)
        {
            XmlDataElement result = null;

            using (DbConn cnn = new DbConn(_dbProp.connString, Db.WithoutTran))
            {
                cnn.withoutLog = withoutLog;
                cnn.cmdTimeout = _dbProp.commandTimeout;

                result = cnn.GetXmlDataElement(SQLprikaz);
                cnn.Close();
            }

            return result;
        }

    }
}

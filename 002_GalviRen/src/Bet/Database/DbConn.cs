/*
 * Wraps one SqlConnection that is opened in the constructor. Unless a constructor receives
 * something other than DefaultConnTransaction.With, it runs SET XACT_ABORT ON and BEGIN TRAN at
 * once, so later statements join that transaction until Close or Dispose finishes it through
 * CloseTran. Each public query method first writes its SQL to the log shared by all instances,
 * then builds a SqlCommand or SqlDataAdapter on the open connection, applying cmdTimeout only when
 * it is not -1. Server info messages are queued by an InfoMessage handler and drained by reading
 * Msgs. The internal transaction and @@TRANCOUNT statements bypass the log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Xml;
using Bet.Xml;
using GalviRen;

namespace Bet.Database
{
    // zapisuje sql do logu

    /// <summary>
    /// Connetion na db, 
    /// </summary>
    public class DbConn : IDbConn, IDisposable
    {
        /// <summary>
        /// Opened in the constructor and used by every command; its state decides whether CloseTran
        /// still queries the server.
        /// </summary>
        private SqlConnection cnn;

        /// <summary>
        /// Filled by cnn_InfoMessage and replaced by an empty list on each read of Msgs.
        /// </summary>
        private List<string> _msgs = new List<string>();

        /// <summary>
        /// Fixed at construction; when true, Close and Dispose finish the transaction begun in the
        /// constructor.
        /// </summary>
        private bool _withTran;
        // utility

        /// <summary>
        /// info message sql serveru- low level 
        /// </summary>
        void cnn_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // One event can carry several SqlError entries, such as PRINT output, and each message
            // is queued.
            foreach (SqlError err in e.Errors)
            {
                _msgs.Add(err.Message);
            }
        }

        /// <summary>
        /// -1 keeps SqlCommand's default timeout. The value is read when each command or adapter is
        /// created, so changing it affects later statements only.
        /// </summary>
        public int cmdTimeout { get; set; }

        /// <summary>
        /// When true, WriteSqlLog skips this instance's statements.
        /// </summary>
        public override bool withoutLog { get; set; }

        public DbConn(string connString)
            : this(connString, -1, true)
        { }

        /// <summary>
        /// Only DefaultConnTransaction.With opens a transaction; the constructors without this
        /// argument always open one.
        /// </summary>
        public DbConn(string connString, DefaultConnTransaction withTran)
            : this(connString, -1, withTran == DefaultConnTransaction.With)
        {
        }

        public DbConn(DbConnProp dbProp)
            : this(dbProp.connString, dbProp.commandTimeout, true)
        { }

        public DbConn(DbConnProp dbProp, DefaultConnTransaction withTran)
            : this(dbProp.connString, dbProp.commandTimeout, withTran == DefaultConnTransaction.With)
        {
        }

        /// <summary>
        /// The connection must be open before the transaction statements run. SET XACT_ABORT ON
        /// makes a runtime error roll back the whole transaction rather than only the failing
        /// statement, and both setup statements run unlogged.
        /// </summary>
        private DbConn(string connString, int cmdTimeout, bool withTran)
        {
            this._withTran = withTran;
            this.cmdTimeout = cmdTimeout;
            cnn = new SqlConnection(connString);
            cnn.Open();
            cnn.InfoMessage += new SqlInfoMessageEventHandler(cnn_InfoMessage);
            _msgs = new List<string>();
            //transakce
            if (_withTran)
            {
                RunSQL("SET XACT_ABORT ON", false);
                RunSQL("BEGIN TRAN", false);
            }
        }

        /// <summary>
        /// Close and Dispose do the same work. Because CloseTran checks the connection state,
        /// calling both reaches the server only once.
        /// </summary>
        public void Close()
        {
            if (_withTran)
            { CloseTran(); }
            cnn.Close();
        }

        public void Dispose()
        {
            if (_withTran)
            { CloseTran(); }
            cnn.Close();
        }

        protected void CloseTran()
        {
            // Once the connection is closed, all checks are skipped, so a second Close or Dispose
            // sends nothing.
            if (cnn.State != ConnectionState.Closed)
            {
                // @@TRANCOUNT is 0 if XACT_ABORT already rolled the transaction back after an
                // error, and then nothing is committed.
                int tranCount = Conv.ToInt(GetValue("SELECT @@TRANCOUNT", false));
                if (tranCount > 0)
                {
                    RunSQL("COMMIT TRAN", false);
                    // COMMIT lowers @@TRANCOUNT by only one. A count still above zero means the
                    // executed SQL left another BEGIN TRAN open, so nothing is durable yet and
                    // ROLLBACK undoes every level.
                    int trCount = Conv.ToInt(GetValue("SELECT @@TRANCOUNT", false));
                    if (trCount > 0)
                    {
                        RunSQL("ROLLBACK TRAN", false);
                    }
                }
            }
        }

        /// <summary>
        /// messages vyhozene sql serverem
        /// </summary>
        public string[] Msgs
        {
            get
            {
                // Reading drains the queue: two reads in a row return the messages once, then an
                // empty array unless new ones arrived.
                string[] result = _msgs.ToArray();
                _msgs = new List<string>();
                return result;
            }
        }

        /// <summary>
        /// log file pro 
        /// </summary>
        static LogFile _log;

        /// <summary>
        /// Static, so one log serves every DbConn in the process; Db.logFile is the public setter.
        /// </summary>
        internal static LogFile logFile
        {
            get
            { return _log; }

            set
            {
                _log = value;
            }
        }

        private void WriteSqlLog(string dotaz)
        {
            // Writes only when this instance allows logging and a defined log is set, appending to
            // the file named by _log.datedName. Any exception is swallowed, so a logging failure
            // does not stop the SQL from running.
            if (!withoutLog && _log != null && _log.isDefined)
            {
                try
                {
                    //dává pozor, aby si nedělal nádrah na netirvialních chybách
                    using (StreamWriter sw = File.AppendText(_log.datedName))
                    {
                        // Each entry is a timestamp header line, then the SQL text, then a blank
                        // separator line.
                        sw.Write("-- {0:dd/MM/yyyy - HH:mm:ss.ffff} --", DateTime.Now);
                        sw.WriteLine();
                        sw.Write(dotaz);
                        sw.WriteLine();
                        sw.WriteLine();
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch { }
            }
        }

        #region --- prikazy s vyuzitim other

        /// <summary>
        /// vykona prikaz na sql serveru
        /// </summary>
        /// <param name="SQLprikaz"></param>
        public override void RunSQL(string SQLprikaz)
        {
            // Public calls are logged; the overload with log set to false is used for the internal
            // transaction statements.
            RunSQL(SQLprikaz, true);
        }

        protected void RunSQL(string SQLprikaz, bool log)
        {
            if (log)
            {
                WriteSqlLog(SQLprikaz);
            }
            SqlCommand cmd = new SqlCommand(SQLprikaz, cnn);
            if (cmdTimeout > -1) { cmd.CommandTimeout = cmdTimeout; }
            cmd.ExecuteNonQuery();
        }

        public override object GetValue(string SQLprikaz)
        {
            return GetValue(SQLprikaz, true);
        }

        protected object GetValue(string SQLprikaz, bool log)
        {
            if (log)
            {
                WriteSqlLog(SQLprikaz);
            }
            SqlCommand cmd = new SqlCommand(SQLprikaz, cnn);
            if (cmdTimeout > -1) { cmd.CommandTimeout = cmdTimeout; }
            // ExecuteScalar returns null when there are no rows and DBNull.Value when the first
            // cell is SQL NULL.
            return cmd.ExecuteScalar();
        }

        public override T[] GetColumn<T>(string SQLprikaz, ColItemConverter<T> converter)
        {
            // A null converter is replaced by a Conv-based one chosen by T. For int, long,
            // decimal, string, DateTime and bool the method recurses with a typed anonymous
            // delegate. The cast through object is needed because the compiler can't convert int[]
            // and the like straight to T[]. Any other T reaches the ArgumentNullException below.
            if (converter == null)
            {
                if (typeof(T) == typeof(int))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToInt(p); });
                }
                if (typeof(T) == typeof(long))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToLong(p); });
                }
                if (typeof(T) == typeof(decimal))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToDec(p); });
                }
                if (typeof(T) == typeof(string))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToString(p); });
                }
                if (typeof(T) == typeof(DateTime))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToDate(p); });
                }
                if (typeof(T) == typeof(bool))
                {
                    return (T[])(object)GetColumn(SQLprikaz, delegate(object p) { return Conv.ToBool(p); });
                }
            }
            if (converter == null) { throw new ArgumentNullException("converter"); }

            WriteSqlLog(SQLprikaz);
            SqlCommand cmd = new SqlCommand(SQLprikaz, cnn);
            if (cmdTimeout > -1) { cmd.CommandTimeout = cmdTimeout; }
            List<T> result = new List<T>();
            using (SqlDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    // Only the first column of each row is read, and a SQL NULL reaches the
                    // converter as DBNull.Value. DynamicInvoke is a late-bound call returning
                    // object, which is then cast to T.
                    object p = rdr[0];
                    T sd = (T)converter.DynamicInvoke(p);
                    result.Add(sd);
                }
            }
            return result.ToArray();
        }

        // data radky, tabulky

        /// <summary>
        /// vrati prvni datovy radek (pokud existuje)
        /// </summary>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public override DataRow GetDataRow(string SQLprikaz)
        {
            WriteSqlLog(SQLprikaz);
            SqlDataAdapter adp = new SqlDataAdapter(SQLprikaz, cnn);
            if (cmdTimeout > -1) { adp.SelectCommand.CommandTimeout = cmdTimeout; }
            DataSet ds = new DataSet();
            adp.Fill(ds);
            // Only the first result set is used; if it has no rows, the method returns null.
            DataTable dt = ds.Tables[0];
            DataRow dtr = null;
            if (dt.Rows.Count > 0)
            {
                dtr = dt.Rows[0];
            }
            return dtr;
        }

        public override DataRow[] GetDataRows(string SQLprikaz)
        {
            WriteSqlLog(SQLprikaz);
            SqlDataAdapter adp = new SqlDataAdapter(SQLprikaz, cnn);
            if (cmdTimeout > -1) { adp.SelectCommand.CommandTimeout = cmdTimeout; }
            DataSet ds = new DataSet();
            adp.Fill(ds);
            DataTable dt = ds.Tables[0];
            // Rows are copied to an array but still belong to dt; an empty result gives a
            // zero-length array.
            DataRow[] drs = new DataRow[dt.Rows.Count];
            dt.Rows.CopyTo(drs, 0);
            return drs;
        }

        /// <summary>
        /// vrati data jako datatable
        /// </summary>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public override DataTable GetDataTable(string SQLprikaz)
        {
            WriteSqlLog(SQLprikaz);
            SqlDataAdapter adp = new SqlDataAdapter(SQLprikaz, cnn);
            if (cmdTimeout > -1) { adp.SelectCommand.CommandTimeout = cmdTimeout; }
            DataSet ds = new DataSet();
            adp.Fill(ds);
            // Any further result sets of a multi-statement batch are dropped here; GetDataSet
            // keeps them all.
            return ds.Tables[0];
        }

        /// <summary>
        /// vrati data jako dataset
        /// </summary>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public override DataSet GetDataSet(string SQLprikaz)
        {
            WriteSqlLog(SQLprikaz);
            SqlDataAdapter adp = new SqlDataAdapter(SQLprikaz, cnn);
            if (cmdTimeout > -1) { adp.SelectCommand.CommandTimeout = cmdTimeout; }
            DataSet ds = new DataSet();
            adp.Fill(ds);
            return ds;
        }

        /// <summary>
        /// vraci data jako xml dokument
        /// </summary>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        private XmlDocument GetXmlDataSetInner(string SQLprikaz)
        {
            WriteSqlLog(SQLprikaz);
            SqlDataAdapter adp = new SqlDataAdapter(SQLprikaz, cnn);
            DataSet ds = new DataSet();
            if (cmdTimeout > -1) { adp.SelectCommand.CommandTimeout = cmdTimeout; }
            adp.Fill(ds);
            StringBuilder sb1 = new StringBuilder();
            sb1.Append("<data>");
            // The first-column strings of all rows are joined in order, so XML returned in several
            // pieces is reassembled, and the <data> wrapper gives several top-level elements one
            // root. A NULL first cell fails the string cast with InvalidCastException.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                sb1.Append((string)dr[0]);
            }
            sb1.Append("</data>");
            XmlDocument xdoc = new XmlDocument();
            // A null XmlResolver stops LoadXml from fetching any external DTD or entity.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(sb1.ToString());
            return xdoc;
        }

        public override XmlDataElement GetXmlDataElement(string SQLprikaz)
        {
            return (XmlDataElement)GetXmlDataSetInner(SQLprikaz);
        }
        #endregion

        /// <summary>
        /// vraci  posledni pouzite ID v db
        /// </summary>
        /// <returns></returns>
        public int GetLastID()
        {

            // @@IDENTITY is the last identity value generated in this session in any scope, so an
            // insert made by a trigger can replace the caller's value. When none was generated it
            // is NULL, and Convert.ToInt32 throws on DBNull. The query is logged like any public
            // GetValue call.
            return Convert.ToInt32(GetValue("SELECT @@Identity;"));
        }

    }
}

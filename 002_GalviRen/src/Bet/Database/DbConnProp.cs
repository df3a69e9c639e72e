/*
 * Holds the connection string and command timeout read by DbConn and SingleDbConnWithProp; a
 * timeout of -1 keeps the command's default.
 */
using System.Data.SqlClient;

namespace Bet.Database
{
    // za necively hlavicka- vetsinou connstring- plus 
    public class DbConnProp
    {
        public string connString { get; set; }

        public int commandTimeout { get; set; }

        public DbConnProp()
        {
            commandTimeout = -1;

        }
        public DbConnProp(string connString, int commandTimeout)
        {
            this.connString = connString;
            this.commandTimeout = commandTimeout;
        }

    }
}

namespace Bet.Database
{
    /// <summary>
    /// Spojení z connection stringu: pro každé volání otevře nové spojení
    /// </summary>
    public class SingleDbConn : SingleDbConnWithProp
    {
        /// <summary>
        /// A timeout of -1 means commands keep their default timeout.
        /// </summary>
        public SingleDbConn(string connString)
            : base(new DbConnProp(connString, -1))
        {
        }
    }
}

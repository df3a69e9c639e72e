namespace Bet.Database
{
    /// <summary>
    /// Zda se prázdná hodnota zapisuje jako NULL
    /// </summary>
    public enum WithNullOption
    {
        /// <summary>
        /// WithNull: QDate writes DateTime.MinValue as the SQL keyword Null.
        /// </summary>
        WithNull,
        WithoutNull
    }
}

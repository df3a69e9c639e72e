namespace Bet.Database
{
    /// <summary>
    /// Zda spojení otevírá transakci
    /// </summary>
    public enum DefaultConnTransaction
    {
        /// <summary>
        /// With: the constructor runs SET XACT_ABORT ON and BEGIN TRAN; Close commits.
        /// </summary>
        With,
        Without
    }
}

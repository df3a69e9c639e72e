namespace Bet.Database
{
	/// <summary>
	/// Objekt, který umí zapsat své hodnoty jako parametry dotazu (DbParams.Params)
	/// </summary>
	public interface IDbParams
	{
		void WriteParams(DbParams p);
	}
}

namespace Bet.Database
{
	/// <summary>
	/// Jak se spojují podmínky jedné skupiny ve WHERE
	/// </summary>
	public enum GroupType
	{
		And,
		Or,
		NotAnd,
		NotOr
	}
}

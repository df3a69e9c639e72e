namespace Bet.Database
{
	/// <summary>
	/// Směr parametru SQL dotazu
	/// </summary>
	public enum DbParamDirection
	{
		Input,
		Output,
		InputOutput
	}
}

/// <summary>
/// One symbol of a production and how many times in a row it is produced (min to max).
/// </summary>
public struct SymbolRange
{
	public string symbol;
	public int min;
	public int max;
}

/// <summary>
/// The difference seasonal climates places have can currently be reduced to a simple enum
/// </summary>
public enum SeasonType
{
	/// <summary>
	/// Temperate is 0, so a default value is Temperate.
	/// </summary>
	Temperate,
	Rain,
	Dry
}

/// <summary>
/// The type of mining of a mine.
/// </summary>
public enum OreType
{
	/// <summary>
	/// NoOre is 0, so a default value means no ore.
	/// </summary>
	NoOre,
	Metal,
	Gem,
    Obsidian,
    Gold
}

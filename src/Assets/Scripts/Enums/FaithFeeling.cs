/// <summary>
/// The feelings of the cityfor a faith (hate to love)
/// </summary>
public enum FaithFeeling
{
	/// <summary>
	/// Faithful is 0, so an unset value reads as Faithful.
	/// </summary>
	Faithful,
	Undecided,
	Faithless
}

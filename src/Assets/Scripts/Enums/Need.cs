/// <summary>
/// A psychological need satisfied by acting and is used to drive action.
/// Sustenance needs to be satisified on individual level and other needs
/// on the tribe level.
/// </summary>
public enum Need
{
    /// <summary>
    /// Need for food.  Kept on individual level to avoid starvation.
    /// </summary>
    Sustenance,
	Offspring,
	Fellowship,
	Abundance,
	Esteem,
	Safety,
	/// <summary>
	/// Count is 6, the number of real needs, and Unassigned sits after it, so loops up to Count
	/// skip Unassigned.
	/// </summary>
	Count,
	Unassigned 
}

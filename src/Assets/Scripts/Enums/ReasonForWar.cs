/// <summary>
/// The reasons a tribe might wage war on another tribe
/// </summary>
public enum ReasonForWar
{
	Resources,
	Hate,
	BorderControl,
	Ambition,
	Religion,
	/// <summary>
	/// Count is 5, the number of reasons above it, so new reasons go before it.
	/// </summary>
	Count
}

/// <summary>
/// The feelings for a city (hate to love)
/// </summary>
public enum CityFeelings
{
	/// <summary>
	/// Love is 0 and Hate is 4, so a default value is Love.
	/// </summary>
	Love,
	Like,
	Indifference,
	Dislike,
	Hate,
}

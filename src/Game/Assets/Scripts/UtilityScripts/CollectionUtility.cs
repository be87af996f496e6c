using System.Collections.Generic;

public static class CollectionUtility
{
	/// <summary>
	/// Removes the null entries, and the destroyed ones of Unity objects.
	/// </summary>
	public static void ClearNullsFromList<T>(this List<T> list) where T : class
	{
		list.RemoveAll(item => item == null || (item is UnityEngine.Object unityObject && unityObject == null));
	}

	/// <summary>
	/// Removes the destroyed and the razed cities.
	/// </summary>
	public static void ClearNullsAndRaizedFromCityList(List<City> cities)
	{
		cities.RemoveAll(city => city == null || city.isRazed);
	}
}

// Stand-in for the game's analytics service: each event is only logged here; nothing is recorded elsewhere
// and nothing is sent anywhere.
using UnityEngine;

/// <summary>
/// Every method is static and returns nothing, so an event is reported with a single call and the
/// caller has nothing to check afterwards.
/// </summary>
public static class AnalyticHelper
{
	/// <summary>
	/// Every public method below ends in this one call and passes a fixed name equal to its own
	/// method name. Each call therefore writes exactly one console line, such as "Analytics event
	/// (not sent): Bless".
	/// </summary>
	private static void Log(string eventName)
	{
		Debug.LogFormat("Analytics event (not sent): {0}", eventName);
	}

	public static void Proclaim(Commandment commandment)
	{
		Log("Proclaim");
	}

	public static void Bless(CommandmentAssociation association)
	{
		Log("Bless");
	}

	public static void Condemn(CommandmentAssociation association)
	{
		Log("Condemn");
	}

	public static void FollowerDeath(Follower follower)
	{
		Log("FollowerDeath");
	}

	public static void RenameFollower()
	{
		Log("RenameFollower");
	}

	public static void RenameCity()
	{
		Log("RenameCity");
	}

	public static void GameOver(SaveDataContext context)
	{
		Log("GameOver");
	}

	public static void GotoAdvisors()
	{
		Log("GotoAdvisors");
	}

	public static void GotoChronicler()
	{
		Log("GotoChronicler");
	}

	public static void ReviewPopupShown()
	{
		Log("ReviewPopupShown");
	}

	public static void ReviewPopupClicked()
	{
		Log("ReviewPopupClicked");
	}

	public static void ReviewPopupClosed()
	{
		Log("ReviewPopupClosed");
	}
}

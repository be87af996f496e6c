// Stand-in for the game's bug-report service: the report is only logged; nothing is sent anywhere.
using UnityEngine;

public static class BugReport
{
	public static void Send(string message)
	{
		Debug.LogWarningFormat("Bug report (not sent): {0}", message);
	}
}

using System.Collections;

public static class CoroutineHelper
{
	/// <summary>
	/// Runs the coroutine to its end at once, nested coroutines included; what it waits for is not waited for.
	/// </summary>
	public static void ExecuteCoroutineNow(this IEnumerator routine)
	{
		while (routine.MoveNext())
		{
			var nested = routine.Current as IEnumerator;
			if (nested != null)
			{
				ExecuteCoroutineNow(nested);
			}
		}
	}
}

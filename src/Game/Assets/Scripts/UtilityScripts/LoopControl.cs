using UnityEngine;

/// <summary>
/// Guards a loop that might never end: StartupControl before the loop, CheckControl in each pass,
/// which is true (and logs an error) once the loop has run more passes than allowed.
/// </summary>
public static class LoopControl
{
	private const int DefaultMaxIterations = 10000;

	private static int iterations;
	private static int maxIterations = DefaultMaxIterations;

	public static void StartupControl(int maxIterations = DefaultMaxIterations)
	{
		iterations = 0;
		LoopControl.maxIterations = maxIterations;
	}

	public static bool CheckControl(string loopName, Object context = null)
	{
		if (++iterations <= maxIterations)
			return false;

		Debug.LogErrorFormat(context, "Loop stopped after {0} passes: {1}", maxIterations, loopName);
		return true;
	}
}

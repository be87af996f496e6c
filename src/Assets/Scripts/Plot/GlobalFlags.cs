using UnityEngine;

/// <summary>
/// Global flags.
/// </summary>
public class GlobalFlags : MonoBehaviour {

	/// <summary>
	/// The flags, intended to be a unit of boolean
	/// </summary>
	private static Flag flags;

	/// <summary>
	/// Determines whether this <see cref="GlobalFlags"/> is set the specified flag.
	/// </summary>
	/// <returns><c>true</c> if this instance is set the specified flag; otherwise, <c>false</c>.</returns>
	/// <param name="flag">Flag.</param>
	public static bool IsSet(Flag flag) {
		// For a multi-bit flag this is true only if all its bits are set. None always returns
		// true.
		return ( GlobalFlags.flags & flag ) == flag;
	}

	/// <summary>
	/// Set the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public static void Set(Flag flag) {
		// The field is static, so every instance and caller shares one set of flags.
		GlobalFlags.flags |= flag;
	}

	/// <summary>
	/// Toggle the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public static void Toggle(Flag flag) {
		// Flips each bit of the flag, leaving other flags untouched.
		GlobalFlags.flags ^= flag;
	}

	/// <summary>
	/// Clear the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public static void Clear(Flag flag) {
		GlobalFlags.flags &= ~flag;
	}

	/// <summary>
	/// Set the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void Set(string flag) {
		// Case-insensitive. An unknown name throws. Comma-separated names are combined into one
		// value.
		Flag parsedFlag = (Flag)System.Enum.Parse( typeof(Flag), flag, true);
		GlobalFlags.flags |= parsedFlag;
	}

	/// <summary>
	/// Toggle the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void Toggle(string flag) {
		Flag parsedFlag = (Flag)System.Enum.Parse( typeof(Flag), flag, true);
		GlobalFlags.flags ^= parsedFlag;
	}

	/// <summary>
	/// Clear the specified flag.
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void Clear(string flag) {
		Flag parsedFlag = (Flag)System.Enum.Parse( typeof(Flag), flag, true);
		GlobalFlags.flags &= ~parsedFlag;
	}

	/// <summary>
	/// Flag.
	/// </summary>
	[System.Flags]
	public enum Flag {
		None = 0,
		/// <summary>
		/// Each new flag needs its own bit (next is 1 &lt;&lt; 1), or flags overlap.
		/// </summary>
		IntroPlayed = 1 << 0
	}
}

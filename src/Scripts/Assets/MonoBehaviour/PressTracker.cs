using UnityEngine;

/// <summary>
/// This is a struct, so each copy tracks its own state. Keep it in a field and not in a local copy.
/// </summary>
public struct PressTracker
{
	private enum State
	{
		Up,
		Down,
		Invalid,
	}

	/// <summary>
	/// Defaults to Up, the first enum member.
	/// </summary>
	private State state;

	public bool isPressed {
		get {
			return state == State.Down;
		}
	}

	/// <summary>
	/// Check if a press is considered valid. This will normally be true unless the user
	/// had already pressed down while this tracker was invalid.
	/// </summary>
	public bool isValid {
		get {
			return state != State.Invalid;
		}
	}

	/// <summary>
	/// Press the virtual button. Returns true when button was initially pressed.
	/// </summary>
	public bool Press(bool newState)
	{
		if (newState) {
			// Only an Up to Down transition reports a press. Holding, or pressing while Invalid,
			// returns false.
			if (state == State.Up) {
				state = State.Down;
				return true;
			}
		} else {
			// Releasing always resets to Up, which is the only way out of Invalid.
			state = State.Up;
		}
		return false;
	}

	public void InvalidPress()
	{
		// once pressed, we can't invalidate until the user takes their finger off the button
		if (state != State.Down) {
			state = State.Invalid;
		}
	}
}

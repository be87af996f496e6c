/*
 * Holds the timing and sinking settings that Remnant reads: total lifetime, model swap interval,
 * sink duration, curve and depth. They are exposed through read-only properties as a
 * ScriptableObject created from the Values menu.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "RemnantValues", menuName = "Values/Remnant Values", order = 13)]
public class RemnantValues : ScriptableObject {
	[SerializeField] private float totalLifetime=200f;
	[SerializeField] private float modelChangeInterval = 60f;
	[SerializeField] private float sinkTime = 2f;
	/// <summary>
	/// The default ease curve goes from 0 to 1, so a remnant ends SinkMagnitude units below where
	/// it started.
	/// </summary>
	[SerializeField] private AnimationCurve sinkCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField] private float sinkMagnitude = 1f;

	public float TotalLifetime {
		get {
			return this.totalLifetime;
		}
	}

	public float ModelChangeInterval {
		get {
			return this.modelChangeInterval;
		}
	}
	public float SinkTime {
		get { return sinkTime; }
	}

	public AnimationCurve SinkCurve {
		get { return sinkCurve; }
	}

	public float SinkMagnitude {
		get { return sinkMagnitude; }
	}
}

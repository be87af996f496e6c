using ProtoBuf;

/// <summary>
/// Counts time up to a delay. AddTime returns true when the delay is reached and then starts over.
/// </summary>
[ProtoContract]
public struct Timer
{
	[ProtoMember(1)]
	public float delay;

	[ProtoMember(2)]
	private float time;

	public Timer(float delay)
	{
		this.delay = delay;
		this.time = 0f;
	}

	/// <summary>
	/// Adds time; true when the delay is reached, and the timer starts over.
	/// </summary>
	public bool AddTime(float deltaTime)
	{
		time += deltaTime;
		if (time >= delay)
		{
			time = 0f;
			return true;
		}
		return false;
	}

	public void Reset()
	{
		time = 0f;
	}

	/// <summary>
	/// How far the timer is towards its delay, 0 to 1.
	/// </summary>
	public float GetPercentDone()
	{
		return time / delay;
	}
}

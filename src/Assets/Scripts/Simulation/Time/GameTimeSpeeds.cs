using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The game speed chosen by the player (the speed toggles of ScriptableSpeed) and the speeds that
/// other parts of the game force for a while (PushOverrideSpeed/PopOverrideSpeed, latest first).
/// Speed 0 is paused.
/// </summary>
[ProtoContract]
public class GameTimeSpeeds : MonoBehaviour
{
	[Tooltip("Time scale of each speed: paused, speed 1, speed 2, speed 3")]
	[SerializeField]
	private float[] timeScales = { 0f, 1f, 2f, 3f };

	[Tooltip("Speed of a new game")]
	[SerializeField]
	private int defaultSpeed = 1;

	[Tooltip("The speed toggles: the toggle of the speed set at the start and after a load is on")]
	[SerializeField]
	private ScriptableSpeed scriptableSpeed;

	[NonSerialized]
	[ProtoMember(1)]
	private int speed;

	private readonly Stack<int> overrideSpeeds = new Stack<int>();

	public void SetDefaultSpeed()
	{
		SetSpeed(defaultSpeed);
		scriptableSpeed.SetSpeed(defaultSpeed);
	}

	public void OnDeserialized()
	{
		Apply();
		scriptableSpeed.SetSpeed(speed);
	}

	/// <summary>
	/// Sets the speed chosen by the player (0 pauses).
	/// </summary>
	public void SetSpeed(int speed)
	{
		this.speed = speed;
		Apply();
	}

	/// <summary>
	/// Runs the game at this speed until PopOverrideSpeed, whatever the player chooses meanwhile.
	/// </summary>
	public void PushOverrideSpeed(int speed)
	{
		overrideSpeeds.Push(speed);
		Apply();
	}

	/// <summary>
	/// Ends the latest PushOverrideSpeed: the speed before it is back.
	/// </summary>
	public void PopOverrideSpeed()
	{
		overrideSpeeds.Pop();
		Apply();
	}

	private void Apply()
	{
		int current = overrideSpeeds.Count > 0 ? overrideSpeeds.Peek() : speed;
		GameTime.GetInstance().timeScale = timeScales[current];
	}
}

/*
 * Two serializable ranges, float and int, that pick random values, interpolate and clamp between
 * their ends. Randomize stores a pick in value, and the implicit conversion returns it, so value
 * reads 0 until Randomize runs.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Serializable, DebuggerDisplay("({min} - {max})")]
public class MinMaxFloat
{
	public float min;

	public float max;

	public float value {
		get;
		private set;
	}

	public float average {
		get {
			return (min + max) / 2f;
		}
	}

	public float length {
		get {
			return max - min;
		}
	}

	public MinMaxFloat(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float RandomValue()
	{
		// Unity's float Range can return either end, min or max.
		return UnityEngine.Random.Range(min, max);
	}

	public void Randomize()
	{
		value = RandomValue();
	}

	public float Lerp(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	public float InverseLerp(float value)
	{
		return Mathf.InverseLerp(min, max, value);
	}

	public float Clamp(float value)
	{
		return Mathf.Clamp(value, min, max);
	}

	public float ClampMax(float value)
	{
		return (value > max) ? max : value;
	}

	public float ClampMin(float value)
	{
		return (value < min) ? min : value;
	}

	// Convert MinMax to its value.
	public static implicit operator float(MinMaxFloat minMax)
	{
		return minMax.value;
	}
}

[Serializable, DebuggerDisplay("({min} - {max})")]
public class MinMaxInt
{
	public int min;

	public int max;

	public int value {
		get;
		private set;
	}

	public int average {
		get {
			// Integer division truncates, so min 1 and max 4 average to 2.
			return (min + max) / 2;
		}
	}

	public MinMaxInt(int min, int max)
	{
		this.min = min;
		this.max = max;
	}

	public int RandomValue()
	{
		// Unity's int Range excludes its upper bound, so adding 1 makes max reachable: min 1, max
		// 3 calls Range(1, 4) and yields 1, 2 or 3.
		return UnityEngine.Random.Range(min, max + 1);
	}

	public void Randomize()
	{
		value = RandomValue();
	}

	public int Clamp(int value)
	{
		return Mathf.Clamp(value, min, max);
	}

	// Convert MinMax to its value.
	public static implicit operator int(MinMaxInt minMax)
	{
		return minMax.value;
	}
}

/*
 * Stores four need measures for one Need, serialized by ProtoBuf member number, and clamps each to
 * 0–1 on assignment unless clamp is false. Summing with AddValues and then calling DivideBy yields
 * an average, but with clamping a running sum stops at 1, so 0.8 + 0.6 becomes 1 and divides by 2
 * to 0.5.
 */
using System;
using UnityEngine;

[Serializable, ProtoBuf.ProtoContract]
public class NeedValues
{
	[ProtoBuf.ProtoMember(1)]
	public Need need;

	[ProtoBuf.ProtoMember(2)]	
	float _craving;

	[ProtoBuf.ProtoMember(3)]
	float _reality;

	[ProtoBuf.ProtoMember(4)]
	float _baseNeed;

	[ProtoBuf.ProtoMember(5)]
	float _challenge;

	[ProtoBuf.ProtoMember(6)]
	bool clamp = true;
	
	public NeedValues() { }

	public NeedValues(Need need, bool clamp)
	{
		this.need = need;
		this.clamp = clamp;
	}

	public float Craving
	{
		get { return _craving; }
		set { _craving = clamp ? Mathf.Clamp01(value) : value; }
	}

	public float Reality
	{
		get { return _reality; }
		set { _reality = clamp ? Mathf.Clamp01(value) : value; }
	}

	public float BaseNeed
	{
		get { return _baseNeed; }
		set { _baseNeed = clamp ? Mathf.Clamp01(value) : value; }
	}

	public float Challenge
	{
		get { return _challenge; }
		set { _challenge = clamp ? Mathf.Clamp01(value) : value; }
	}

	public bool CravingMet
	{
		// Met when reality exceeds craving or lies within the configured proximity of it, e.g.
		// reality 0.48 against craving 0.5 with proximity 0.05.
		get { return Reality > Craving || Mathf.Abs(Reality - Craving) < Values.follower.cravingHappinessProximity; }
	}

	public bool BaseNeedMet 
	{ 
		// A base need of zero never counts as met.
		get { return BaseNeed > 0f && Reality > BaseNeed; } 
	}

	public void AddValues(NeedValues other)
	{
		Craving += other.Craving;
		Reality += other.Reality;
		BaseNeed += other.BaseNeed;
		Challenge += other.Challenge;		
	}

	public void DivideBy(float v)
	{
		// Each result passes back through the setter, so it is clamped as well.
		Craving /= v;
		Reality /= v;
		BaseNeed /= v;
		Challenge /= v;
	}

	public void Reset()
	{
		Craving = 0f;
		Reality = 0f;
		BaseNeed = 0f;
		Challenge = 0f;
	}

	public override string ToString()
	{
		string str = string.Format("reality: {0}, craving: {1}, baseNeed: {2}, challenge: {3}", Reality, Craving, BaseNeed, Challenge);
		return str;	
	}


}

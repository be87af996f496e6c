using System;
using UnityEngine;
using ProtoBuf;
using SmartLocalization;

/// <summary>
/// Equality and hashing use only condition, action and target, never needsFocus.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class CommandmentFoundation
{
	#region Fields

	[ProtoMember(1)]
	public Word condition;

	[ProtoMember(3)]
	public Verb action;

	[ProtoMember(4)]
	public Word target;

	/// <summary>
	/// Caches specializations in all doctrines for each area on the reactor when this 
	/// commandment foundation is applied within a commandment.
	/// Updated on registration of the commandment foundation on a city and
	/// creation of a new Fundamentalism
	/// </summary>
	[ProtoMember(5)]
	public DoctrineManager.DoctrineNeedsFocus needsFocus = Memory.New<DoctrineManager.DoctrineNeedsFocus>();

	#endregion

	#region Constructor

	public CommandmentFoundation()
	{
		this.condition = Word.Unassigned;
		this.action = Verb.Unassigned;
		this.target = Word.Unassigned;
	}
	public CommandmentFoundation(Word condition, Verb action, Word target)
	{
		this.condition = condition;
		this.action = action;
		this.target = target;
	}

	#endregion

	#region Methods

	public void Reset()
	{
		this.condition = Word.Unassigned;
		this.action = Verb.Unassigned;
		this.target = Word.Unassigned;
	}

	#region Get/Set

	/// <summary>
	/// A partly assigned foundation is neither reset nor valid.
	/// </summary>
	public bool IsReset
	{
		get
		{
			return condition == Word.Unassigned &&
					action == Verb.Unassigned && 
					target == Word.Unassigned;
		}
	}

	/// <summary>
	/// Returns false if any field is unassigned.
	/// </summary>
	public bool IsValid
	{
		get
		{
			return condition != Word.Unassigned &&
					action != Verb.Unassigned && 
					target != Word.Unassigned;
		}
	}

	#endregion

	public override string ToString()
	{
		return String.Format("{0} {1} {2}", condition, action, target);
	}

	#region Equality

	public override bool Equals(object obj)
	{
		CommandmentFoundation cf = obj as CommandmentFoundation;
		if(ReferenceEquals(cf, null))
		{
			return false;
		}

		return this == cf;
	}

	public override int GetHashCode()
	{
		// Consistent with ==, which compares the same three fields. Swapping equal enum values
		// between fields gives the same hash, so collisions are possible.
		return (int)condition ^ (int)action ^ (int)target;
	}

	#endregion

	#region Operators

	public static bool operator ==(CommandmentFoundation a, CommandmentFoundation b)
	{
		// Also covers both arguments being null.
		if(ReferenceEquals(a, b))
		{
			return true;
		}

		// The casts to object avoid recursing into this operator.
		bool aIsNull = (object)a == null;
		bool bIsNull = (object)b == null;

		if(aIsNull || bIsNull)
		{
			if(aIsNull && bIsNull)
			{
				return true;
			}

			return false;
		}

		return a.condition == b.condition &&
				a.action == b.action &&
				a.target == b.target;
	}


	public static bool operator !=(CommandmentFoundation a, CommandmentFoundation b)
	{
		return !(a == b);
	}

	#endregion

	#endregion
}

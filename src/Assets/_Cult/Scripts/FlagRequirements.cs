/*
 * Holds a list of tutorial flag conditions and checks them against TutorialFlags. Either all of
 * them must match or at least one must. Each condition needs its flag set, or clear when on is
 * false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class FlagRequirements
{
	public bool HasRequirements => requirements.Count > 0;
	
	public enum RequirementState
	{
		All, // Default behaviour
		Any, // At least one requirement must be met
	}
	public RequirementState state;
	
	[Serializable]
	public class FlagRequirement 
	{
		public TutorialFlags.Flag flag;
		public bool on = true;
	}

	public List<FlagRequirement> requirements = new List<FlagRequirement>();
	
	public bool RequirementsMet()
	{
		// An empty list passes in either mode, including Any.
		if (requirements.Count == 0)
			return true;
			
		if (state == RequirementState.All)
		{
			foreach (var req in requirements)
			{
				if (TutorialFlags.IsSet(req.flag) != req.on)
					return false;
			}
			return true;
		}
		if (state == RequirementState.Any)
		{
			foreach (var req in requirements)
			{
				if (TutorialFlags.IsSet(req.flag) == req.on)
				{
					return true;
				}
			}

			return false;
		}

		// Reached only for a state value outside the two enum members.
		return false;
	}

	public override string ToString()
	{
		string output = "Flag Requirements:";
		for (var i = 0; i < requirements.Count; i++)
		{
			var requirement = requirements[i];
			output += $"{(i == 0 ? " " : ", ")}{requirement.flag}:{requirement.on}";
		}
		return output;
	}
}

/*
 * Pairs a verb with a target word; Equals compares the XOR of both hash codes, so two instances
 * are equal whenever those combined hashes match.
 */
using System;

namespace Skynet
{
	[Serializable]
	public class ActionTarget
	{
		public Verb action;
		public Word target;

		public ActionTarget(Verb action, Word target)
		{
			this.action = action;
			this.target = target;
		}

		public override string ToString()
		{
			return string.Format("Action Target ({0}, {1})", action, target);
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			return GetHashCode() == obj.GetHashCode();
		}

		public override int GetHashCode()
		{
			return action.GetHashCode()^target.GetHashCode();
		}
	}
}

/*
 * Moves an agent's walkable along a tile path toward a target, keeping the path, the walkable's
 * center tile and a follower's stamina in step as it goes. Begin reuses a still-valid path or
 * finds one, hands it to the animation and sets running. Each Update then charges stamina for
 * distance moved and snaps the center tile to the nearest path tile. It re-finds the path once if
 * it has gone invalid, and reports success when the animation stops moving. End and OnSkipped stop
 * the animation and hide a follower's balloon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Pools;
using Smooth.Slinq;
using Action = Skynet.Action;

namespace Skynet.Actions
{
	[ProtoContract]
	public class WalkToTarget : WalkableAction
	{
		[ProtoMember(1)]
		ITarget target;

		[ProtoMember(2)]
		bool run;

		[ProtoMember(3)]
		bool precise;

		/// <summary>
		/// DefaultValue(true) matches the initializer, so protobuf-net leaves the field out when it
		/// is true and a loaded instance still gets true.
		/// </summary>
		[ProtoMember(4), DefaultValue(true)]
		bool showBalloon = true;

		public int PathLength { get; private set; }

		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it when it is not valid. Null means no usable
		/// path.
		/// </summary>
		List<Tile> path;

		/// <summary>
		/// The animation's MovedDistance at the last stamina charge, so each charge counts only the
		/// distance walked since then.
		/// </summary>
		float previousMovedDistance;

		public WalkToTarget()
		{
		}

		/// <summary>
		/// Resets a reused instance and returns it for chaining; path is dropped so the next Begin
		/// searches afresh.
		/// </summary>
		public WalkToTarget Set(int pathLength, bool skipIfFailure = false, ITarget target = null, bool run = false, bool precise = false, bool showBalloon = true)
		{
			PathLength = pathLength;
			path = null;
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.run = run;
			this.precise = precise;
			this.showBalloon = showBalloon;
			return this;
		}

		/// <summary>
		/// Returns the pooled path list so it can be borrowed again, and nulls it so it is not
		/// released twice.
		/// </summary>
		public override void OnClear()
		{
			target = null;
			if (path != null)
				ListPool<Tile>.Instance.Release(path);
			path = null;
		}

		[ProtoBeforeSerialization]
		void OnSerialize()
		{
			if (target == null)
				target = null;
		}

		/// <summary>
		/// Only a begun action has runtime state to restore: the balloon, a path, since paths are
		/// not saved, and facing toward the target.
		/// </summary>
		public override void OnDeserialized(Order order, Agent agent)
		{
			base.OnDeserialized(order, agent);
			if (hasBegun)
			{
				if (WalkableIsFollower)
					ShowFollowerBalloon();
				if (target != null && !PathIsValid())
					FindPath();
				var animation = walkable.animation;
				if (!animation)
				{
					Debug.LogWarning("No animation in Deserialized()", agent);
					return;
				}
				if (target == null)
				{
					Debug.LogWarning("No target in Deserialized()", agent);
					return;
				}
				animation.LookToPoint(target.centerTile.point);
			}
		}

		/// <summary>
		/// Casts walkable to Follower and order to FollowerOrder, so callers check
		/// WalkableIsFollower first. Showing also needs showBalloon and a balloon; hiding ignores
		/// showBalloon.
		/// </summary>
		void ShowFollowerBalloon(bool show = true)
		{
			var follower = (Follower)walkable;
			if (show)
			{
				var followerOrder = (FollowerOrder)order;
				var affectedBy = followerOrder.affectedBy;
				if (showBalloon && follower.balloon)
					follower.balloon.Show(affectedBy);
			}
			else if (follower.balloon)
				follower.balloon.Hide();
		}

		/// <summary>
		/// Valid means non-empty, and every tile still walkable. With precise set, it must end on
		/// the target's center tile; without it, it must end within real distance 2. Example: with
		/// precise false, an end 2 away passes and 3 away fails.
		/// </summary>
		bool PathIsValid()
		{
			if (path == null || path.Count == 0)
				return false;

			if (precise && path.Last() != target.centerTile)
				return false;
			if (!precise && TileHelpers.RealDistance(path.Last(), target.centerTile) > 2)
				return false;

			foreach (var t in path)
			{
				if (!TileHelpers.IsWalkable(t))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Borrows a pooled Point list for the island pathfinder, maps the points to tiles and
		/// returns the borrowed list. The tile points go to the animation; without an animation the
		/// path goes back to null.
		/// </summary>
		void FindPath()
		{
			var points = ListPool<Point>.Instance.Borrow();
			walkable.island.FindPath(walkable.centerTile, target.centerTile, points, false);
			path = points.Slinq().Select(p => walkable.island.GetTile(p)).ToList();
			ListPool<Point>.Instance.Release(points);

			var positions = path.Slinq().Select(t => t.point).ToList();
			if (walkable.animation)
				walkable.animation.SetPath(positions);
			else
			{
				path = null;
				Debug.LogWarningFormat("AnimationBase is null when wanting to SetPath in {0}", walkable.gameObject);
			}
			ListPool<Vector3>.Instance.Release(positions);
		}

		/// <summary>
		/// Fails at once without an animation, and fails when the path found is empty.
		/// </summary>
		protected override Status Begin()
		{
			if (walkable.animation == null)
				return Status.Failure;

			if (!PathIsValid())
				FindPath();

			if (WalkableIsFollower)
				ShowFollowerBalloon();

			walkable.animation.EnableRun(run);
			// Starts the stamina count from zero for this walk.
			previousMovedDistance = 0f;

			return path.Count == 0 ? Status.Failure : Status.Running;
		}

		protected override void End()
		{
			if (walkable != null)
			{
				if (walkable.animation)
					walkable.animation.Stop();
				if (WalkableIsFollower)
					ShowFollowerBalloon(false);
			}
			UpdateFollowerStamina();
		}

		protected override void OnSkipped()
		{
			if (walkable != null)
			{
				if (walkable.animation)
					walkable.animation.Stop();
				if (WalkableIsFollower)
					ShowFollowerBalloon(false);
			}
		}

		/// <summary>
		/// Stamina and center tile are updated before the path check so they reflect the step just
		/// taken. A path that went invalid, such as through a tile turning unwalkable, gets one new
		/// search this tick, and the action fails if that one is invalid too.
		/// </summary>
		public override Status Update()
		{
			if (walkable == null || target == null)
			{
				Debug.LogWarningFormat("walkable or target is null in action: {0}",
					GetType().ToString());
				return Status.Failure;
			}

			UpdateFollowerStamina();
			UpdateCenterTile();

			if (!PathIsValid())
			{
				FindPath();
				if (!PathIsValid())
					return Status.Failure;
			}

			// Completion comes from the animation: once it stops moving, the walk counts as done.
			return walkable.animation.IsMoving ? Status.Running : Status.Success;
		}

		/// <summary>
		/// Picks the path tile nearest the animation target's position by squared distance, which
		/// ranks the same as true distance. An empty path leaves centerTile as it was.
		/// </summary>
		void UpdateCenterTile()
		{
			if (path.Count == 0)			
				return;	// don't set to null

			var island = walkable.island;
			var position = walkable.animation.target.position;

			// Find the target tile closest to current position
			var centerTile = island.GetTile((Point)path[0]);

			for (var i = 1; i < path.Count; i++)
			{
				var tile = path[i];
				if ((tile.point - position).sqrMagnitude < (centerTile.point - position).sqrMagnitude)
					centerTile = tile;
			}

			walkable.centerTile = centerTile;			
		}

		/// <summary>
		/// Only for FollowerAgent. Distance since the last call becomes tiles via path tiles over
		/// path distance. Example: 5 tiles over 10 units with 2 units moved gives 2 / 10 * 5 = 1
		/// tile, times staminaModificationPerWalkedTile.
		/// </summary>
		void UpdateFollowerStamina()
		{
			if (agent.GetType() == typeof(FollowerAgent))
			{
				var movedDistance = walkable.animation.MovedDistance - previousMovedDistance;
				((FollowerAgent)agent).ModifyCurrentStamina(movedDistance / walkable.animation.PathDistance * walkable.animation.PathCount * Values.follower.staminaModificationPerWalkedTile);
				previousMovedDistance = walkable.animation.MovedDistance;
			}
		}

		/// <summary>
		/// True when tile and point differ by at most one on each axis, diagonals included.
		/// </summary>
		static bool TilePointCloseEnough(Tile a, Point b)
		{
			return Mathf.Abs(a.x - b.x) <= 1 && Mathf.Abs(a.y - b.y) <= 1;
		}

		public override object GetTargetObject()
		{
			return target;
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}

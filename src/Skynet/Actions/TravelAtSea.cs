/*
 * Sails a follower by boat from one island's coast to a sea point near another island or near a
 * target's tile. The action ends when the animation reports the sea path done. Begin switches the
 * animation into boat mode and moves it to the closest free sea spot off fromIsland. It then
 * resolves the destination, computes the route with UpdatePath and hands it to the animation. The
 * path list is not serialized, so OnDeserialized rebuilds the boat state and path for a voyage
 * already begun. End stops the animation; with deactivateOnArrival it also removes the boat and
 * puts the follower on the target's tile, and it hides a balloon shown for a Follower.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using ProtoBuf;
using UnityEngine;
using System.ComponentModel;
using Skynet.Manager;

namespace Skynet.Actions
{
    [ProtoContract]
    public class TravelAtSea : GeneralFollowerAction
    {
        [ProtoMember(1)]
        private ITarget target;

        [ProtoMember(2)]
        private Vector2 toPoint;
        [ProtoMember(3)]
        private Island toIsland;
        [ProtoMember(7)]
        private Island fromIsland;

        [ProtoMember(4)]
        [DefaultValue(true)]
        private bool showBalloon = true;

        /// <summary>
        /// Set in Begin and saved, so End knows whether to hide the balloon even after a load.
        /// </summary>
        [ProtoMember(5)]
        private bool walkableIsFollower;
        
        [ProtoMember(6)]
        private bool deactivateOnArrival;

        /// <summary>
        /// Filled by UpdatePath each time it is needed and never saved.
        /// </summary>
        [CanBeNull]
        private List<Vector2> path;

        public TravelAtSea()
        {
        }

        public TravelAtSea Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Vector2 toPoint = new Vector2(),
            Island toIsland = null,
            Island fromIsland = null, ITarget target = null, bool showBalloon = true, bool deactivateOnArrival = true)
        {
            this.skipIfFailure = skipIfFailure;
            this.toPoint = toPoint;
            this.toIsland = toIsland;
            this.fromIsland = fromIsland;
            this.target = target;
            this.showBalloon = showBalloon;
            this.deactivateOnArrival = deactivateOnArrival;
            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            target = null;
            toIsland = null;
            fromIsland = null;

            if (path != null)
            {
                path.Clear();
                path = null;
            }

            walkableIsFollower = false;
            deactivateOnArrival = false;
        }

        protected override Status Begin()
        {
            FollowerAnimation animation = follower.followerAnimation;

            animation.Stop();
            animation.ActivateBoat(true);

            // These are exact type checks, so only a FollowerOrder itself, run by a Follower
            // itself, shows the balloon.
            bool isFollowerOrder = order.GetType() == typeof(FollowerOrder);
            if (isFollowerOrder)
            {
                FollowerOrder followerOrder = (FollowerOrder) order;
                walkableIsFollower = follower.GetType() == typeof(Follower);
                if (walkableIsFollower)
                {
                    Follower f = (Follower) follower;
                    if (showBalloon && f && f.balloon)
                    {
                        f.balloon.Show(followerOrder.affectedBy);
                    }
                }
            }

            // Move walkable to boat position
            animation.target.position = fromIsland.coast.GetClosestFreeSea(animation.target.position.ToFlatV2())
                .ToFlatV3();

            // A target overrides toPoint and toIsland: the destination becomes the free sea spot
            // on the target island's coast that is closest to the target tile.
            if (target != null)
            {
                toIsland = target.centerTile.island;
                toPoint = toIsland.coast.GetClosestFreeSea(target.centerTile.point.ToFlatV2());
            }

            // With neither a target nor a toIsland, the follower's own island is used.
            if (toIsland == null)
            {
                toIsland = follower.island;
            }

            //calc path
            if (!UpdatePath())
            {
                // An empty path means there is no sea route, so the action fails before the
                // animation gets a path.
                return Status.Failure;
            }

            //call animation
            animation.SetSeaPath(path);

            InformationPanel.instance.Open("Harbour", false);

            return Status.Running;
        }

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            // not begun so there is no animation yet
            if (!hasBegun)
            {
                return;
            }

            FollowerAnimation animation = follower.followerAnimation;

            animation.Stop();
            animation.ActivateBoat(true);

            if (UpdatePath())
            {
                animation.SetSeaPath(path);
            }
        }

        protected override void End()
        {
            FollowerAnimation animation = follower.followerAnimation;

            animation.Stop();

            if (deactivateOnArrival)
            {
                // Without deactivateOnArrival the boat stays active and the follower's position is
                // left as the voyage left it.
                animation.ActivateBoat(false);

                if (target != null)
                {
                    follower.centerTile = target.centerTile;
                    follower.gameObject.transform.position = target.centerTile.point;
                }
            }

            if (walkableIsFollower)
            {
                Follower f = (Follower) follower;
                if (f.balloon)
                {
                    f.balloon.Hide();
                }
            }
        }

        public override Status Update()
        {
            FollowerAnimation animation = follower.followerAnimation;

            if (animation.SeaPathDone)
            {
                if (target != null)
                {
                    // Only the logical tile is set here; the transform moves in End, and only when
                    // deactivateOnArrival is set.
                    follower.centerTile = target.centerTile;
                }

                return Status.Success;
            }

            return Status.Running;
        }

        /// <summary>
        /// The number of time units is half the distance, truncated, with a floor of 2. A distance
        /// of 9 gives 4, and a distance of 3 gives 2 rather than 1.
        /// </summary>
        public static int GetTimeUnitsBySeaDistance(float distance)
        {
            // at least 2 time units
            return Mathf.Max(2, (int) (distance / 2f));
        }

        private bool UpdatePath()
        {
            // The list is kept between calls and cleared, so FindSeaPath always fills an empty
            // list and a Count of zero means no route.
            if (path == null)
            {
                path = Memory.New<List<Vector2>>();
            }
            else
            {
                path.Clear();
            }

            Transform animationTarget = follower.followerAnimation.target;

            // calc path
            fromIsland.FindSeaPath(animationTarget.position.ToFlatV2(), toIsland, toPoint, path);

            // something is wrong, there is no way
            return path.Count > 0;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}

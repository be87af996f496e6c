/*
 * Runs a follower gathering water for a city terraform project. The action fails whenever the
 * project is missing or finished. Each Update faces the target tile, replays the gathering
 * animation and counts the running ticks in timeUnitsSpent. That counter is reset to zero on
 * success, on skip and at End.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class GatherWater : FollowerAction
    {
        [ProtoMember(1)]
        private CityTerraformProject project;

        [ProtoMember(2)]
        private Tile targetTile;

        [ProtoMember(3)]
        private int timeUnitsSpent;

        public override FollowerActionType Type { get { return FollowerActionType.GatherWater; } }

        public override void OnClear()
        {
            project = null;
            targetTile = null;
        }

        public GatherWater Set(bool skipIfFailure = false, Tile targetTile = null, CityTerraformProject project = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;
            this.project = project;
            return this;
        }

        protected override Status Begin()
        {
            // The project check happens both here and on every Update, so a project that finishes
            // mid-work makes the action fail instead of succeed.
            if(project == null || project.IsFinished)
            {
                return Status.Failure;
            }
            FollowerAnimation followerAnimation = follower.followerAnimation;
                if (followerAnimation)
                {
                    followerAnimation.LookToPoint(targetTile.centerTile.point);
                    followerAnimation.Special4();
                }
            return Status.Running;
        }

        public override Status Update()
        {
            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(targetTile.centerTile.point);               
            }
            if (project == null || project.IsFinished)
            {
                return Status.Failure;
            }

            if (UpdateTimeUnits())
            {
                if (followerAnimation)
                    followerAnimation.Special4();
                // timeUnitsSpent is a ProtoMember, so the count of running ticks survives a save
                // made partway through the work.
                timeUnitsSpent ++;
                return Status.Running;
            }
            else
            {
                timeUnitsSpent = 0;
                return Status.Success;
            }
        }

        protected override void OnSkipped()
        {
            timeUnitsSpent = 0;
        }

        protected override void End()
        {
            timeUnitsSpent = 0;
        }


        public override ITarget GetTarget()
        {
            // The reported target is the tile the follower faces, not the project.
            return targetTile;
        
        }
    }
}

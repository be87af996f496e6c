/*
 * Has a follower work a tile over successive time units to move it toward the target biome of a
 * city terraform project. Update picks a step from the project's target biome and the tile's
 * current type. Savannah or desert is plowed toward desert, jungle is cut toward desert or
 * savannah, and desert or savannah gets trees planted. Cutting and plowing drain the terraform
 * area's energy on every update, while planting adds energy once at the end. timeUnitsSpent counts
 * the work cycles and is reset on skip, on end and when planting finishes. A missing or finished
 * project fails the action.
 */
using Game;
using ProtoBuf;
using Skynet.Manager;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Terraform : FollowerAction
    {
        [ProtoMember(1)]
        private CityTerraformProject project;

        [ProtoMember(2)]
        private Tile targetTile;

        /// <summary>
        /// Counts the updates of work spent on the current step; it is serialized so a loaded game
        /// resumes partway through a cycle.
        /// </summary>
        [ProtoMember(3)]
        private int timeUnitsSpent;

        public Terraform()
        {
        }

        public override FollowerActionType Type
        {
            get { return FollowerActionType.Terraform; }
        }

        public override void OnClear()
        {
            project = null;
            targetTile = null;
        }

        public Terraform Set(bool skipIfFailure = false, Tile targetTile = null, CityTerraformProject project = null,
            bool pourGatheredWater = false)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;
            this.project = project;
            return this;
        }

        protected override Status Begin()
        {
            if (project == null || project.IsFinished)
            {
                return Status.Failure;
            }

            // The esteem need is credited once when work starts, not on each cycle.
            follower.needs.ActionDone(Need.Esteem, 0.5f);
            follower.followerAnimation.Stop();
            return Status.Running;
        }

        public override Status Update()
        {
            var followerAnimation = follower.followerAnimation;

            if ((bool)followerAnimation)
            {
                // targetTile must be set, since it is used here without a null check.
                followerAnimation.LookToPoint(targetTile.centerTile.point);
            }

            // The project is checked again on every update, because it can finish while this
            // follower is still working.
            if (project == null || project.IsFinished)
            {
                return Status.Failure;
            }

            UpdateTimeUnits();

            switch (project.GetTargetBiome())
            {
                case Word.Desert:
                    return CreateDesert();
                case Word.Savannah:
                    return CreateSavannah();
                case Word.Jungle:
                    return CreateJungle();
                default:
                    // Any other target biome counts as reached at once.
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

        private Status CreateDesert()
        {
            if (targetTile.type == Tile.Type.Savannah || targetTile.type == Tile.Type.Desert)
            {
                return Plow(Tile.Type.Desert);
            }

            if (TileHelpers.IsJungle(targetTile.type))
            {
                return CutTrees(Tile.Type.Desert);
            }

            return Status.Failure;
        }

        private Status CreateSavannah()
        {
            if (targetTile.type == Tile.Type.Desert)
            {
                return PlantTrees(Tile.Type.Savannah);
            }

            if (TileHelpers.IsJungle(targetTile.type))
            {
                return CutTrees(Tile.Type.Savannah);
            }

            return Status.Failure;
        }

        private Status CreateJungle()
        {
            // Desert is not planted straight to jungle: it is first planted to savannah, and
            // savannah is planted to jungle.
            if (targetTile.type == Tile.Type.Desert)
            {
                return PlantTrees(Tile.Type.Savannah);
            }

            if (targetTile.type == Tile.Type.Savannah)
            {
                return PlantTrees(Tile.Type.Jungle);
            }

            return Status.Failure;
        }

        //-------- biome stuff

        private Status CutTrees(Tile.Type changeTo)
        {
            if ((bool)follower.followerAnimation)
            {
                follower.followerAnimation.Special3();
            }

            // Energy is removed on every update, including the last one that returns Success. With
            // terraformWorkCycles 3, counts 0, 1 and 2 each remove and keep running, and count 3
            // removes once more and succeeds, for 4 removals.
            project.RemoveEnergyFromTerraformArea(Values.follower.terraformEnergyAmount, false);

            if (timeUnitsSpent < Values.follower.terraformWorkCycles)
            {
                timeUnitsSpent++;
                return Status.Running;
            }

            return Status.Success;
        }

        private Status Plow(Tile.Type changeTo)
        {
            if ((bool)follower.followerAnimation)
            {
                follower.followerAnimation.Work();
            }

            // Works like CutTrees but plays the work animation and passes true to the energy
            // removal.
            project.RemoveEnergyFromTerraformArea(Values.follower.terraformEnergyAmount, true);

            if (timeUnitsSpent < Values.follower.terraformWorkCycles)
            {
                timeUnitsSpent++;
                return Status.Running;
            }

            return Status.Success;
        }

        private Status PlantTrees(Tile.Type changeTo)
        {
            // The first three updates play Special1 and the next three play Special2. Counts 0 to
            // 2 give Special1, 3 to 5 give Special2, and count 6 adds the energy and succeeds.
            if (timeUnitsSpent < 3)
            {
                if ((bool)follower.followerAnimation)
                {
                    follower.followerAnimation.Special1();
                }

                timeUnitsSpent++;
                return Status.Running;
            }

            if (timeUnitsSpent < 6)
            {
                if ((bool)follower.followerAnimation)
                {
                    follower.followerAnimation.Special2();
                }

                timeUnitsSpent++;
                return Status.Running;
            }

            project.AddEnergyToTerraformArea(Values.follower.terraformEnergyAmount);
            // Planting clears its own counter here, while the other steps rely on End to do it.
            timeUnitsSpent = 0;
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return targetTile;
        }
    }
}

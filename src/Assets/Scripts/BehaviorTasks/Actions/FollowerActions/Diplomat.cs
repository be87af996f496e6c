/*
 * A simple-follower action in which a diplomat works for a set time and then shifts relations
 * between two cities. While time remains, the diplomat faces the other diplomat and keeps working.
 * When time runs out it clears this city's sendingDiplomat flag, raises the alliance inclination
 * on both sides, and creates an alliance when IsAlliancePossible agrees. It then plays a success
 * or fail animation. The action returns Success in every case.
 */
using BehaviorTasks;
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Diplomat : SimpleFollowerAction
    {
        /// <summary>
        /// Used only as the facing condition together with the other diplomat, and as the reported
        /// target.
        /// </summary>
        [ProtoMember(2)]
        private ITarget target;

        [ProtoMember(3)]
        private SimpleFollower other;

        [ProtoMember(5)]
        public City city;

        [ProtoMember(6)]
        public City otherCity;

        public Diplomat()
        {
        }

        /// <summary>
        /// The time units come from timeUnitsAvailable through SetTimeUnits.
        /// </summary>
        public Diplomat Set(City diplomatCity = null, City targetCity = null, ITarget target = null, int timeUnitsAvailable = 0, bool skipIfFailure = false, SimpleFollower otherDiplomat = null)
        {
            this.city = diplomatCity;
            this.otherCity = targetCity;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            this.other = otherDiplomat;

            SetTimeUnits(timeUnitsAvailable);

            return this;
        }

        public override void OnClear()
        {
            target = null;
            other = null;
            city = null;
            otherCity = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null) target = null;
        }

        protected override Status Begin()
        {
            // animation
            if (simpleFollower.followerAnimation)
            {
                simpleFollower.followerAnimation.Work();
            }

            return Status.Running;
        }

        public override Status Update()
        {
            var animation = simpleFollower.followerAnimation;
            // True while time remains; the diplomat keeps working and facing until then.
            if (this.UpdateTimeUnits())
            {
                // animation

                if ((target != null) && (other != null) && animation)
                {
                    animation.LookToPoint(other.centerTile.point);
                }
                if (animation)
                {
                    animation.Work();
                }
                return Status.Running;
            }

            // animation
            if (animation)
            {
                animation.Stop();
            }

            // domo stuff
            if (city != null && otherCity != null)
            {
                // Opinions are looked up in both directions, since an alliance needs both sides to
                // agree.
                CityOpinion opinion = city.cityRelations.GetOpinionByCity(otherCity);
                CityOpinion theirOpinion = otherCity.cityRelations.GetOpinionByCity(city);

                if (opinion != null)
                {
                    // Clears the pending-diplomat flag on this city's opinion once the visit
                    // completes.
                    opinion.sendingDiplomat = false;

                    // Both sides are raised before the check, so this visit itself can push the
                    // inclinations past the threshold.
                    opinion.IncreaseAllianceInclination();
                    theirOpinion.IncreaseAllianceInclination();

                    if (IsAlliancePossible(opinion, theirOpinion))
                    {
                        city.cityRelations.CreateAlliance(otherCity);

                        // animation
                        if (animation)
                        {
                            animation.Success();
                            // An alliance result and a refused result both return Success; only
                            // the animation differs.
                            return Status.Success;
                        }
                    }
                    else
                    {
                        // animation
                        if (animation)
                        {
                            animation.Fail();
                            return Status.Success;
                        }
                    }
                }
            }

            // animation
            if (animation)
            {
                // Reached when either city is missing, when no opinion exists, or when there is no
                // animation; relations change only in the branches above.
                animation.Success();
            }
            return Status.Success;
        }

        public override object GetTargetObject()
        {
            return this.target;
        }

        /// <summary>
        /// Both inclinations must be strictly above the rule minimum, and both cities must
        /// currently feel Love; a value equal to the minimum fails.
        /// </summary>
        private bool IsAlliancePossible(CityOpinion opinion, CityOpinion theirOpinion)
        {
            float minimumInclination = DiplomacyRules.instance.minimunAllianceInclinationNeeded;
            return (opinion.allianceInclination > minimumInclination &&
                    theirOpinion.allianceInclination > minimumInclination &&
                    opinion.GetCurrentFeeling() == CityFeelings.Love &&
                    theirOpinion.GetCurrentFeeling() == CityFeelings.Love);
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}

/*
 * Plays a trader follower's work animation for a number of time units, facing a target if one is
 * given. It then stops, and optionally plays a success animation. When both a trade cow and a deal
 * are set, the cow's details are given the deal's bought resource at the end. The cow is saved as
 * its SimpleFollower, and its CowDetails component is looked up again in Set and after loading.
 */
using ProtoBuf;
using Units;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Trader : SimpleFollowerAction
    {
        [ProtoMember(1)]
        private bool success;

        [ProtoMember(2)]
        private ITarget target;

        /// <summary>
        /// Only this follower reference is serialized; the CowDetails field below is not a proto
        /// member and is rebuilt from it.
        /// </summary>
        [ProtoMember(5)]
        private SimpleFollower tradeCowSF;
        private CowDetails tradeCow;

        [ProtoMember(4)]
        private TradeDeal tradeDeal;

        public Trader()
        {
        }

        public Trader Set(bool success = false, ITarget target = null, int timeUnitsAvailable = 0,
            bool skipIfFailure = false, SimpleFollower tradeCow = null, TradeDeal tradeDeal = null)
        {
            this.success = success;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            tradeCowSF = tradeCow;

            // This uses Unity's bool conversion, so a destroyed follower also counts as absent.
            if (tradeCowSF)
            {
                this.tradeCow = tradeCowSF.GetComponentInChildren<CowDetails>();
            }
            else
            {
                this.tradeCow = null;
            }

            this.tradeDeal = tradeDeal;

            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            target = null;
            tradeCow = null;
            tradeDeal = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null)
            {
                target = null;
            }
        }

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            if (tradeCowSF)
            {
                tradeCow = tradeCowSF.GetComponentInChildren<CowDetails>();
            }
        }

        //--Status 

        protected override Status Begin()
        {
            simpleFollower.followerAnimation.Work();
            return Status.Running;
        }
        
        public override Status Update()
        {
            FollowerAnimation followerAnimation = simpleFollower.followerAnimation;

            // While UpdateTimeUnits reports true, each update turns toward the target again,
            // replays Work and keeps running.
            if (UpdateTimeUnits())
            {
                if (target != null)
                {
                    followerAnimation.LookToPoint(target.centerTile.point);
                }

                followerAnimation.Work();
                return Status.Running;
            }

            followerAnimation.Stop();

            if (success)
            {
                followerAnimation.Success();
            }

            // COW CONFIGURATION FROM TRADES
            if (tradeCow != null && tradeDeal != null)
            {
                tradeCow.SetCowTradeDetail(tradeDeal.resourceBought);
            }

            return Status.Success;
        }

        //--Target

        public override object GetTargetObject()
        {
            return target;
        }

        /// <summary>
        /// The target is exposed only through GetTargetObject; GetTarget reports none.
        /// </summary>
        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

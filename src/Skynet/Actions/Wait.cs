/*
 * Keeps a walkable agent idle for a number of time units, or for as long as untilFurtherOrders is
 * set, optionally facing a target. Begin turns the animation toward lookAt, and End removes that
 * look target again, only when lookAt was given.
 */
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Wait : WalkableAction
    {
        [ProtoMember(1)]
        public bool untilFurtherOrders;

        [ProtoMember(2)]
        public ITarget lookAt;

        public Wait()
        {
        }

        public Wait Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, bool untilOrder = false, ITarget lookAt = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.lookAt = lookAt;
            SetTimeUnits(timeUnitsAvailable);
            untilFurtherOrders = untilOrder;
            return this;
        }

        protected override Status Begin()
        {
            if (lookAt != null)
            {
                var animation = walkable.animation;
                if ((bool) animation)
                {
                    animation.LookToPoint(lookAt.centerTile.point);
                }
            }

            return Status.Running;
        }

        public override Status Update()
        {
            // UpdateTimeUnits is called first, so time units keep updating even while
            // untilFurtherOrders holds the action. Success comes only once time is used up and the
            // flag is false.
            if (UpdateTimeUnits() || untilFurtherOrders)
            {
                return Status.Running;
            }

            return Status.Success;
        }

        public override void OnClear()
        {
        }

        protected override void End()
        {
            if (lookAt != null)
            {
                var animation = walkable.animation;
                if ((bool) animation)
                {
                    animation.RemoveLookTarget();
                }
            }
        }

        public override ITarget GetTarget()
        {
            return lookAt;
        }
    }
}

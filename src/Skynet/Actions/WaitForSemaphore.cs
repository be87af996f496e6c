/*
 * Blocks a walkable agent until a shared Semaphore leaves Running. Update returns the semaphore's
 * status as its own, so SignalSemaphore ends the wait with Success and a skipped signal ends it
 * with Failure. Begin can stop the current animation, and it fails at once on a missing or already
 * failed semaphore. While waiting, the agent keeps facing targetToLookAt if one is set.
 */
using ProtoBuf;


namespace Skynet.Actions
{
    [ProtoContract]
    public class WaitForSemaphore : WalkableAction
    {
        [ProtoMember(1, AsReference = true)]
        private Semaphore semaphore;

        [ProtoMember(4)]
        private IFollower follower;

        [ProtoMember(2)]
        public bool cancelAnimation = true;

        [ProtoMember(6)]
        public ITarget targetToLookAt;

        public override string ToString()
        {
            return GetType().Name + " - " + semaphore.ToString();
        }

        public WaitForSemaphore()
        {
        }

        public WaitForSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false, bool cancelAnimation = true,
            ITarget lookTowards = null)
        {
            this.semaphore = semaphore;
            this.skipIfFailure = skipIfFailure;
            this.cancelAnimation = cancelAnimation;
            this.targetToLookAt = lookTowards;
            return this;
        }

        public override void OnClear()
        {
            semaphore = null;
            follower = null;
            targetToLookAt = null;
        }

        protected override Status Begin()
        {
            // Stopping comes before the semaphore check, so even a wait that fails at once cancels
            // the animation when cancelAnimation is true.
            if (cancelAnimation && walkable.animation)
            {
                walkable.animation.Stop();
            }

            if (semaphore == null || semaphore.status == Status.Failure)
            {
                return Status.Failure;
            }

            return Status.Running;
        }

        public override Status Update()
        {
            if (targetToLookAt != null)
            {
                AnimationBase animation = walkable.animation;
                if ((bool)animation)
                {
                    animation.LookToPoint(targetToLookAt.centerTile.point);
                }
            }

            // Running keeps the wait alive, and Success or Failure ends it with that result,
            // exactly as the other semaphore actions stored it.
            return semaphore.status;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

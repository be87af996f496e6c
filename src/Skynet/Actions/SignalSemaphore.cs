/*
 * Releases actions waiting on a shared Semaphore by setting its status to Success in Begin. If
 * this action is skipped instead, the semaphore is set to Failure, so waiters end with Failure
 * rather than blocking forever. A semaphore that has already failed makes this action fail too.
 */
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class SignalSemaphore : Action
    {
        [ProtoMember(1, AsReference = true)]
        private Semaphore semaphore;

        public override string ToString()
        {
            return GetType().Name + " - " + semaphore.ToString();
        }

        public SignalSemaphore()
        {
        }

        public SignalSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false)
        {
            this.semaphore = semaphore;
            this.skipIfFailure = skipIfFailure;
            return this;
        }

        public override void OnClear()
        {
            semaphore = null;
        }

        protected override Status Begin()
        {
            // A failed semaphore is not turned into Success, so one failure stays visible to all
            // waiters until ResetSemaphore sets it back to Running.
            if (semaphore == null || semaphore.status == Status.Failure)
            {
                return Status.Failure;
            }

            semaphore.status = Status.Success;

            return Status.Success;
        }

        protected override void OnSkipped()
        {
            if (semaphore != null)
            {
                semaphore.status = Status.Failure;
            }
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

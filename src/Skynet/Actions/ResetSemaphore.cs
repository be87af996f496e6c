/*
 * Re-arms a shared Semaphore by setting its status back to Running, so WaitForSemaphore actions
 * reading it block again until it is signaled. The action finishes inside Begin, with Success, or
 * with Failure when no semaphore was set.
 */
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class ResetSemaphore : Action
    {
        /// <summary>
        /// AsReference keeps this the same Semaphore instance that the signal and wait actions
        /// hold, across a save and load.
        /// </summary>
        [ProtoMember(1, AsReference = true)]
        private Semaphore semaphore;

        public override string ToString()
        {
            return GetType().Name + " - " + semaphore.ToString();
        }

        public ResetSemaphore()
        {
        }

        public ResetSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false)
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
            if (semaphore == null)
            {
                return Status.Failure;
            }

            semaphore.status = Status.Running;
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

/*
 * Never finishes by itself: Update always returns Running, so the action holds its place until it
 * is ended from outside.
 */
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class WaitForever : Action
    {
        public WaitForever()
        {
        }
        
        public WaitForever Set(bool skipIfFailure = false)
        {
            this.skipIfFailure = skipIfFailure;
            return this;
        }

        public override Status Update()
        {
            return Status.Running;
        }

        public override void OnClear()
        {
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

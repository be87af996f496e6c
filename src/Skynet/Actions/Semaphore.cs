/*
 * A shared status flag that one action signals and others wait on; it is serialized by reference
 * so every holder sees one instance.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract(AsReferenceDefault = true, SkipConstructor = true)]
    public class Semaphore
    {
        [ProtoMember(1)]
        public Action.Status status;

        public Semaphore()
        {
            status = Action.Status.Running;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", GetHashCode(), status);
        }
    }
}

/*
 * Makes a standard generic queue round-trip through protobuf-net. Just before serialization it
 * copies the queue's items into an array field, and afterwards it clears that field. Once
 * deserialization finishes it re-enqueues the array's items in order. IgnoreListHandling stops the
 * serializer from treating the type as a collection, so only the array member is written.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoWrap
{
    [ProtoContract(IgnoreListHandling = true), IgnoreAutoProtobuf]
    public class Queue<T> : System.Collections.Generic.Queue<T>
    {
        // Data used
        [ProtoMember(1)]
        private T[] list;

        public Queue() { }

        public Queue(int count) : base(count) { }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            var count = Count;
            // An empty queue leaves the array null, so nothing is written for member 1.
            if (count > 0)
            {
                // Convert the loaded data into a more simple format.
                list = Memory.NewArray<T>(count);
                var i = 0;
                foreach (var value in this)
                {
                    list[i++] = value;
                }
            }
        }

        [ProtoAfterSerialization]
        private void OnSerialized()
        {
            list = null;
        }

        [ProtoAfterDeserialization]
        private void OnDeserialized()
        {
            if (list != null)
            {
                // Convert it back into the original format
                foreach (var value in list)
                {
                    Enqueue(value);
                }

                list = null;
            }
        }
    }
}

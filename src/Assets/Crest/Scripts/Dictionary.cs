/*
 * A Dictionary subclass that protobuf-net saves as an array of key/value entries instead of as a
 * collection. Before serialization the pairs are copied into entries, and afterwards the array is
 * dropped. After deserialization the loaded entries are written back into the dictionary through
 * its indexer and the array is dropped again.
 */
using ProtoBuf;

namespace ProtoWrap
{
    [ProtoContract(IgnoreListHandling = true), IgnoreAutoProtobuf]
    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
        [ProtoContract]
        private class Entry
        {
            [ProtoMember(1)]
            public TKey key;
            [ProtoMember(2)]
            public TValue value;
        }

        // Data used
        [ProtoMember(1)]
        private Entry[] entries;

        public Dictionary() { }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            var count = Count;
            // An empty dictionary leaves entries null, so no entries are written and a load of it
            // adds nothing.
            if (count > 0)
            {
                // Convert the loaded data into a more simple format.
                entries = Memory.NewArray<Entry>(count);
                var i = 0;
                foreach (var pair in this)
                {
                    entries[i++] = new Entry() { key = pair.Key, value = pair.Value };
                }
            }
        }

        [ProtoAfterSerialization]
        private void OnSerialized()
        {
            entries = null;
        }

        [ProtoAfterDeserialization]
        private void OnDeserialized()
        {
            if (entries != null)
            {
                // Convert it back into the original format
                foreach (var entry in entries)
                {
                    // The indexer overwrites a key that is already present instead of throwing as
                    // Add would; duplicate keys in the array keep the last value.
                    this[entry.key] = entry.value;
                }

                entries = null;
            }
        }
    }
}

/*
 * A Lion is spawned by Create from the lionPrefab of the map in the save data context.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Lion : Animal {
    public Lion() {
    }

    public static Lion Create(SerializationContext context) {
        var sd = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Lion>(sd.map.lionPrefab);
    }
}

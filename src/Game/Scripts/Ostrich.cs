/*
 * An Ostrich is spawned by Create from the ostrichPrefab of the map in the save data context.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Ostrich : Animal {
    public Ostrich() {
    }

    public static Ostrich Create(SerializationContext context) {
        var sd = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Ostrich>(sd.map.ostrichPrefab);
    }
}

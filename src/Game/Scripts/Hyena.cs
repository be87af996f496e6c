/*
 * A Hyena is spawned by Create from the hyenaPrefab of the map in the save data context.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Hyena : Animal {
    public Hyena() {
    }

    public static Hyena Create(SerializationContext context) {
        var sd = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Hyena>(sd.map.hyenaPrefab);
    }
}

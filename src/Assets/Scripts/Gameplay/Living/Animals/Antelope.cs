/*
 * Lets protobuf-net build an Antelope on load by spawning the map's antelope prefab found through
 * the save context.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Antelope : Animal {
	public static Antelope Create (SerializationContext context) {
		var saveDataContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<Antelope>(saveDataContext.map.antelopePrefab, null);
	}
}

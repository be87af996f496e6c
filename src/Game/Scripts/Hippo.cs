/*
 * A Hippo is spawned from the hippo prefab of the map in the SaveDataContext. Every
 * stayInHabitatInterval-th age update, a hippo whose center tile lies outside its habitat loses
 * its orders and gets one new unassigned order: a strut action from its tile followed by a decide
 * action. The base age update then runs.
 */
using ProtoBuf;
using System.Linq;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Hippo : Animal {
    [ProtoMember(1)]
    int currentAge;

    [SerializeField]
    int stayInHabitatInterval = 1;

    public Hippo() {
    }

    public static Hippo Create(SerializationContext context) {
        var sd = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Hippo>(sd.map.hippoPrefab);
    }

    public override void AgeUpdate() {
        if ((++currentAge % stayInHabitatInterval) == 0 && !habitat.Tiles.Contains(centerTile)) {
            agent.CancelAllOrders();
            var order = Skynet.Order.Create().SetAndClear(Skynet.Task.Unassigned);
            Tile t = centerTile;
            AddStrutActionToOrder(order, centerTile, out t);
            AddDecideActionToOrder(order);
            agent.AddOrder(order);
        }
        base.AgeUpdate();
    }
}

/*
 * Holds one trade agreement between two cities: what each side buys and sells, in what amounts,
 * whether the route is over water, and the live trader and cow units walking it. The class is
 * serialized by reference, so a deal reached from several owners deserializes as one shared
 * instance. SendAllSimpleFollowersHome ends the walk. Each unit still present drops its current
 * orders and gets a new order that walks it to one of the two cities and then destroys it.
 */
using System;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
[Serializable]
public class TradeDeal
{
    [ProtoMember(1)]
    public City tradeCityA;

    [ProtoMember(2)]
    public City tradeCityB;

    [ProtoMember(3)]
    public bool isByWater;

    [ProtoMember(6)]
    public Resource resourceBought;

    [ProtoMember(8)]
    public int boughtAmount;

    [ProtoMember(9)]
    public Resource resourceSold;

    [ProtoMember(11)]
    public int soldAmount;

    [ProtoMember(12)]
    public bool traderCurrentlyActive;

    /// <summary>
    /// Has no ProtoMember, so this line reference is not saved and stays null after loading until
    /// something sets it again.
    /// </summary>
    public RelationsLine tradeRelationsLine;

    [NonSerialized]
    [ProtoMember(14)]
    public SimpleFollower trader1;
    
    [NonSerialized]
    [ProtoMember(15)]
    public SimpleFollower trader2;

    [NonSerialized]
    [ProtoMember(16)]
    public SimpleFollower tradeCow;

    /// <summary>
    /// trader1 and tradeCow walk to tradeCityA, and trader2 walks to tradeCityB. Null units are
    /// skipped.
    /// </summary>
    public void SendAllSimpleFollowersHome()
    {
        if (trader1 != null)
        {
            trader1.agent.CancelAllOrders();
            Skynet.Order order = Skynet.Order.Create();
            order.SetAndClear(Skynet.Task.Unassigned);
            order.AddAction(
                    Memory.New<Skynet.Actions.WalkToTarget>().Set(0, false, tradeCityA));
            order.AddAction(
                    Memory.New<Skynet.Actions.DestroySelf>());
            trader1.agent.AddOrder(order);
        }
        if (tradeCow != null)
        {
            tradeCow.agent.CancelAllOrders();
            Skynet.Order order = Skynet.Order.Create();
            order.SetAndClear(Skynet.Task.Unassigned);
            order.AddAction(
                    Memory.New<Skynet.Actions.WalkToTarget>().Set(0, false, tradeCityA));
            order.AddAction(
                    Memory.New<Skynet.Actions.DestroySelf>());
            tradeCow.agent.AddOrder(order);
        }
        if (trader2 != null)
        {
            trader2.agent.CancelAllOrders();
            Skynet.Order order = Skynet.Order.Create();
            order.SetAndClear(Skynet.Task.Unassigned);
            order.AddAction(
                    Memory.New<Skynet.Actions.WalkToTarget>().Set(0, false, tradeCityB));
            order.AddAction(
                    Memory.New<Skynet.Actions.DestroySelf>());
            trader2.agent.AddOrder(order);
        }
    }
}

/*
 * Records one running trade: its deal type and resource, fixed at construction, plus a freely
 * settable progress value and queued flag that are saved with it.
 */
using UnityEngine;
using System;
using ProtoBuf;

[ProtoContract]
public class TradeInProgress
{
    [ProtoMember(1)]
    private CityTrade.TradeDealType deal;
    [ProtoMember(2)]
    private Resource resource;
    [ProtoMember(3)]
    private float progress;
    [ProtoMember(4)]
    private bool queued;

    /// <summary>
    /// This parameterless constructor is used for deserialization. It starts as Undefined/Undefined
    /// with zero progress and queued false.
    /// </summary>
    public TradeInProgress() : this(CityTrade.TradeDealType.Undefined, Resource.Undefined) {}
    public TradeInProgress(CityTrade.TradeDealType pDeal, Resource pRes)
    {
        deal = pDeal;
        resource = pRes;
        progress = 0.0f;
    }

    public CityTrade.TradeDealType Deal{
        get{return deal;}
    }

    public Resource Resource{
        get{return resource;}
    }

    public float Progress{
        get{return progress;}
        set{progress = value;}
    }

    public bool Queued{
        get{return queued;}
        set{queued = value;}
    }
}

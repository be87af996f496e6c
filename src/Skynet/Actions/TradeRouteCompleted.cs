/*
 * Closes a trade deal once its trader is done. Begin raises the static OnTradeCompleted event with
 * the deal, marks the deal's trader inactive and removes the deal from the trade lists of both
 * cities. Begin then returns Running.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class TradeRouteCompleted : SimpleFollowerAction
    {
        public static event Action<TradeDeal> OnTradeCompleted;

        //Serialized -------\
        [ProtoMember(1)]
        private TradeDeal tradeDealToAffect;

        public TradeRouteCompleted()
        {
        }

        public TradeRouteCompleted Set(TradeDeal tradeDeal = null)
        {
            tradeDealToAffect = tradeDeal;
            return this;
        }

        public override void OnClear()
        {
            tradeDealToAffect = null;
        }

        protected override Status Begin()
        {
            // Subscribers receive the deal before it is marked inactive and removed from either
            // city.
            OnTradeCompleted(tradeDealToAffect);
            tradeDealToAffect.traderCurrentlyActive = false;
            tradeDealToAffect.tradeCityA.cProps.trade.RemoveTradeDeal(tradeDealToAffect);
            tradeDealToAffect.tradeCityB.cProps.trade.RemoveTradeDeal(tradeDealToAffect);
            return Status.Running;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

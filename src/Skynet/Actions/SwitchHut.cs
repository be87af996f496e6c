/*
 * Moves a follower into or out of its home hut in one step. Enter hides the follower's models and,
 * if the hut was inactive, activates it and its filler hut group. It then turns on the smoke and
 * tops up the follower's food from city storage. Exit turns the smoke off. Both modes then place
 * the follower on the hut's tile, and the action ends in Begin with Success.
 */
using Tools;
using ProtoBuf;
using Skynet.Manager;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class SwitchHut : FollowerAction
    {
        public enum Mode
        {
            Enter,
            Exit
        }

        [ProtoMember(1)]
        public Mode mode;

        public SwitchHut()
        {
        }

        public override FollowerActionType Type
        {
            get { return FollowerActionType.SwitchHut; }
        }

        public override void OnClear()
        {
        }

        public SwitchHut Set(bool skipIfFailure = false, SwitchHut.Mode mode = SwitchHut.Mode.Enter)
        {
            this.skipIfFailure = skipIfFailure;
            this.mode = mode;
            return this;
        }

        protected override Status Begin()
        {
            // Every branch below needs both the follower and its home hut, so a missing one fails
            // the action with an error log.
            if (follower == null || follower.homeHut == null)
            {
                Debug.LogErrorFormat("Follower or Homehut is null in SwitchHut Action. Follower {0}", follower);
                return Status.Failure;
            }

            switch (mode)
            {
                case Mode.Enter:
                    var followerModels = follower.models;
                    if ((bool)followerModels)
                    {
                        followerModels.Switch(FollowerModel.None, false);
                    }

                    Hut hut = follower.homeHut;
                    if (!hut.gameObject.activeSelf)
                    {
                        hut.gameObject.SetActive(true);
                        follower.homeCity.fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, true);
                    }

                    hut.EnableSmoke();

                    // refill food in follwer
                    if (follower.food <= 25)
                    {
                        // Food is refilled only at 25 or below. Storage is asked for the gap up to
                        // the maximum, and whatever RemoveFood returns is added; with food 20 and
                        // foodMax 100, 80 is requested.
                        follower.food += follower.homeCity.cProps.storage.RemoveFood(
                            Values.storage.foodMax - follower.food);
                    }

                    break;
                case Mode.Exit:
                    follower.homeHut.DisableSmoke();
                    break;
            }

            // This runs for both modes, so after Exit the follower also starts from the hut's
            // tile.
            follower.centerTile = follower.homeHut.centerTile;
            follower.transform.position = follower.centerTile.point;
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}

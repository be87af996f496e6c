/*
 * Holds inspector-authored tutorial chains: ordered items stepped through by ProgressItem,
 * together with the flag, screen, age and prerequisite conditions and cooldown settings that gate
 * them. Init turns the prerequisite and also-complete chain names into indexes through
 * TutorialManager. The runtime fields are not serialized, and Reset returns them to the
 * not-started state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Serialization;

namespace Tutorial {
    [Serializable]
    public class ChainItem {
        /// <summary>
        /// Lets serialized data stored under the field name text still load into key.
        /// </summary>
        [FormerlySerializedAs("text")]
        public string key;
        public Transform focusTarget;
        public DynamicTargetFinder.DynamicTarget dynamicTarget;
        public FlagRequirements completeTrigger = new FlagRequirements();
        public bool glue;
        public bool highlight;
        public TutorialWindow.Alignment windowAlignment;
    }

    [Serializable]
    public class TutorialChain {
        public string name;
        public bool enabled = true;
        public bool canBeQueued = true;
        public FlagRequirements flagRequirements = new FlagRequirements();
        public AncestorScreen.ScreenMode worldState;
        public int agesUntilPossible;
        public string[] onlyAfterChainNames;
        [NonSerialized]
        public int[] onlyAfterChainIndexes;
        public string[] alsoCompleteChainNames;
        [NonSerialized]
        public int[] alsoCompleteChainIndexes;
        [TooltipAttribute("Commandments can not lose life force and associations are never removed during the chain if this is True.")]
        public bool blocksCmdState;

        public float cooldownOnComplete;
        [TooltipAttribute("Does not work along with being queued. Queued chains always wait for until cooled down.")]
        public bool ignoreCooldown;

        [TooltipAttribute("Determines whether or not this chain is overlooked when checking if the entire tutorial is complete.")]
        public bool optional;

        public List<ChainItem> items;

        /// <summary>
        /// -1 means not started and items.Count means finished; CurrentItem is null for both.
        /// </summary>
        [NonSerialized]
        public int currentIndex = -1;
        [NonSerialized]
        public Transform currentFocusTarget;

        public ChainItem CurrentItem {
            get { return (currentIndex < 0 || currentIndex >= items.Count ? null : items[currentIndex]); }
        }

        public bool HasCooldown {
            get { return cooldownOnComplete > 0; }
        }

        /// <summary>
        /// Advances before reading, so the first call yields items[0]. For example, with three
        /// items the fourth call returns null and leaves currentFocusTarget at the last item's
        /// target.
        /// </summary>
        public ChainItem ProgressItem() {
            currentIndex++;
            var item = CurrentItem;
            if (item != null) {
                currentFocusTarget = item.focusTarget;
            }
            return item;
        }

        /// <summary>
        /// Both name arrays must be non-null, since their Length is read. Each index is whatever
        /// GetChainIndex returns for that name.
        /// </summary>
        public void Init(TutorialManager manager) {
            onlyAfterChainIndexes = new int[onlyAfterChainNames.Length];
            for (int i = 0; i < onlyAfterChainNames.Length; i++) {
                onlyAfterChainIndexes[i] = manager.GetChainIndex(onlyAfterChainNames[i]);
            }
            alsoCompleteChainIndexes = new int[alsoCompleteChainNames.Length];
            for (int i = 0; i < alsoCompleteChainNames.Length; i++) {
                alsoCompleteChainIndexes[i] = manager.GetChainIndex(alsoCompleteChainNames[i]);
            }
        }

        public void Reset() {
            currentIndex = -1;
            currentFocusTarget = null;
        }

        /// <summary>
        /// For example, with agesUntilPossible 2 the chain becomes possible once TotalAges reaches
        /// 2.
        /// </summary>
        public bool AgeRequirementMet() {
            return CalendarProgressionSystem.TotalAges >= agesUntilPossible;
        }

        /// <summary>
        /// Calls compile away unless DEBUG_TOOLS is defined. Setting the index to items.Count makes
        /// CurrentItem null, as it is after the last item.
        /// </summary>
        [Conditional("DEBUG_TOOLS")]
        public void ForceComplete() {
            currentIndex = items.Count;
        }
    }
}

/*
 * While the tutorial option is on, each frame either starts a chain or advances the current one. A
 * chain can start when it is enabled and not completed, its flag and age requirements are met, the
 * ancestor screen mode matches and the chains it depends on are completed. After a completion, a
 * cooldown holds back chains that don't ignore it, queuing those that may be queued. An item
 * advances when its complete trigger's requirements are met or, if it has none, through the
 * window's continue button. Completed chains are saved by name, so completion survives a load.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Tutorial {
    /// <summary>
    /// Runs the tutorial chains: starts a chain once its requirements are met, shows its items one by one in the
    /// tutorial window and completes it when its last item is done.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class TutorialManager : MonoBehaviour {
        /// <summary>
        /// True while a chain runs that keeps commandments from losing life force and associations from being removed.
        /// </summary>
        public static bool CommandmentStateBlocked { get; private set; }

        /// <summary>
        /// Raised after the completed name has been recorded and possibleChains rebuilt.
        /// </summary>
        public event Action<TutorialChain> OnAnyChainCompleted = c => { };

        [SerializeField] private List<TutorialChain> chains = new List<TutorialChain>();
        [SerializeField] private TutorialWindow window;
        [SerializeField] private AncestorScreen ancestorScreen;

        [ProtoMember(1)] private List<string> completedChainNames = new List<string>();
        /// <summary>
        /// Seconds left, counted down with scaled frame time. Saved, so a cooldown running at save
        /// time continues after a load.
        /// </summary>
        [ProtoMember(2)] private float cooldown;

        private List<TutorialChain> possibleChains = new List<TutorialChain>();
        private Queue<TutorialChain> queuedChains = new Queue<TutorialChain>();
        private TutorialChain currentChain;
        private GameObject highlighted;

        /// <summary>
        /// The chains not yet completed that count for completing the tutorial.
        /// </summary>
        public List<TutorialChain> PossibleChains {
            get { return possibleChains; }
        }

        private void Awake() {
            for (int i = 0; i < chains.Count; i++) {
                chains[i].Init(this);
            }
            // possibleChains is derived from completedChainNames, so it is rebuilt here and again
            // after deserialization.
            UpdatePossibleChains();
        }

        private void OnDestroy() {
            CommandmentStateBlocked = false;
        }

        [ProtoAfterDeserialization]
        private void OnDeserialized() {
            UpdatePossibleChains();
        }

        public int GetChainIndex(string chainName) {
            // Returns -1 for an unknown name; IsChainCompleted treats negative indexes as not
            // completed.
            return chains.FindIndex(c => c.name == chainName);
        }

        private void Update() {
            if (cooldown > 0f) {
                cooldown -= Time.deltaTime;
            }
            // the information pages open by themselves while the tutorial is on
            InformationPanel.instance.popupsEnabled = Options.Tutorial;
            if (!Options.Tutorial) {
                return;
            }

            if (currentChain == null) {
                StartNextChain();
                return;
            }

            ChainItem item = currentChain.CurrentItem;
            // If the item's dynamic target has not been found yet, ShowItem is retried each frame
            // until the target appears.
            if (item.completeTrigger.HasRequirements && item.completeTrigger.RequirementsMet()) {
                ProgressChain();
            } else if (item.dynamicTarget != DynamicTargetFinder.DynamicTarget.Unassigned && !currentChain.currentFocusTarget) {
                ShowItem(item);
            }
        }

        private void StartNextChain() {
            // A queued chain takes precedence once the cooldown has run out. It is not checked
            // again, as it was possible when queued.
            if (queuedChains.Count > 0 && cooldown <= 0f) {
                StartChain(queuedChains.Dequeue());
                return;
            }
            for (int i = 0; i < chains.Count; i++) {
                TutorialChain chain = chains[i];
                // Chains are scanned in list order and the first that may start wins. During a
                // cooldown, possible chains that can be queued are queued on the way, and the
                // Contains check keeps repeated frames from queuing them twice.
                if (queuedChains.Contains(chain) || !IsChainPossible(i)) {
                    continue;
                }
                if (cooldown <= 0f || chain.ignoreCooldown) {
                    StartChain(chain);
                    return;
                }
                if (chain.canBeQueued) {
                    queuedChains.Enqueue(chain);
                }
            }
        }

        private bool IsChainPossible(int index) {
            TutorialChain chain = chains[index];
            if (!chain.enabled || IsChainCompleted(index) || !chain.flagRequirements.RequirementsMet() || !chain.AgeRequirementMet()) {
                return false;
            }
            // Without an ancestor screen, the world state counts as Overworld.
            AncestorScreen.ScreenMode worldState = ancestorScreen ? ancestorScreen.currentScreenMode : AncestorScreen.ScreenMode.Overworld;
            if (chain.worldState != worldState) {
                return false;
            }
            for (int i = 0; i < chain.onlyAfterChainIndexes.Length; i++) {
                if (!IsChainCompleted(chain.onlyAfterChainIndexes[i])) {
                    return false;
                }
            }
            return true;
        }

        private bool IsChainCompleted(int index) {
            // The index check guards dependency and also-complete lists that hold -1.
            return index >= 0 && completedChainNames.Contains(chains[index].name);
        }

        private void StartChain(TutorialChain chain) {
            currentChain = chain;
            chain.Reset();
            // The chain may block commandment state until CompleteChain resets it.
            CommandmentStateBlocked = chain.blocksCmdState;
            ProgressChain();
        }

        private void ProgressChain() {
            ChainItem item = currentChain.ProgressItem();
            if (item == null) {
                CompleteChain();
            } else {
                ShowItem(item);
            }
        }

        private void ShowItem(ChainItem item) {
            if (item.dynamicTarget != DynamicTargetFinder.DynamicTarget.Unassigned) {
                GameObject target = DynamicTargetFinder.instance.GetDynamicTarget(item.dynamicTarget);
                // A missing target clears the focus, which makes Update retry.
                currentChain.currentFocusTarget = target ? target.transform : null;
            }
            SetHighlight(item.highlight && currentChain.currentFocusTarget ? currentChain.currentFocusTarget.gameObject : null);
            window.Show(LocalizationUtility.GetTextValue(item.key), currentChain.currentFocusTarget, item.windowAlignment,
                item.completeTrigger.HasRequirements ? (Action)null : ProgressChain);
        }

        private void SetHighlight(GameObject target) {
            // Returning early on the same target avoids removing and rebuilding its frame every
            // time the item is shown again.
            if (highlighted == target) {
                return;
            }
            if (highlighted) {
                ObjectHighlighter.GetInstance().HighlightObject(highlighted, false);
            }
            highlighted = target;
            if (highlighted) {
                ObjectHighlighter.GetInstance().HighlightObject(highlighted, true);
            }
        }

        private void CompleteChain() {
            TutorialChain chain = currentChain;
            // Clearing the current chain first lets the next Update start another chain.
            currentChain = null;
            CommandmentStateBlocked = false;
            SetHighlight(null);
            window.Hide();

            completedChainNames.Add(chain.name);
            for (int i = 0; i < chain.alsoCompleteChainIndexes.Length; i++) {
                int index = chain.alsoCompleteChainIndexes[i];
                // Also-completed chains are added only once, keeping the saved list free of
                // duplicates.
                if (index >= 0 && !IsChainCompleted(index)) {
                    completedChainNames.Add(chains[index].name);
                }
            }
            cooldown = chain.cooldownOnComplete;
            UpdatePossibleChains();
            OnAnyChainCompleted(chain);
        }

        private void UpdatePossibleChains() {
            possibleChains.Clear();
            for (int i = 0; i < chains.Count; i++) {
                // Optional chains never count toward finishing the tutorial.
                if (chains[i].enabled && !chains[i].optional && !IsChainCompleted(i)) {
                    possibleChains.Add(chains[i]);
                }
            }
        }
    }
}

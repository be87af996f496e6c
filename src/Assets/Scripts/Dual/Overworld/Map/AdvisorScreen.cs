/*
 * Drives the advisor panel UI, with one AdvisorFeedback entry per advisor chair, matched by index
 * to AdvisorManager.advisors. Initialize must run first, because every other method reads the
 * cached manager, the button images and AdvisorButton. Show hands each seated advisor a general
 * doctrine line, then spreads the updated event advices across the entries. AdviceAvailable,
 * DisplayAdvice, DisplayNoAdviceMessage and DisplayEventAdvice record which advisor is speaking
 * and on what topic. ReactAnimation then reads that state so the other advisors like, dislike or
 * ignore the speech. HideAdvice and ClearAdvice reset the speech state, and
 * UpdateAdvisorScreenButton mirrors the manager's HasAnyAdvisor onto the panel buttons.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

[ProtoContract]
public class AdvisorScreen : MonoBehaviour
{
    /// <summary>
    /// Indexed in parallel with advisorManager.advisors: Initialize pairs entry i with the
    /// manager's chair i, so this list must not be longer than the manager's array.
    /// </summary>
    public List<AdvisorFeedback> advisors;

	Image advisorScreenButtonNoAdviceImage;
    Image advisorScreenButtonAdviceImage;

    [NonSerialized]
    public bool isAdvisorScreenActive = false;

    public Sprite likeSprite;
    public Sprite dislikeSprite;

    [SerializeField]
    Color dislikeColor;
    [SerializeField]
    Color likeColor;
    [SerializeField]
    Color fadedButtonColor;


    AdvisorManager advisorManager;

    public Button OverworldButton;
    public Button ChangeUnderworldButton;

    [NonSerialized]
    public Button AdvisorButton;

    bool _showingAdvice;
    /// <summary>
    /// The setter keeps the tutorial ShowingAdvice flag in step with this value, so every
    /// assignment also sets or clears that flag.
    /// </summary>
    public bool showingAdvice
    {
        get { return _showingAdvice; }
        private set
        {
            _showingAdvice = value;
            if (_showingAdvice)
                TutorialFlags.Set(TutorialFlags.Flag.ShowingAdvice);
            else
                TutorialFlags.Clear(TutorialFlags.Flag.ShowingAdvice);
        }
    }
    /// <summary>
    /// Index of the advisor currently speaking, with -1 meaning none yet; ReactAnimation skips this
    /// index. The hide and clear methods leave it at the last speaker.
    /// </summary>
    int showingAdvisorIndex = -1;
    /// <summary>
    /// Topic of the current speech, which ReactAnimation compares with each other advisor's
    /// doctrine topics; DisplayEventAdvice does not change it, so reactions then use the previous
    /// topic.
    /// </summary>
    AdviceHolder.AdviceTopic showingTopic;

    /// <summary>
    /// Range from which the delay of the manager's random reaction timer is drawn, both here and
    /// again after each time the timer fires.
    /// </summary>
    public MinMaxFloat extraAnimationTime;

    /// <summary>
    /// True as soon as one entry has advice; false for an empty list.
    /// </summary>
    bool HasAdvice
    {
        get
        {
            for (int i = 0; i < advisors.Count; ++i)
            {
                if (advisors[i].HasAdvice)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Needs the manager's advisors array to exist already, since the loop reads
    /// advisorManager.advisors[i] for every entry.
    /// </summary>
    public void Initialize(AdvisorManager AdvisorManager)
    {
        this.advisorManager = AdvisorManager;

        advisorScreenButtonAdviceImage = advisorManager.advisorScreenButtonAdviceImage;
        // The advisor button is found as the Button parent of the advice image;
        // UpdateAdvisorScreenButton later toggles its interactable state.
        AdvisorButton = advisorScreenButtonAdviceImage.transform.GetComponentInParent<Button>();
        advisorScreenButtonNoAdviceImage = advisorManager.advisorScreenButtonNoAdviceImage;

        for (int i = 0; i < advisors.Count; i++)
        {
            advisors[i].Initialize(i, this, advisorManager.advisors[i]);
        }

        OverworldButton.onClick.AddListener(advisorManager.ancestorScreen.GoToOverworldScreen);
        ChangeUnderworldButton.onClick.AddListener(advisorManager.ancestorScreen.SwitchUnderworldScreen);


        // Gives the random reaction timer its first delay; the manager's Update redraws the delay
        // after each firing.
        advisorManager.randomExtraAnimationTimer.delay = extraAnimationTime.RandomValue();
        advisorManager.randomExtraAnimationTimer.Reset();
    }

    // activated by the AncestorScreen script
    public void Show()
    {
        // Counts chairs with a doctrine; it becomes the divisor for spreading the updated advices
        // below.
        int activeAdvisors = 0;
        isAdvisorScreenActive = true;
        for (int i = 0; i < advisors.Count; i++)
        {
            DoctrineType doctrine = advisorManager.advisors[i].Doctrine;

            advisors[i].SetDoctrineModel(doctrine);

            if (doctrine != DoctrineType.Undefined)
            {
                string doctrineString = AdviceParser.GetGeneralDoctrineAdvice(doctrine);
                doctrineString = StringExtension.UppercaseFirstLetter(doctrineString);
                // Each Show appends a fresh general doctrine line to that entry's eventAdvices.
                advisors[i].eventAdvices.Add(new AdviceEvents.Advice(doctrineString));

                activeAdvisors++;
            }
        }

        List<AdviceEvents.Advice> updatedAdvices = Smooth.Pools.ListPool<AdviceEvents.Advice>.Instance.Borrow();
        updatedAdvices.AddRange(advisorManager.adviceEvents.GetUpdatedAdvicesList());

        for (int i = 0; i < updatedAdvices.Count; i++)
        {
            // Round-robin over indices 0..activeAdvisors-1. For example, 5 advices and 2 active
            // advisors go to entries 0, 1, 0, 1, 0, whichever chairs actually hold doctrines.
            int advisorIndex = i % activeAdvisors;

            advisors[advisorIndex].eventAdvices.Add(updatedAdvices[i]);

            advisors[advisorIndex].HasAdvice = true;

        }
        Smooth.Pools.ListPool<AdviceEvents.Advice>.Instance.Release(updatedAdvices);
    }

    // used to give new advice
    public void AdviceAvailable(int AdvisorIndex, string Advice, AdviceHolder.AdviceTopic topic)
    {
        // If the player is reading advice when a new comes along just change it, I figure this won't be too much of an issue since it happens rarely and only on the advisor time.
        if (showingAdvice)
        {
            HideAdvice();
        }
        // An empty key marks the advisor as having nothing to say and stores no key.
        if (Advice.Length == 0)
        {
            advisors[AdvisorIndex].HasAdvice = false;
            return;
        }

        advisors[AdvisorIndex].HasAdvice = true;
        // The key is stored as pending; DisplayAdvice and DisplayNoAdviceMessage compare their
        // text with it to decide whether to restart visibleTimer.
        advisors[AdvisorIndex].nextAdviceKey = Advice;
        advisors[AdvisorIndex].UpdateOutline(false);
    }

    // Display character advice
    public void DisplayAdvice(int AdvisorIndex, string advice, AdviceHolder.AdviceTopic topic)
    {
        // Hiding every advisor first leaves at most one speech bubble open; an empty advice
        // returns with all bubbles hidden.
        HideAdvice();
        if (advice.Length == 0)
        {
            return;
        }

        // The timer keeps running only when the text shown is the pending key; any other text
        // starts it again from zero.
        if (advisors[AdvisorIndex].nextAdviceKey != advice)
            advisors[AdvisorIndex].visibleTimer = 0;

        // Make sure we have a capital
		if (Char.IsLower(advice, 0))
        {
			advice = StringExtension.UppercaseFirstLetter(advice);
        }

        advisors[AdvisorIndex].AdviceText.text = advice;
        advisors[AdvisorIndex].AdvisorSpeechBubbleCGController.Show(advisors[AdvisorIndex].fadeTime);
        advisors[AdvisorIndex].showingAdvice = true;

        // The speaker and topic are set before the reaction loop, because ReactAnimation reads
        // showingAdvisorIndex and showingTopic.
        showingAdvice = true;
        showingAdvisorIndex = AdvisorIndex;
        showingTopic = topic;

        advisors[AdvisorIndex].advisorAnim.TalkAnimation();

        for (int i = 0; i < advisors.Count; i++)
        {
            ReactAnimation(i);
        }
    }

    public void DisplayNoAdviceMessage(int AdvisorIndex, string Message)
    {
        // Unlike DisplayAdvice, this shows the message as given, without hiding the others first
        // or capitalising it.
        if (advisors[AdvisorIndex].nextAdviceKey != Message)
            advisors[AdvisorIndex].visibleTimer = 0;

        advisors[AdvisorIndex].AdviceText.text = Message;
        advisors[AdvisorIndex].AdvisorSpeechBubbleCGController.Show(advisors[AdvisorIndex].fadeTime);
        advisors[AdvisorIndex].showingAdvice = true;

        showingAdvice = true;
        showingAdvisorIndex = AdvisorIndex;

        // An Unassigned need makes every other advisor take the indifferent branch in
        // ReactAnimation.
        showingTopic = new AdviceHolder.AdviceTopic();

        showingTopic.amount = AdviceHolder.Amount.Unassigned;
        showingTopic.need = Need.Unassigned;

        advisors[AdvisorIndex].advisorAnim.TalkAnimation();

        for (int i = 0; i < advisors.Count; i++)
        {
            ReactAnimation(i);
        }
    }

    // Used for the feedback on doctrine link advice
    public void DisplayEventAdvice(int advisorIndex, string advice)
    {
        AdvisorFeedback feedback = advisors[advisorIndex];

        // The timer always restarts here, whatever key is pending.
        feedback.visibleTimer = 0;

        // Make sure we have a capital
        if (Char.IsLower(advice, 0))
        {
            advice = StringExtension.UppercaseFirstLetter(advice);
        }

        feedback.AdviceText.text = advice;
        feedback.AdvisorSpeechBubbleCGController.Show(feedback.fadeTime);
        feedback.showingAdvice = true;

        showingAdvice = true;
        showingAdvisorIndex = advisorIndex;

        feedback.advisorAnim.TalkAnimation();

        for (int i = 0; i < advisors.Count; i++)
        {
            ReactAnimation(i);
        }
    }

    public void ReactAnimation(int AdvisorIndex)
    {
        // Only advisors that are not speaking and hold a doctrine react; the others keep their
        // current animation.
        if (AdvisorIndex != showingAdvisorIndex && advisorManager.advisors[AdvisorIndex].Doctrine != DoctrineType.Undefined)
        {
            List<Need> availableNeeds = advisorManager.adviceHolder.GetAvailableNeedTopics(advisorManager.advisors[AdvisorIndex].Doctrine, AdviceHolder.Amount.Unassigned);

            // The reaction depends on the listener's doctrine. If it lists the topic's need and
            // also lists its amount, the advisor shows a like bubble. If it lists the need but not
            // that amount, it shows a dislike bubble. If it does not list the need at all, the
            // advisor is indifferent and its small bubble closes.
            if (showingTopic.need != Need.Unassigned && availableNeeds.Contains(showingTopic.need))
            {
                if (!advisors[AdvisorIndex].AdvisorSmallBubbleCGController.IsShown)
                {
                    advisors[AdvisorIndex].AdvisorSmallBubbleCGController.Show(advisors[AdvisorIndex].fadeTime);
                }

                if (advisorManager.adviceHolder.GetAvailableAmountTopics(advisorManager.advisors[AdvisorIndex].Doctrine, showingTopic.need).Contains(showingTopic.amount))
                {
                    advisors[AdvisorIndex].AdvisorSmallBubbleIcon.sprite = likeSprite;
                    advisors[AdvisorIndex].AdvisorSmallBubbleIcon.color = likeColor;
                    advisors[AdvisorIndex].advisorAnim.LikeAnim();
                }
                else
                {
                    advisors[AdvisorIndex].AdvisorSmallBubbleIcon.sprite = dislikeSprite;
                    advisors[AdvisorIndex].AdvisorSmallBubbleIcon.color = dislikeColor;
                    advisors[AdvisorIndex].advisorAnim.DislikeAnim();
                }
            }
            else
            {
                // Indifferentanimation
                advisors[AdvisorIndex].advisorAnim.IndifferentAnim();
                if (advisors[AdvisorIndex].AdvisorSmallBubbleCGController.IsShown)
                {
                    advisors[AdvisorIndex].AdvisorSmallBubbleCGController.Hide(advisors[AdvisorIndex].fadeTime);
                }
            }
        }
    }

    /// <summary>
    /// With the default -1, every entry's speech is hidden. With an index, only that entry's speech
    /// is hidden, but every entry still stops its animation, loses its showingAdvice flag and
    /// closes its small bubble.
    /// </summary>
    public void HideAdvice(int AdvisorIndex = -1)
    {
        showingAdvice = false;
        if (AdvisorIndex > -1)
        {
            advisors[AdvisorIndex].HideAdvice();
        }
        // Hide the rest
        for (int i = 0; i < advisors.Count; i++)
        {
            advisors[i].advisorAnim.Stop();

            if (AdvisorIndex == -1)
            {
                advisors[i].HideAdvice();
            }

            advisors[i].showingAdvice = false;

            if (advisors[i].AdvisorSmallBubbleCGController.IsShown)
            {
                advisors[i].AdvisorSmallBubbleCGController.Hide(advisors[i].fadeTime);
            }
        }
    }

    /// <summary>
    /// Has the same shape as HideAdvice, but calls ClearAdvice on the entries instead of
    /// HideAdvice.
    /// </summary>
    public void ClearAdvice(int AdvisorIndex = -1)
    {
        showingAdvice = false;

        if (AdvisorIndex > -1)
        {
            advisors[AdvisorIndex].ClearAdvice();
        }

        // Hide the rest
        for (int i = 0; i < advisors.Count; i++)
        {
            advisors[i].advisorAnim.Stop();

            if (AdvisorIndex == -1)
            {
                advisors[i].ClearAdvice();
            }

            advisors[i].showingAdvice = false;

            if (advisors[i].AdvisorSmallBubbleCGController.IsShown)
            {
                advisors[i].AdvisorSmallBubbleCGController.Hide(advisors[i].fadeTime);
            }
        }
    }

    /// <summary>
    /// The manager's HasAnyAdvisor setter calls this on every assignment, so the sound plays each
    /// time a chair is set while any advisor is seated.
    /// </summary>
    public void UpdateAdvisorScreenButton()
    {
        advisorScreenButtonAdviceImage.gameObject.SetActive(HasAdvice);
        advisorScreenButtonNoAdviceImage.gameObject.SetActive(!HasAdvice);
        if (advisorManager.HasAnyAdvisor)
        {
            advisorScreenButtonNoAdviceImage.color = Color.white;
            var buttonSound = GlobalSFXStore.StoreUI.ancestorAvailable;
            if (buttonSound != null)
            {
                SFXPlayer.Instance.PlayOneShot(buttonSound, 0.7f);
            }
        }
        else
        {
            advisorScreenButtonNoAdviceImage.color = fadedButtonColor;
        }

        // Without a seated advisor, both the advisor and underworld buttons are disabled.
        AdvisorButton.interactable = advisorManager.HasAnyAdvisor;
        ChangeUnderworldButton.interactable = advisorManager.HasAnyAdvisor;
    }
}

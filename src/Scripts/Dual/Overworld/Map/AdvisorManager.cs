/*
 * Keeps a fixed number of advisor chairs, each holding a doctrine, and chooses the advice they
 * give. Follower deaths are counted per doctrine: a death seats that doctrine at once if a chair
 * is free, and PeriodUpdate periodically reseats chairs by those counts. Update runs a timer that
 * calls CheckForNewAdvice. That method scores each seated doctrine's topics against the average
 * city needs and passes a key through AdviceAvailable to the AdvisorScreen. Init, or
 * OnDeserialized after a load, must run before Update, because both create adviceTimer.
 * BeforeSerialization copies pending keys back from the screen so they are saved.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using System;
using UnityEngine.UI;

[ProtoContract(AsReferenceDefault = true)]
public class AdvisorManager : MonoBehaviour
{
    public AdvisorValues advisorValues;

    /// <summary>
    /// Deaths per doctrine since the last replacement; ResetDeadFollowerCollection keeps a zeroed
    /// key for every doctrine index.
    /// </summary>
    [ProtoMember(1)]
    public ProtoWrap.Dictionary<DoctrineType, int> deadFollowersCollection;

    [NonSerialized]
    [ProtoMember(2)]
    public Advisor[] advisors = null;

    /// <summary>
    /// Serialized backing for HasAnyAdvisor.
    /// </summary>
    [ProtoMember(3)]
    bool hasAnyAdvisor = false;

    [SerializeField]
    CalendarProgressionSystem calendar;

    [NonSerialized]
    public AdvisorScreen advisorScreen;
    public AncestorScreen ancestorScreen;

    // Topics that can be given that are instantiated on init.
    public AdviceHolder adviceHolder;

    public AdviceEvents adviceEvents;

    public Map map;

    public Image advisorScreenButtonNoAdviceImage;
    public Image advisorScreenButtonAdviceImage;

    /// <summary>
    /// Created with AdviceTime * 60, so a value of 2 gives a 120-second interval.
    /// </summary>
    Timer adviceTimer;

    /// <summary>
    /// Set by GetAverageNeeds from the first city's need range; GetDistanceToWantedNeed reads it,
    /// so scoring is only valid after averages are taken.
    /// </summary>
    MinMaxFloat minMaxNeeds;

    [NonSerialized]
    public Timer randomExtraAnimationTimer = new Timer();

    public bool HasAnyAdvisor
    {
        get => hasAnyAdvisor;
        // Every assignment refreshes the screen button, even when the value does not change.
        set {
            hasAnyAdvisor = value;
            if (advisorScreen != null)
            {
                advisorScreen.UpdateAdvisorScreenButton();
            }
        }
    }

    // For ProtoBuffer, BeforeSerialization()
    [ProtoBeforeSerialization]
    public void BeforeSerialization()
    {
        // Pending keys live on the screen entries, so they are copied into the serialized chairs;
        // only seated chairs are copied.
        if (advisorScreen == null)
        {
            Debug.LogError("AdvisorScreen is null during Serialization.", this);
            return;
        }
        for (int i = 0; i < advisors.Length; i++)
        {
            if (advisors[i].Doctrine != DoctrineType.Undefined)
            {
                advisors[i].nextAdviceKey = advisorScreen.advisors[i].nextAdviceKey;
            }
        }
    }

    //Find only the open chair
    public bool freeChair
    {
        // True when at least one chair is still Undefined.
        get { return HasChair(DoctrineType.Undefined); }
    }

    //Find a specific chair
    bool HasChair(DoctrineType doctrine)
    {
        for (int i = 0; i < advisors.Length; i++)
        {
            if (advisors[i].Doctrine == doctrine)
                return true;
        }
        return false;
    }

    bool TrySetAdvisor(DoctrineType doctrine)
    {
        // Undefined or an already seated doctrine is refused, so a doctrine never takes two chairs
        // through this path.
        if (HasChair(doctrine) || doctrine == DoctrineType.Undefined)
        {
            return false;
        }

        for (int i = 0; i < advisors.Length; i++)
        {
            if(advisors[i].Doctrine == DoctrineType.Undefined)
            {
                SetAdvisor(i, doctrine);
                // A newly seated advisor is asked for advice straight away, rather than waiting
                // for the timer.
                CheckForNewAdvice(i);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the index of the last seated chair plus one, not a count of seated chairs. Chairs
    /// [A, empty, B] give 3, and [A, empty, empty] give 1. Update uses it as the upper bound for
    /// picking a random advisor to react.
    /// </summary>
    int numberOfSetAdvisors
    {
        get
        {
            for (int i = advisors.Length - 1; i >= 0; i--)
            {
                if (advisors[i].Doctrine != DoctrineType.Undefined)
                {
                    return i + 1;
                }
            }

            return 0;
        }
    }

    public void Init()
    {
        adviceTimer = new Timer(advisorValues.AdviceTime * 60);

        // The chair array must exist before the holder and the ancestor screen are initialised
        // with this manager.
        InitAdvisorArray();
        InitDeadFollowersCollection();
        adviceHolder.Initialize(this);
        ancestorScreen.Initialize(this);

        adviceEvents = GetComponent<AdviceEvents>();

    }

    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        for (int i = 0; i < advisors.Length; i++)
        {
            // A key that loads as null becomes an empty string, so later string comparisons and
            // Length checks work.
            if(advisors[i].nextAdviceKey == null)
            {
                advisors[i].nextAdviceKey = string.Empty;
            }
        }
        adviceTimer = new Timer(advisorValues.AdviceTime * 60);

        // A dictionary that did not deserialize is rebuilt with every doctrine at zero.
        if (deadFollowersCollection == null)
        {
            InitDeadFollowersCollection();
        }

        adviceHolder.Initialize(this);
        ancestorScreen.Initialize(this);
    }

    void InitAdvisorArray()
    {
        // Every chair starts Undefined through SetAdvisor, which also leaves HasAnyAdvisor false.
        advisors = Memory.NewArray<Advisor>(advisorValues.advisorAmount);

        for (int i = 0; i < advisors.Length; i++)
        {
            SetAdvisor(i, DoctrineType.Undefined);
        }
    }

    void InitDeadFollowersCollection()
    {
        this.deadFollowersCollection = Memory.New<ProtoWrap.Dictionary<DoctrineType, int>>();
        ResetDeadFollowerCollection();
    }

    void Update()
    {
        if (HasAnyAdvisor)
        {
            // Advice timing uses scaled time and so follows game speed, while the reaction timer
            // below uses unscaled time.
            if (adviceTimer.AddTime(Time.deltaTime))
            {
                CheckForNewAdvice(-1);
                adviceTimer.Reset();
            }

            // Random reactive animation of advisors buble
            if (advisorScreen != null && advisorScreen.isAdvisorScreenActive && advisorScreen.showingAdvice)
            {
                if (randomExtraAnimationTimer.AddTime(Time.unscaledDeltaTime))
                {
                    // Picks a random chair in [0, numberOfSetAdvisors); ReactAnimation ignores the
                    // chair if it is empty or its advisor is speaking.
                    advisorScreen.ReactAnimation(UnityEngine.Random.Range(0, numberOfSetAdvisors));
                    randomExtraAnimationTimer.delay = advisorScreen.extraAnimationTime.RandomValue();
                    randomExtraAnimationTimer.Reset();
                }
            }
        }
    }

    public void PeriodUpdate(int period)
    {
        // The absolute period is period + periodsPerCycle * currentCycle, and replacement runs on
        // multiples of peiodAmn. For example, with 4 periods per cycle and replacementTime 0.5,
        // peiodAmn is 2, so replacement happens every second period.
        int peiodAmn = (int)(CalendarProgressionSystem.periodsPerCycle * advisorValues.replacementTime);
        if ((period + CalendarProgressionSystem.periodsPerCycle * calendar.GetCurrentCycle) % (peiodAmn) == 0)
        {
            PerformAdvisorReplacement();
        } 
    }

    void ResetDeadFollowerCollection()
    {
        for (int i = 0; i < (int)DoctrineType.Count; i++)
        {
            if (deadFollowersCollection.ContainsKey((DoctrineType)i))
            {
                deadFollowersCollection[(DoctrineType)i] = 0;
            }
            else
            {
                deadFollowersCollection.Add((DoctrineType)i, 0);
            }
        }
    }

    void PerformAdvisorReplacement()
    {
        // Advisor is a struct, so the copy holds independent values and the real chairs change
        // only in the final loop.
        Advisor[] tempAdvisors = Memory.NewArray<Advisor>(advisorValues.advisorAmount);

        Array.Copy(advisors, tempAdvisors, advisors.Length);

        for (int i = 0; i < (int)DoctrineType.Count; i++)
        {
            // HasChair checks the real chairs, not tempAdvisors, so a doctrine seated earlier in
            // this pass is not seen as seated.
            if (HasChair((DoctrineType)i))
            {
                continue;
            }
            else if (deadFollowersCollection[(DoctrineType)i] > 0)
            {
                bool advisorFound = false;
                for (int advisorIndex = 0; advisorIndex < tempAdvisors.Length; advisorIndex++)
                {
                    if (tempAdvisors[advisorIndex].Doctrine == DoctrineType.Undefined)
                    {
                        tempAdvisors[advisorIndex].SetAdvisor((DoctrineType)i);
                        advisorFound = true;
                        break;
                    }
                }

                if (advisorFound)
                {
                    continue;
                }
                else
                {
                    // With no free chair, the pass finds the temp chair whose doctrine has the
                    // fewest deaths; on a tie it keeps the first such chair.
                    int smallestIndex = 0;
                    int lowestValue = Int32.MaxValue;
                    for (int advisorIndex = 0; advisorIndex < tempAdvisors.Length; advisorIndex++)
                    {
                        if (deadFollowersCollection[tempAdvisors[advisorIndex].Doctrine] < lowestValue)
                        {
                            lowestValue = deadFollowersCollection[tempAdvisors[advisorIndex].Doctrine];
                            smallestIndex = advisorIndex;
                        }
                    }

                    // The replacement needs strictly more deaths. With chairs A(3) and B(1), a
                    // doctrine with 2 deaths replaces B, but one with 1 death does not.
                    if (deadFollowersCollection[(DoctrineType)i] > lowestValue)
                    {
                        tempAdvisors[smallestIndex].SetAdvisor((DoctrineType)i);
                    }
                }
            }
        }

        for (int i = 0; i < tempAdvisors.Length; i++)
        {
            // Every chair goes through SetAdvisor, so even an unchanged chair rerolls Female and
            // loses its pending key.
            SetAdvisor(i, tempAdvisors[i].Doctrine);
        }
        // Counts start again from zero for the next interval.
        ResetDeadFollowerCollection();
    }

    public void DeadFollower(Follower follower)
    {
        // Only doctrines with a key in the dictionary are counted; the same death can then seat
        // the doctrine immediately.
        if (deadFollowersCollection.ContainsKey(follower.homeCity.cProps.doctrine.Type))
        {
            deadFollowersCollection[follower.homeCity.cProps.doctrine.Type]++;
            TrySetAdvisor(follower.homeCity.cProps.doctrine.Type);
        }
    }

    // -1 specifiedAdvisor means all advisors
    // >-1 specifiedAdvisor means specific advisor
    public void CheckForNewAdvice(int specifiedAdvisor = -1)
    {
        // The averages also refresh minMaxNeeds, which the distance scoring below depends on.
        Dictionary<Need, float> wellbeing = GetAverageNeeds();
        List<AdviceHolder.AdviceTopic> topics = Memory.New<List<AdviceHolder.AdviceTopic>>();
        List<DoctrineType> doctrines = Memory.New<List<DoctrineType>>();

        if (specifiedAdvisor == -1)
        {
            for (int i = 0; i < advisors.Length; i++)
            {
                // Only seated doctrines add topics; doctrines lists the ones allowed to answer.
                if (advisors[i].Doctrine != DoctrineType.Undefined && advisors[i].Doctrine != DoctrineType.Count)
                {
                    topics.AddRange(adviceHolder.doctrineTopics[advisors[i].Doctrine]);
                    doctrines.Add(advisors[i].Doctrine);
                }
            }
        }
        else if (advisors[specifiedAdvisor].Doctrine != DoctrineType.Undefined || advisors[specifiedAdvisor].Doctrine != DoctrineType.Count)
        {
            topics.AddRange(adviceHolder.doctrineTopics[advisors[specifiedAdvisor].Doctrine]);
            doctrines.Add(advisors[specifiedAdvisor].Doctrine);
        }

        if (topics.Count > 0)
        {
            string key = string.Empty;

            bool foundAdvice = false;

            // Failsafe
            int count = 0;
            int countCheck = 1000;
            // Each pass scores the remaining topics and tries the best one. If no key is found,
            // that topic is dropped and the loop runs again, for at most 1000 passes.
            while (!foundAdvice)
            {
                if (++count >= countCheck)
                {
                    Debug.LogError("Advice: Max search count reached");
                    break;
                }

                // Sorting algorythm, choose top answer
                int bestTopic = 0;
                bool allEqual = true;
                for (int i = 0; i < topics.Count; i++)
                {
                    // allEqual compares each score with topic 0's score, so a single differing
                    // score turns it off.
                    if (GetDistanceToWantedNeed(wellbeing[topics[i].need], topics[i].amount) !=
                        GetDistanceToWantedNeed(wellbeing[topics[0].need], topics[0].amount))
                    {
                        allEqual = false;
                    }
                    // A strictly greater score is needed to move, so the earliest topic wins a
                    // tie.
                    if (GetDistanceToWantedNeed(wellbeing[topics[i].need], topics[i].amount) >
                        GetDistanceToWantedNeed(wellbeing[topics[bestTopic].need], topics[bestTopic].amount))
                    {
                        bestTopic = i;
                    }
                }

                // In the case all doctrines are equally distand, pick one at random.
                if (allEqual)
                {
                    // With no topics left, Range(0, 0) returns 0, and the empty branch below runs
                    // instead.
                    bestTopic = UnityEngine.Random.Range(0, topics.Count);
                }

                    AdviceHolder.AdviceTopic topic;

                // When every topic has been removed, the list is refilled from the seated
                // doctrines and all their keys are marked unused, so the next pass can search
                // again.
                if (topics.Count <= 0)
                {
                    for (int i = 0; i < advisors.Length; i++)
                    {
                        if (advisors[i].Doctrine != DoctrineType.Undefined && advisors[i].Doctrine != DoctrineType.Count)
                        {
                            List<AdviceHolder.AdviceTopic> currentTopics = adviceHolder.doctrineTopics[advisors[i].Doctrine];
                            topics.AddRange(currentTopics);
                            for (int j = 0; j < currentTopics.Count; j++)
                            {
                                List<string> keys = adviceHolder.GetAllKeys(advisors[i].Doctrine, currentTopics[j].need, currentTopics[j].amount, true);

                                for (int k = 0; k < keys.Count; k++)
                                {
                                    adviceHolder.TopicIsUsed(false, keys[k]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    topic = topics[bestTopic];

                    // Undefined means no doctrine had a usable key for this topic, so the topic is
                    // removed and another is tried.
                    DoctrineType doctrine = adviceHolder.GetDoctrineAndKeyFromTopicNoFailsafe(topic, out key, doctrines);

                    if (doctrine == DoctrineType.Undefined)
                    {
                        topics.Remove(topic);
                    }
                    else
                    {
                        // The topic passed on is rebuilt from the key text, not taken from the
                        // scored topic.
                        AdviceAvailable(doctrine, key, GetTopicFromKey(key));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores how far the average is from the goal. With a range of 0 to 100 and a need of 30, High
    /// gives 70, Low gives 30 and Medium gives 20. Any other goal scores 0.
    /// </summary>
    float GetDistanceToWantedNeed(float Need, AdviceHolder.Amount Goal)
    {
        float Wanted = 0;
        if (Goal == AdviceHolder.Amount.High)
            Wanted = Mathf.Abs(minMaxNeeds.max - Need);
        if (Goal == AdviceHolder.Amount.Low)
            Wanted = Mathf.Abs(Need - minMaxNeeds.min);
        if (Goal == AdviceHolder.Amount.Medium)
            Wanted = Mathf.Abs(Need - (minMaxNeeds.min + minMaxNeeds.max) / 2);

        return Wanted;
    }

    Dictionary<Need, float> GetAverageNeeds()
    {
        Dictionary<Need, float> Averages = Memory.New<Dictionary<Need, float>>();
        for (int i = 0; i < (int)Need.Count; ++i)
            Averages.Add((Need)i, 0);

        // go through each city and add their wellbeing to the averages
		List<City> cities = map.cities;
        // Sums Reality over the first six need values of each unrazed city, then divides every
        // need by the unrazed count.
        for (int j = 0; j < cities.Count; ++j)
            for (int k = 0; k < 6; ++k)
                if (!cities[j].isRazed)
                    Averages[(Need)k] += cities[j].needs.needValues[k].Reality;

        for (int i = 0; i < (int)Need.Count; ++i)
            Averages[(Need)i] /= map.GetUnrazedCityCount();

        // The range comes from the first city, whether or not it is razed.
        minMaxNeeds = map.cities[0].needs.range;
        return Averages;
    }

    public void ShowAdvice(string advice, int advisorIndex, AdviceHolder.AdviceTopic topic)
    {
        advisorScreen.DisplayAdvice(advisorIndex, advice, topic);
    }

    public void AdviceAvailable(DoctrineType doctrine, string key, AdviceHolder.AdviceTopic topic)
    {
        if (doctrine == DoctrineType.Undefined)
        {
            return;
        }

        // Nothing happens without a screen; otherwise the first chair holding the doctrine gets
        // the key and the information panel opens.
        if (advisorScreen)
            for (int i = 0; i < advisors.Length; ++i)
                if (advisors[i].Doctrine == doctrine)
                {
                    advisorScreen.AdviceAvailable(i, key, topic);
                    InformationPanel.instance.Open("Advisor", false);
                    break;
                }
    }

    public void SetAdvisor(int AdvisorIndex, DoctrineType doctrine)
    {
        // Calling a method on an array element of struct type changes the stored chair in place.
        advisors[AdvisorIndex].SetAdvisor(doctrine);

        if (advisorScreen != null)
        {
            advisorScreen.advisors[AdvisorIndex].SetDoctrineModel(doctrine);
        }

        // Seating a doctrine sets HasAnyAdvisor directly, while clearing a chair rescans all
        // chairs first.
        if (doctrine != DoctrineType.Undefined)
        {
            HasAnyAdvisor = true;
        }
        else
        {
            // Check if there are any advisors left
            for (int i = 0; i < advisors.Length; i++)
            {
                if (advisors[i].Doctrine != DoctrineType.Undefined)
                {
                    HasAnyAdvisor = true;
                    return;
                }
            }
            HasAnyAdvisor = false;
        }
    }

    public AdviceHolder.AdviceTopic GetTopicFromKey(string key)
    {
        AdviceHolder.AdviceTopic topic = new AdviceHolder.AdviceTopic();
        topic.importance = 1;
        for (int i = 0; i < (int)Need.Count; i++)
        {
            // The match is a case-insensitive substring test on enum names. When several names
            // match, the last one in enum order wins, and an unmatched part keeps its default.
            if (key.ToUpper().Contains(((Need)i).ToString().ToUpper()))
            {
                topic.need = (Need)i;
            }
        }
        // Only amounts below Unassigned are tried, so Unassigned is never picked from a key.
        for (int i = 0; i < (int)AdviceHolder.Amount.Unassigned; i++)
        {
            if (key.ToUpper().Contains(((AdviceHolder.Amount)i).ToString().ToUpper()))
            {
                topic.amount = (AdviceHolder.Amount)i;
            }
        }

        return topic;
    }

    [ProtoContract(AsReferenceDefault = true)]
    public struct Advisor
    {
        [ProtoMember(1)]
        DoctrineType doctrine;
        public DoctrineType Doctrine => doctrine;

        [ProtoMember(2)]
        public bool Female;

        [ProtoMember(4)]
        public string nextAdviceKey;

        public void SetAdvisor(DoctrineType doctrine)
        {
            this.doctrine = doctrine;
            // Each seating rerolls gender with about even odds and clears the pending key.
            Female = UnityEngine.Random.value > 0.5f;
            nextAdviceKey = string.Empty;
        }
    }
}

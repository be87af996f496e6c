/*
 * Tracks cumulative progress for one expertise type against an ascending goal array, where index i
 * is the total progress that marks level i. AddProgress raises the level by at most one step per
 * call and stops at CurrentMaxLevel, which starts at 1 and only rises through IncreaseLevelLimit.
 * Every level gained raises the static OnExpertiseLevelGained, and reaching level 1 also runs the
 * caller's callback.
 */
using ProtoBuf;
using System;

[ProtoContract(AsReferenceDefault = true)]
public class Expertise
{
    //-PROPERTIES-------------------------------------------------------

    [ProtoMember(1)]
    public ExpertiseType Type { get; private set; }

    [ProtoMember(2)]
    public int Level { get; private set; }
    public int MaxLevel => levelGoals.Length - 1;
    public bool IsFullLevel => Level == levelGoals.Length - 1;

    /// <summary>
    /// With goals {0,10,30}, level 1 and progress 18, this gives 8.
    /// </summary>
    public int LevelProgressRaw => Level > 0 ? progress - levelGoals[Level] : progress;
    public int LevelProgressTotal => progress;
    /// <summary>
    /// Divides total progress by the next goal, so the same case gives 18/30 = 0.6.
    /// </summary>
    public float LevelProgressRatio => (float)progress / (float)(IsFullLevel ? levelGoals[Level] : levelGoals[Level + 1]);

    public int NextLevelGoal {
        get {
            if (Level + 1 < levelGoals.Length) return levelGoals[Level + 1];
            return levelGoals[levelGoals.Length - 1];
        }
    }

    /// <summary>
    /// Measures within the current level only: the same case gives 8/20 = 0.4.
    /// </summary>
    public float PercentUntilNextLevel {
        get {
            if (Level == MaxLevel) return 1;

            int progress = this.progress;
            if (Level > 0) progress = this.progress - levelGoals[Level];

            return Level <= levelGoals.Length ? (float)progress / (float)CurrentLevelSpan : 1;
        }
    }

    /// <summary>
    /// Compares total progress with the last goal, and returns 0 when FindLast yields no goal.
    /// </summary>
    public float PercentUntilFullLevel => levelGoals.FindLast().Select(goal => (float)this.progress / goal).FromMaybe(0);
    public int CurrentLevelSpan => Level < levelGoals.Length - 1 ? levelGoals[Level + 1] - levelGoals[Level] : 0;

    [ProtoMember(3, IsPacked = true)]
    private int[] levelGoals;

    [ProtoMember(4)]
    private int progress;

    [ProtoMember(6)]
    public int CurrentMaxLevel { get; private set; }


    //-PUBLIC---------------------------------------------------

    public Expertise() { }

    public Expertise(int[] levelGoals, ExpertiseType type)
    {
        this.levelGoals = levelGoals;
        this.Type = type;
        this.CurrentMaxLevel = 1;
    }

    /// <summary>
    /// Any surplus past the goal is dropped. With goals {0,10,30}, level 0 and progress 5, adding 7
    /// sets progress to 10 and level to 1, and the remaining 2 is lost. Further calls do nothing
    /// while CurrentMaxLevel is 1.
    /// </summary>
    public void AddProgress(Action<ExpertiseType> onReached, int amount )
    {
        // Level limit reached.
        if (Level >= CurrentMaxLevel) return;

        if ((progress + amount) >= levelGoals[Level + 1])
        {
            /// Set progress to the next level goal.
            progress = levelGoals[Level + 1];

            if(levelGoals.Length > Level)
            {
                Level++;
                if (!IsFullLevel) progress = levelGoals[Level];

                OnExpertiseLevelGained.Invoke(Type);
                if (Level == 1) onReached.Invoke(Type);
            }
        }
        else
        {
            progress += amount;
        }
    }

    /// <summary>
    /// From cap 3 the cap moves to 5, and from any other cap it rises by one. A cap past MaxLevel
    /// is rejected, so with MaxLevel 4 the cap stays at 3.
    /// </summary>
    public void IncreaseLevelLimit()
    {
        int nextMaxLevel = 0;
        /// We want to jump a full level, since it requires more.
        if (CurrentMaxLevel == 3)
        {
            nextMaxLevel = CurrentMaxLevel + 2;
        }
        else
        { 
            nextMaxLevel = CurrentMaxLevel + 1;
        }

        if (nextMaxLevel <= MaxLevel) CurrentMaxLevel = nextMaxLevel;

    }

    public void ResetLevelProgress()
    {
        progress = levelGoals[Level];
    }

    public void ResetProgressFull()
    {
        progress = 0;
        Level = 0;
    }

    public static Action<ExpertiseType> OnExpertiseLevelGained = (ExpertiseType a) => { };
}

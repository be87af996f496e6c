/*
 * Gives commandment and task code fixed groups of animal, age and biome words, and forwards two
 * verb questions to Commandment so callers can reach them from here.
 */
using System.Collections.Generic;

/// <summary>
/// Groups of words that commandments and follower tasks treat alike, and the verb helpers of Commandment.
/// </summary>
public static class WordHelper
{
    public static readonly IEnumerable<Word> FriendlyAnimals = new[] { Word.Antelope, Word.Ostrich };

    public static readonly IEnumerable<Word> DangerousAnimals = new[] { Word.Lion, Word.Hyena, Word.Hippo };

    /// <summary>
    /// Lists the friendly and dangerous animals together, in the same order; keep it in step when
    /// either group changes.
    /// </summary>
    public static readonly IEnumerable<Word> Animals = new[] { Word.Antelope, Word.Ostrich, Word.Lion, Word.Hyena, Word.Hippo };

    public static readonly IEnumerable<Word> FollowerAges = new[] { Word.Young, Word.MiddleAged, Word.Old };

    public static readonly IEnumerable<Word> StandardBiomes = new[] { Word.Savannah, Word.Jungle, Word.Desert };

    public static bool VerbIsNegative(Verb verb)
    {
        return Commandment.VerbIsNegative(verb);
    }

    public static Verb GetContradictionVerb(Verb verb)
    {
        return Commandment.GetContradictionVerb(verb);
    }
}

/// <summary>
/// Some thing the mind animates when activated by the player and changes the game
/// in some way.  They are combined for the player to devise strategies.  Each
/// word has one or more affects that can act on the world and game state, and
/// followers and other things in the world that match the word trigger the appropriate
/// action.
/// </summary>
public enum Word
{
    /// <summary>
    /// Every value is a multiple of 65536 (Desert = 2 × 65536), so words use bits 16 and up and
    /// never overlap Verb.VerbMask.
    /// </summary>
    Desert=131072,
    Mountain=196608,
    Water=262144,
    Food=327680,
    Metals=393216,
    Overfed=458752,
    Hungry=524288,
    Happy=589824,
    Unhappy=655360,
    Young=720896,
    Old=786432,
    Birth=851968,
    Death=917504,
    Antelope=1114112,
    Lion=1179648,
    Savannah=1245184,
    Ostrich=1310720,
    Jungle=1376256,
    Hyena=1441792,
    Gems = 1507328,
    War=1572864,
    Alliance=1638400,
    Wealth=1703936,
    Farm=1769472,
    Trade=1835008,
    Socialise=1900544,
    Fish=1966080,
    Ocean=2031616,
    Gold=2097152,
    Obsidian=2162688,
    Coast = 2228224,
    Volcanic = 2293760,
    All = 2359296,
    Hippo = 2424832,
    MiddleAged = 2490368,
    Berries = 2555904,
    /// <summary>
    /// Unassigned is 0, so a default value or an empty word part reads as Unassigned.
    /// </summary>
    Unassigned = 0,
    /// <summary>
    /// WordMask is 0x0FFF0000, covering bits 16 to 27, so ANDing with it keeps only the word part
    /// of a value.
    /// </summary>
    WordMask = 268369920
}

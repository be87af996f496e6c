/*
 * Holds the player's settings as static properties with built-in defaults; Load reads each from
 * PlayerPrefs under keys starting with "options/", passing the current value as the default, then
 * applies the saved quality level.
 */
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs. Load reads them and applies the graphics quality.
/// </summary>
public static class Options
{
	/// <summary>
	/// Every stored key starts with this, so the keys below read as options/tutorial,
	/// options/sound/master and so on.
	/// </summary>
	private const string Prefix = "options/";

	// The quality level the game starts with, used while the player has not chosen one
	private static readonly int defaultQualityLevel = QualitySettings.GetQualityLevel();

	/// <summary>
	/// These values stand until Load; since Load passes each property's current value as the
	/// default argument, a later Load keeps already loaded values for missing keys.
	/// </summary>
	public static bool Tutorial { get; private set; } = false;
	public static bool CreationHelper { get; private set; } = true;
	public static bool CmdTabletTooltip { get; private set; } = true;
	public static bool TerrainTooltip { get; private set; } = true;
	public static bool SymbolSubtitles { get; private set; } = true;

	public static bool EnableCityBulletin { get; private set; } = true;
	public static bool EnableFollowerBulletin { get; private set; } = true;
	public static bool EnableCommandmentBulletin { get; private set; } = true;
	public static bool EnableNatureBulletin { get; private set; } = true;
	public static bool EnableProjectBulletin { get; private set; } = true;

	/// <summary>
	/// Scale of the interface, 0.35 to 0.75.
	/// </summary>
	public static float UIScale { get; private set; } = 0.55f;
	/// <summary>
	/// Load takes whatever float is stored here; no range is enforced in this class.
	/// </summary>
	public static float ZoomSpeed { get; private set; } = 1f;

	/// <summary>
	/// Volumes, 0 (silent) to 1 (full).
	/// </summary>
	public static float SoundMaster { get; private set; } = 1f;
	public static float SoundMusic { get; private set; } = 1f;
	public static float SoundEffects { get; private set; } = 1f;

	public static void Load()
	{
		Tutorial = PlayerPrefsExt.GetBool(Prefix + "tutorial", Tutorial);
		CreationHelper = PlayerPrefsExt.GetBool(Prefix + "creationHelper", CreationHelper);
		CmdTabletTooltip = PlayerPrefsExt.GetBool(Prefix + "cmdTabletTooltip", CmdTabletTooltip);
		TerrainTooltip = PlayerPrefsExt.GetBool(Prefix + "terrainTooltip", TerrainTooltip);
		SymbolSubtitles = PlayerPrefsExt.GetBool(Prefix + "symbolSubtitles", SymbolSubtitles);

		EnableCityBulletin = PlayerPrefsExt.GetBool(Prefix + "bulletin/city", EnableCityBulletin);
		EnableFollowerBulletin = PlayerPrefsExt.GetBool(Prefix + "bulletin/follower", EnableFollowerBulletin);
		EnableCommandmentBulletin = PlayerPrefsExt.GetBool(Prefix + "bulletin/commandment", EnableCommandmentBulletin);
		EnableNatureBulletin = PlayerPrefsExt.GetBool(Prefix + "bulletin/nature", EnableNatureBulletin);
		EnableProjectBulletin = PlayerPrefsExt.GetBool(Prefix + "bulletin/project", EnableProjectBulletin);

		// PlayerPrefs.GetFloat returns the second argument when the key is absent, so a fresh
		// install keeps 0.55 and 1.
		UIScale = PlayerPrefs.GetFloat(Prefix + "uiScale", UIScale);
		ZoomSpeed = PlayerPrefs.GetFloat(Prefix + "zoomSpeed", ZoomSpeed);

		SoundMaster = PlayerPrefs.GetFloat(Prefix + "sound/master", SoundMaster);
		SoundMusic = PlayerPrefs.GetFloat(Prefix + "sound/music", SoundMusic);
		SoundEffects = PlayerPrefs.GetFloat(Prefix + "sound/effects", SoundEffects);

		// With no saved level the game's starting quality is set again; the other settings are
		// only stored here for callers to read.
		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(Prefix + "quality", defaultQualityLevel));
	}
}

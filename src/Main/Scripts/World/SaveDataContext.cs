using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject that exposes the data (including context) of the current game.
/// </summary>
public class SaveDataContext : MonoBehaviour
{
    public const string TAG = "SaveDataContext";

    [SerializeField]
    GameObject savingDialog;

    [SerializeField]
    Dialog dialog;

    [Header("Context")]
    public GameTime gameTime;
    public GameTimeSpeeds gameTimeSpeeds;
    public World world;
    public Map map;
    public CommandmentManager cmdManager;
    public CameraTransform camera;
    public SeasonManager seasonManager;
    public Statistics statistics;
    public BulletinBoard bulletinBoard;
    public GameOverUI gameOver;

    /// <summary>
    /// The path of the save file relative to the datapath. In save and load operations
    /// this string should be combined with the application's datapath.
    /// </summary>
    [NonSerialized]
    public string savePath;

    Coroutine switchCoroutine;

    /// <summary>
    /// Gets the save data context.
    /// </summary>
    /// <returns>The save data context, or null if there is no game in progress.</returns>
    public static SaveDataContext Get() { return Tag.GetComponent<SaveDataContext>(TAG); }

    void Awake()
    {}


    /// <summary>
    /// Saves the current game on quitting.
    /// </summary>
    void OnApplicationQuit()
    {
        // SaveCurrentGame blocks until the file is written, so the save finishes inside this
        // callback before the application exits.
        SaveCurrentGame();
    }
   
    /// <summary>
    /// Starts a new game, overwriting the current game
    /// </summary>
    public void NewGame()
    {
        StartCoroutine(NewGameCoroutine());
    }

    public IEnumerator NewGameCoroutine()
    {
        // stepsDone starts at 1 and is post-incremented, so the five steps report 0.2, 0.4, 0.6,
        // 0.8 and finally 1.0 for "Done".
        int stepsDone = 1;
        Func<string, IEnumerator> nextStep = (text) =>
        {
            LoadingScreen.SetProgress(stepsDone++ / 5.0f, text);
            // Yielding null waits one frame, which lets the loading screen redraw before the next
            // heavy step.
            return null;
        };

        yield return nextStep("Generating world");
        yield return world.Generate();

        yield return nextStep("Initializing map");
        // Ore counters are reset before the map is built, and the load path does the same before
        // reading a save.
        Ore.ResetCounters();
        yield return map.Initialize();

        yield return nextStep("Initializing time");
        gameTime.Init();
        gameTimeSpeeds.SetDefaultSpeed();

        yield return nextStep("Finishing up");
        seasonManager.Init();
        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEvent(HistoryEvents.EventType.GameStart));

        yield return nextStep("Done");
    }

    

    /// <summary>
    /// Loads a game from a save file, overwriting the current game including its context.
    /// </summary>
    public void LoadGame()
    {
        StartCoroutine(LoadGameCoroutine());
    }

    public IEnumerator LoadGameCoroutine()
    {
        LoadingScreen.SetProgress(0.5f, "Loading save file");

        // One frame passes so the loading text is drawn before the blocking load starts.
        yield return null;


        Ore.ResetCounters();
        SaveData.SupportResult loadResult = SaveFile.Get().Load(this);

        // For any result other than Supported, the game returns to the menu and the OnDeserialized
        // hooks below never run.
        if (loadResult != SaveData.SupportResult.Supported)
        {
            GameInitializer.SwitchMenu();
            yield break;
        }

        // These run only after Load has filled the objects from the save.
        gameTime.OnDeserialized();
        gameTimeSpeeds.OnDeserialized();
        seasonManager.OnDeserialized();

        LoadingScreen.SetProgress(1, "Done");

        yield return null;
    }


    /// <summary>
    /// Saves the current game using the available context. Blocks until the file is written.
    /// </summary>
    /// <returns>True iff the game was written to disk.</returns>
    public bool SaveCurrentGame()
    {
        Future<bool>.Owner result = Future<bool>.Create();
        // The save coroutine runs to completion inside this call. GetValue(false) returns false if
        // the save never set a result.
        CoroutineHelper.ExecuteCoroutineNow(SaveFile.Get().SaveCurrentGame(this, result));
        return result.GetValue(false);
    }

    /// <summary>
    /// Saves the current game using the available context and switches to the main menu when done.
    /// If saving fails, the player is asked whether to report the problem before going to the main menu.
    /// </summary>
    public void SaveCurrentGameAndSwitchToMenu()
    {
        savingDialog.SetActive(true);
        // If a save is already running, a repeat call only reshows the dialog. The field is
        // cleared when the coroutine ends.
        if(switchCoroutine == null)
        {
            switchCoroutine = StartCoroutine(SaveCurrentGameAndSwitchToMenuCoroutine());
        }
    }

    IEnumerator SaveCurrentGameAndSwitchToMenuCoroutine()
    {
        // Waiting a frame lets the saving dialog appear before the save work starts.
        yield return null;

        List<Hotkeys> hotkeys = new List<Hotkeys>(FindObjectsOfType<Hotkeys>());
        // Only hotkeys that are enabled now are disabled and later re-enabled, so ones that were
        // already off stay off.
        hotkeys.RemoveAll((hk) => { return !hk.enabled; });
        hotkeys.ForEach((hk) => { hk.enabled = false; });

        // Speed 0 freezes game time while the file is written. The pop below restores the previous
        // speed.
        gameTimeSpeeds.PushOverrideSpeed(0);

        Future<bool>.Owner result = Future<bool>.Create();
        yield return SaveFile.Get().SaveCurrentGame(this, result);

        gameTimeSpeeds.PopOverrideSpeed();
        
        hotkeys.ForEach((hk) => { hk.enabled = true; });

        if (result.GetValue(false))
        {
            GameInitializer.SwitchMenu();
        }
        else
        {
            // If the save fails, the first dialog asks about reporting. Either answer leads to the
            // go-to-menu dialog, and accepting sends a bug report first.
            Dialog.Trigger goToMenu = () =>
            {
                dialog.Show(LocalizationUtility.GetTextValue("DIALOG_ERROR_GOTOMENU"), GameInitializer.SwitchMenu, null);
            };
            dialog.Show(LocalizationUtility.GetTextValue("DIALOG_ERROR_SAVEGAME"), () =>
                {
                    BugReport.Send("Failed to save game");
                    goToMenu();
                }, goToMenu);
        }
        savingDialog.SetActive(false);
        switchCoroutine = null;
    }


    public void DeleteCurrentGame()
    {
        // Nothing is deleted while no save path has been set.
        if (!string.IsNullOrEmpty(savePath))
        {
            SaveFile.Get().Delete(savePath);
        }
    }
}

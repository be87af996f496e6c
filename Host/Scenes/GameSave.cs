// The Game scene, save part: the chronicle of the world (HistoryManager), its statistics, the advisors with the
// AncestorScreen that dives to the underworld (the Underworld scene, loaded beside this one), and the game over: when
// the last follower dies GameOverUI writes the graveyard record and fades to the end screen.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	public static partial class Scenes
	{
		static partial void GameSave(GameScene g)
		{
			var ui = g.canvas;

			// ---- HistoryManager with its trackers: the chronicle's events ----
			g.historyManager = Build.Add<HistoryManager>(Build.Obj("HistoryManager", g.managers),
				"values", Build.Asset<ChroniclerValues>("Values/ChroniclerValues"), "tabletGui", g.tablet,
				"supportedDeathTypes", new List<CauseOfDeath> { CauseOfDeath.OldAge, CauseOfDeath.NoFood, CauseOfDeath.Drowned,
					CauseOfDeath.HomehutFlood, CauseOfDeath.NotAllowedToEat, CauseOfDeath.Cannibalized, CauseOfDeath.CantGoAnywhere,
					CauseOfDeath.KilledByLion, CauseOfDeath.KilledByHyena, CauseOfDeath.KilledByHippo, CauseOfDeath.KilledByFollower });
			Build.Set(g.map, "historyManager", g.historyManager);
			Build.Set(g.calendar, "historyManager", g.historyManager);

			// ---- Statistics (tag Statistics) ----
			g.statistics = Build.Add<Statistics>(Build.Obj("Statistics", g.managers, Statistics.TAG), "map", g.map,
				"commandmentManager", g.cmdManager);
			g.context.statistics = g.statistics;

			// ---- AdvisorManager (+ AdviceHolder, AdviceEvents) and the AncestorScreen that dives to the underworld ----
			// The advisors' button dives to the advisors, the calendar's to the chronicler; the main canvas is hidden below.
			var advisorObject = Build.Obj("AdvisorManager", g.managers);
			g.advisorManager = advisorObject.AddComponent<AdvisorManager>();
			var adviceHolder = Build.Add<AdviceHolder>(advisorObject, "startKey", "ADVISORS_ADVICE_");
			var adviceEvents = advisorObject.AddComponent<AdviceEvents>();
			g.ancestorScreen = Build.Add<AncestorScreen>(Build.Obj("AncestorScreen", g.managers),
				"OverworldObjects", new List<GameObject> { ui.gameObject }, "worldCamera", g.cameraController, "cameraRig", g.camera.transform,
				"maximumDiveDistance", 100f, "transitionTime", 2f, "diveCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f),
				"FadedTexture", new Texture2D(1, 1), "scriptableSpeed", SpeedToggles(g, ui),
				"underWorldSkyBox", new Material((Shader)null), "overWorldSkyBox", new Material((Shader)null));
			Build.Set(g.tutorialManager, "ancestorScreen", g.ancestorScreen); // chains wait for their world (overworld, advisors, chronicler)
			// (the advisors' button opens once there is an advisor: AdvisorScreen.UpdateAdvisorScreenButton)
			var advisorButton = Build.Button("AdvisorScreenButton", ui, "Advisors");
			advisorButton.interactable = false;
			advisorButton.onClick.AddPersistentListener(g.ancestorScreen, "AdvisorScreenButtonPressed");
			var chroniclerButton = Build.Button("ChroniclerButton", g.calendar.transform, "Chronicler");
			chroniclerButton.onClick.AddPersistentListener(g.ancestorScreen, "GoToChroniclerScreen");
			Build.Add<AdvisorManager>(advisorObject, "advisorValues", Build.Asset<AdvisorValues>("Values/AdvisorValues"),
				"calendar", g.calendar, "ancestorScreen", g.ancestorScreen, "adviceHolder", adviceHolder, "adviceEvents", adviceEvents,
				"map", g.map,
				"advisorScreenButtonNoAdviceImage", Build.Ui("NoAdvice", advisorButton.transform).AddComponent<Image>(),
				"advisorScreenButtonAdviceImage", Build.Ui("Advice", advisorButton.transform).AddComponent<Image>());
			Build.Set(g.calendar, "advisorManager", g.advisorManager);
			Build.Set(g.map, "advisorManager", g.advisorManager);
			Build.Set(g.cityCreator, "advisorManager", g.advisorManager);

			// ---- ScreenFade and GameOverUI: when the last follower dies ----
			var gameOverPanel = Build.Ui("GameOver", ui);
			gameOverPanel.SetActive(false);
			var fade = Build.Ui("ScreenFade", ui);
			var black = Inactive(Build.Ui("Black", fade.transform));
			g.screenFade = Build.Add<ScreenFade>(fade, "canvasGroup", black.AddComponent<CanvasGroup>());
			g.screenFade.canvasGroup.alpha = 0f;
			g.gameOver = Build.Add<GameOverUI>(Build.Obj("GameOverUI", g.managers), "map", g.map, "gameTime", g.speeds,
				"continueButton", Build.Button("Continue", gameOverPanel.transform, "Continue"), "screenFade", g.screenFade,
				"gameOverDelay", 3f, "enableList", new List<GameObject> { gameOverPanel }, "disableList", new List<GameObject>());
			g.context.gameOver = g.gameOver;
		}

		/// <summary>The time speed toggles (pause, 1, 2, 3) and their keys, locked while the underworld is shown.</summary>
		static ScriptableSpeed SpeedToggles(GameScene g, Transform ui)
		{
			var panel = Build.Ui("TimeSpeed", ui);
			var group = panel.AddComponent<ToggleGroup>();
			Toggle Speed(string name, int speed)
			{
				var go = Build.Ui(name, panel.transform);
				go.AddComponent<Image>();
				var toggle = go.AddComponent<Toggle>();
				toggle.group = group;
				toggle.onValueChanged.AddPersistentListener(g.speeds, "SetSpeed", speed);
				return toggle;
			}
			var speeds = Build.Add<ScriptableSpeed>(panel, "pauseToggle", Speed("Pause", 0), "speed1Toggle", Speed("Speed1", 1),
				"speed2Toggle", Speed("Speed2", 2), "speed3Toggle", Speed("Speed3", 3));
			Build.Set(g.speeds, "scriptableSpeed", speeds);

			// ---- Hotkeys: Alpha1-Alpha3 turn the speed toggles on, Space pauses or goes back to the speed before ----
			var hotkeys = new List<Hotkeys.Hotkey>
			{
				new Hotkeys.Hotkey { key = KeyAction.Speed1 },
				new Hotkeys.Hotkey { key = KeyAction.Speed2 },
				new Hotkeys.Hotkey { key = KeyAction.Speed3 },
				new Hotkeys.Hotkey { key = KeyAction.Pause },
			};
			for (int i = 0; i < 3; i++) hotkeys[i].action.AddPersistentListener(speeds, "SetSpeed", i + 1);
			hotkeys[3].action.AddPersistentListener(speeds, "TogglePause");
			g.hotkeys.AddRange(hotkeys);
			return speeds;
		}
	}
}

// The Menu scene: New Game, Continue, the graveyard and the menu music.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crest.Host
{
	public static partial class Scenes
	{
		static void Menu()
		{
			Build.Obj("EventSystem").AddComponent<EventSystem>();
			Build.Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
			var canvas = Build.Canvas("Canvas").transform;
			var menu = Build.Ui("Menu", canvas);
			var fade = Build.Ui("ScreenFade", canvas);
			// The ScreenFade and its CanvasGroup are built first so GameOverScript gets its fader.
			// New Game reaches the script through a persistent listener, while Continue calls
			// GameInitializer directly.
			var script = Build.Add<GameOverScript>(menu, "fader", Build.Add<ScreenFade>(fade, "canvasGroup", fade.AddComponent<CanvasGroup>()));
			var newGame = Build.Button("NewGame", menu.transform, "New Game");
			newGame.onClick.AddPersistentListener(script, "SwitchNewGame");
			var cont = Build.Button("Continue", menu.transform, "Continue");
			cont.onClick.AddListener(GameInitializer.SwitchContinue);
			// MenuParts looks up the Continue button by name under the menu, so it must run after
			// that button is built.
			MenuParts(canvas, menu.transform);
		}

		static partial void MenuParts(Transform canvas, Transform menu);
	}
}

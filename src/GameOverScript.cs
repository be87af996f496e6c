/*
 * Button handlers that fade the screen out, passing GameInitializer's new-game or menu switch as
 * the callback to StartFadeOut.
 */
using UnityEngine;

public class GameOverScript: MonoBehaviour
{
	[SerializeField] private GameTimeSpeeds gameTimeSpeeds;
	[SerializeField] private Hotkeys hotkeys;
	[SerializeField] private ScreenFade fader;
	
	public void SwitchNewGame()
	{
		fader.StartFadeOut(GameInitializer.SwitchNewGame);
	}
	
	public void SwitchMenu()
	{
		fader.StartFadeOut(GameInitializer.SwitchMenu);
	}
}

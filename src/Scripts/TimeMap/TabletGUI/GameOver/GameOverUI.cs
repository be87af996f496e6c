/*
 * Runs the game-over sequence the first time the map reports zero followers. It fires OnGameOver,
 * counts the playthrough, reports analytics, waits gameOverDelay seconds and plays the game-over
 * sound. It then writes a graveyard save, deletes the regular saves, swaps the enable and disable
 * object lists and pushes a game speed of zero. After that, the continue button fades out to the
 * end screen for the new graveyard file.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameOverUI : MonoBehaviour
{
	public Map map;
	public GameTimeSpeeds gameTime;
	
	[Space]
	public Button continueButton;
	public ScreenFade screenFade;
	
	[Space]
	public float gameOverDelay = 1.0f;
	
	[Space]
	public List<GameObject> enableList = Memory.New<List<GameObject>>();
	public List<GameObject> disableList = Memory.New<List<GameObject>>();
	
	public readonly UnityEvent OnGameOver = Memory.New<UnityEvent>();
	
	private void Start()
	{
		map.OnZeroFollowers.AddListener(OnZeroFollowers);
	}
	
	private void OnZeroFollowers()
	{
		OnGameOver.Invoke();
		// Unsubscribed right away, so the sequence runs only once.
		map.OnZeroFollowers.RemoveListener(OnZeroFollowers);
		StartCoroutine(ToGameOverRoutine());
	}
	
	private IEnumerator ToGameOverRoutine()
	{		
		// Save Count
		PlayerPrefs.SetInt("Playthrough", PlayerPrefs.GetInt("Playthrough") + 1);		
		
		SaveDataContext context = SaveDataContext.Get();
    	AnalyticHelper.GameOver(context);
 		 		
		// WAIT!!
		yield return new WaitForSeconds(gameOverDelay);
		AudioClip playSound = GlobalSFXStore.Store.eventGameOver;
		
		if(playSound != null)
		{
			SFXPlayer.Instance.PlayOneShot(playSound, 1.0f);
		}
		
		// Get Save Data to be serialized
    	ChroniclerSaveData.Data data = ChroniclerSaveData.CreateData(context);
    	// Named by a local yyyyMMddHHmmss timestamp; the continue handler captures this path.
    	string graveyardFileName = ChroniclerSaveData.GetPath(DateTime.Now.ToString("yyyyMMddHHmmss"));
    	
        // Save the data
    	ChroniclerSaveData.Save(graveyardFileName, data);

		// Delete Old File
    	SaveFile save = SaveFile.Get();
    	// Regular saves are removed only after the graveyard save has been written.
    	save.GetAll().ForEach(i => save.Delete(i.fullPath));
    	
		// Switch the canvas groups
		enableList.ForEach(go => go.SetActive(true));
		disableList.ForEach(go => go.SetActive(false));
		
    	// Keep it at 0 time
    	gameTime.PushOverrideSpeed(0);
		
    	// Continue button fades to next scene
    	continueButton.onClick.AddListener(() =>
    	{
    		screenFade.StartFadeOut(() => GameInitializer.SwitchGameOverEndScreen(graveyardFileName));

			// Disabled after the first click, so a second fade-out is not started.
			continueButton.interactable = false;
    	});
	}
}

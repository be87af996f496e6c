/*
 * Builds the list of graveyard saves when the menu wakes, with one button per file whose header
 * loads with a screenshot, and deletes the files that fail that check. While the menu is enabled,
 * each button's load and delete clicks are routed here. Load switches to the graveyard end screen
 * for that file. Delete asks for confirmation through the dialog, and on confirm removes the file
 * and its button and renumbers the remaining buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GraveyardMenu : MonoBehaviour
{
	public GraveyardMenuButton buttonPrefab;
	public Transform buttonsParent;
	
	public Dialog dialogWindow;
	public GameObject dialogWindowBackground;
	
	public List<GraveyardMenuButton> Buttons { get; private set; }
	
	public DirectoryInfo SaveFolder { get; private set; }
    public String SaveExtension { get { return ".grv"; } }
    
	private void Awake()
	{
		// create buttons
		FileInfo[] files = ChroniclerSaveData.GetAllFiles();
		
		// Numbers count only kept files: with files A (invalid), B and C, B gets 1 and C gets 2.
		Int32 id = 1;
		Buttons = files.Select(file =>
		{
			// Check to see if this file version is still valid
			ChroniclerSaveData.Header header = ChroniclerSaveData.LoadHeader(file.FullName);
			if(header == null || header.screenshot == null)
			{
				file.Delete();
				Debug.LogWarningFormat("Warning: {0} deleted because of invalid version", file);
				return null;
			}
			
			GraveyardMenuButton button = Instantiate(buttonPrefab, buttonsParent);
			button.Set(file, header, id);
			id++;
			return button;
		})
		.Where(obj => obj != null)
		.ToList();
	}
	
	private void OnEnable()
	{
		// listen for events from buttons
		Buttons.ForEach(button =>
		 {
			 button.loadButton.onClick.AddListener(() => OnAnyLoadButtonClicked(button));
			 button.deleteButton.onClick.AddListener(() => OnAnyDeleteButtonClicked(button));
		 });
	}
	
	private void OnDisable()
	{
		// RemoveAllListeners drops every listener on these two buttons, not only the ones added in
		// OnEnable.
		Buttons.ForEach(button =>
		 {
			 button.loadButton.onClick.RemoveAllListeners();
		     button.deleteButton.onClick.RemoveAllListeners();
		 });
	}
	
	void OnAnyLoadButtonClicked(GraveyardMenuButton button)
	{
		GameInitializer.SwitchGraveyardEndScreen(button.FileInfo.FullName);
	}
	
	void OnAnyDeleteButtonClicked(GraveyardMenuButton button)
	{
		// Hover expansion stays off while the dialog is open. Cancel turns it back on and fades
		// the button towards 0.
		button.ExpandOnPointer = false;
		
		dialogWindowBackground.SetActive(true);
		dialogWindow.Show("Delete?", () =>
		{
			ChroniclerSaveData.Delete(button.FileInfo.FullName);
			
			Buttons.Remove(button);
			Destroy(button.gameObject);
			
			Int32 newId = 1;
			Buttons.ForEach(b => b.SetHeadingNumber(newId++));
			
			dialogWindowBackground.SetActive(false);
		}
		,() =>
		{
			button.ExpandOnPointer = true;
			button.FadeTowards(0);
			
			dialogWindowBackground.SetActive(false);
		}
		);
	}
}

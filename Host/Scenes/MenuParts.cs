// The Menu scene's parts beside New Game and Continue: the graveyard (a record of each finished world, opened in the
// end screen or deleted) and the menu music.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Crest.Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the graveyard beside the main menu, then the menu music. The open and back
		/// buttons each carry two persistent listeners that swap which panel is active, so exactly
		/// one of menu and graveyard shows. The graveyard and its dialog parts are built first and
		/// hidden at the end, so the scene starts on the menu.
		/// </summary>
		static partial void MenuParts(Transform canvas, Transform menu)
		{
			// Continue is offered when there is a save of this version (the menu script that asked SaveFile is missing from src)
			menu.Find("Continue").GetComponent<Button>().interactable = SaveFile.Get().IsAnyAvailable();

			var graveyard = Build.Ui("Graveyard", canvas);
			var open = Build.Button("Graveyard", menu, "Graveyard");
			// Persistent listeners are stored with the button's UnityEvent, so they stay with the
			// scene rather than only living as runtime delegates.
			open.onClick.AddPersistentListener(graveyard, "SetActive", true);
			open.onClick.AddPersistentListener(menu.gameObject, "SetActive", false);
			var back = Build.Button("Back", graveyard.transform, "Back");
			back.onClick.AddPersistentListener(graveyard, "SetActive", false);
			back.onClick.AddPersistentListener(menu.gameObject, "SetActive", true);
			var records = Build.Ui("Records", graveyard.transform);
			// Records, background and dialog are created in this order, and Unity's UI draws later
			// siblings on top: the background covers the records and the dialog sits over both.
			var background = Build.Ui("DialogBackground", graveyard.transform);
			background.AddComponent<Image>();
			background.SetActive(false);
			var dialog = Build.Ui("Dialog", graveyard.transform);
			// Build.Add takes pairs of field name and value, so each string must match a field of
			// Dialog exactly.
			var dialogWindow = Build.Add<Dialog>(dialog, "text", Build.Label("Text", dialog.transform),
				"yesButton", Build.Button("Yes", dialog.transform, "Yes"), "noButton", Build.Button("No", dialog.transform, "No"));
			dialog.SetActive(false);
			// The record prefab is given as the template for the rows GraveyardMenu puts under
			// Records; the dialog and its background are passed in still inactive.
			Build.Add<GraveyardMenu>(graveyard, "buttonPrefab", GraveyardRecordPrefab(), "buttonsParent", records.transform,
				"dialogWindow", dialogWindow, "dialogWindowBackground", background);
			// Hidden only after GraveyardMenu is added, so the component exists before its object
			// is switched off.
			graveyard.SetActive(false);
			MenuMusic();
		}

		/// <summary>
		/// Template for one graveyard row: a 600 by 85 rect with Open and Delete buttons, text
		/// labels with format placeholders, and a screenshot image.
		/// </summary>
		static GraveyardMenuButton GraveyardRecordPrefab()
		{
			return Build.Prefab("Record", go =>
			{
				var rect = go.AddComponent<RectTransform>();
				rect.sizeDelta = new Vector2(600f, 85f);
				var load = Build.Button("Open", go.transform, "Open");
				var delete = Build.Button("Delete", go.transform, "Delete");
				// The placeholders are not in reading order: cycles are {3} and play time is {2},
				// so the arguments must be passed with that mapping in mind.
				var statistics = Build.Label("Statistics", go.transform, "{0} followers, {1} cities, {3} cycles, played {2}");
				Build.Add<GraveyardMenuButton>(go, "loadButton", load, "deleteButton", delete,
					"heading", Build.Label("Heading", go.transform, "{0}. Died {1}"),
					"title", Build.Label("Title", go.transform, "World {0}"),
					"statistics", statistics,
					"faders", new List<CanvasRenderer> { Build.Add<CanvasRenderer>(delete.gameObject), Build.Add<CanvasRenderer>(statistics.gameObject) },
					"expander", rect,
					"screenshot", Build.Ui("Screenshot", go.transform).AddComponent<RawImage>());
			}).GetComponent<GraveyardMenuButton>();
		}

		/// <summary>The menu music: its states (the menu theme and the intro's parts), each with a clip, on a metronome.</summary>
		static void MenuMusic()
		{
			var go = Build.Obj("MenuMusic");
			// The metronome runs at 80 BPM with Base and Step both 4; a mixer named MainMixer is
			// created here.
			var metronome = Build.Add<Metronome>(go, "Base", 4, "Step", 4, "BPM", 80f, "mainMixer", new AudioMixer { name = "MainMixer" });
			// Each state gets its own child object holding one MusicClip, fading in at 0.5 and out
			// at 1.
			AudioStateMenu State(string name, float bpm)
			{
				var state = Build.Obj(name, go.transform);
				var clip = Build.Add<MusicClip>(state, "clip", Build.Clip(name), "bpm", bpm);
				return Build.Add<AudioStateMenu>(state, "musicClips", new List<MusicClip> { clip }, "fadeInSpeed", 0.5f, "fadeOutSpeed", 1f);
			}
			// All eight states use 80 BPM, the same as the metronome; the lowercase keys must
			// match MenuMusicManager's field names.
			Build.Add<MenuMusicManager>(go, "metronome", metronome,
				"menumusicstate", State("MenuTheme", 80f),
				"introrainstickstate", State("IntroRainstick", 80f),
				"introrumblestate", State("IntroRumble", 80f),
				"introzarathustrastate", State("IntroZarathustra", 80f),
				"introtaikostate", State("IntroTaiko", 80f),
				"introselectstate", State("IntroSelect", 80f),
				"introeeriestate", State("IntroEerie", 80f),
				"introtalkingstate", State("IntroTalking", 80f));
		}
	}
}

// What the EndScreen and Underworld scenes share to show the chronicle: the chronicler, the spiral of history event
// buttons, the overview of the event looked at, the filters by kind of event, and the art they use.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EventType = HistoryEvents.EventType;

namespace Crest.Host
{
	public static partial class Scenes
	{
		/// <summary>A panel that fades in and out (CanvasGroupController), shown or hidden at first.</summary>
		static CanvasGroupController FadingGroup(string name, Transform parent, bool shown)
		{
			var go = Build.Ui(name, parent);
			go.AddComponent<CanvasGroup>();
			return Build.Add<CanvasGroupController>(go, "onByDefault", shown);
		}

		/// <summary>Blank sprites for the sprite paths (Sprites/...) a data file names, unless they are there already.</summary>
		/// <summary>The kind of event whose icon a history event shows (the time map filters by these).</summary>
		static string HistoryIconKind(EventType type)
		{
			switch (type)
			{
				case EventType.CommandmentProclaimed:
				case EventType.CommandmentForgotten:
				case EventType.AssociationManifested:
				case EventType.CommandmentConverted:
				case EventType.WordDiscovered:
					return "Commandments";
				case EventType.CityBuilt:
				case EventType.CityRebuilt:
				case EventType.CityRazed:
				case EventType.CityRenamed:
				case EventType.NewIsland:
					return "Cities";
				case EventType.FollowerActivity:
				case EventType.FollowerDeath:
					return "Followers";
				case EventType.DoctrineDominance:
				case EventType.War:
				case EventType.AllianceFormed:
				case EventType.TradeEstablished:
				case EventType.TradeEnded:
					return "Relations";
				default:
					return "Time";
			}
		}

		/// <summary>The HistoryEventIcons asset: an icon for each history event type, one icon a kind of event.</summary>
		static HistoryEventIcons HistoryIcons()
		{
			const string path = "ScriptableObjects/HistoryEventIcons";
			var icons = Resources.Load<HistoryEventIcons>(path);
			if (icons != null) return icons;
			icons = ScriptableObject.CreateInstance<HistoryEventIcons>();
			icons.name = "HistoryEventIcons";
			var kinds = new Dictionary<string, Sprite>();
			for (var type = EventType.NoType; type < EventType.Count; type++)
			{
				var kind = HistoryIconKind(type);
				if (!kinds.ContainsKey(kind)) kinds[kind] = Build.Sprite("HistoryEvent" + kind);
				icons.sprites.Add(kinds[kind]);
			}
			Resources.Register(path, icons);
			return icons;
		}

		/// <summary>The DoctrineUIData asset: a symbol for each doctrine.</summary>
		static DoctrineUIData DoctrineUI()
		{
			const string path = "ScriptableObjects/DoctrineUIData";
			var data = Resources.Load<DoctrineUIData>(path);
			if (data != null) return data;
			data = ScriptableObject.CreateInstance<DoctrineUIData>();
			data.name = "DoctrineUIData";
			var pairs = new List<DoctrineUIData.DoctrineSpritePair>();
			for (var doctrine = DoctrineType.Hegemony; doctrine < DoctrineType.Count; doctrine++)
			{
				pairs.Add(new DoctrineUIData.DoctrineSpritePair { doctrine = doctrine, sprite = Build.Sprite("Doctrine" + doctrine) });
			}
			Build.Set(data, "doctrineSprites", pairs.ToArray());
			Resources.Register(path, data);
			return data;
		}

		static ChroniclerAnimator Chronicler(Transform parent)
		{
			var go = Build.Obj("Chronicler", parent);
			return Build.Add<ChroniclerAnimator>(go, "animator", go.AddComponent<Animator>(), "tutorialFocus", go.transform,
				"saluteString", "Salute", "saluteCompleteString", "SaluteComplete", "talkString", "Talk", "exitString", "Exit");
		}

		/// <summary>The spiral the history event buttons sit on, turned by the offset.</summary>
		static SpiralChunks Spiral(Transform parent, Camera camera)
		{
			var chunk = Build.Prefab("SpiralChunk", go =>
			{
				go.AddComponent<MeshFilter>();
				go.AddComponent<MeshRenderer>();
			});
			return Build.Add<SpiralChunks>(Build.Obj("Spiral", parent), "camera", camera, "spiralWidth", 8f,
				"spiralLengthMultiplier", 6f, "spiralWidthMultiplier", 0.85f, "spiralScaleMultiplier", 0.9f, "chunkPrefab", chunk,
				"chunkRotation", new Vector3(90f, 0f, 0f), "chunkSize", 0.6f, "chunkCount", 12, "chunkCutoffIndex", 2,
				"overlayScaleToChunks", true, "overlayFadeoutIndexFront", 1, "overlayFadeoutIndexBack", 2, "clipIndexBack", 1,
				"planeFrontPosition", new Vector3(0f, 0f, 1f), "planeBackPosition", new Vector3(0f, 0f, -6f),
				"planeBackRotation", new Vector3(180f, 0f, 0f));
		}

		static GameObject HistoryEventButtonPrefab(HistoryEventIcons icons)
		{
			return Build.Prefab("HistoryEventButton", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				go.AddComponent<Button>();
				var baseCanvas = go.AddComponent<CanvasGroup>();
				var icon = Build.Ui("Icon", go.transform).AddComponent<Image>();
				var highlight = FadingGroup("Highlight", go.transform, false);
				highlight.gameObject.AddComponent<Image>();
				Build.Add<HistoryEventButton>(go, "icon", icon, "baseCanvas", baseCanvas, "highlightCanvas", highlight, "icons", icons);
			});
		}

		/// <summary>A toggle that filters the chronicle by one kind of event (its icon).</summary>
		static HistoryEventTypeToggler FilterToggle(GameObject go, Sprite sprite)
		{
			go.AddComponent<Image>();
			Build.Set(go.AddComponent<Toggle>(), "m_IsOn", true);
			var image = Build.Ui("Icon", go.transform).AddComponent<Image>();
			image.sprite = sprite;
			return Build.Add<HistoryEventTypeToggler>(go, "image", image);
		}

		static Toggle FilterAllToggle(Transform parent)
		{
			var go = Build.Ui("FilterAll", parent);
			go.AddComponent<Image>();
			var toggle = go.AddComponent<Toggle>();
			Build.Set(toggle, "m_IsOn", true);
			Build.Label("Text", go.transform, "All");
			return toggle;
		}

		static CommandmentGUI CommandmentGui(string name, Transform parent)
		{
			var go = Build.Ui(name, parent);
			return Build.Add<CommandmentGUI>(go,
				"conditionBackground", Build.Ui("ConditionBackground", go.transform).AddComponent<Image>(),
				"condition", Build.Ui("Condition", go.transform).AddComponent<Image>(),
				"action", Build.Ui("Action", go.transform).AddComponent<Image>(),
				"targetBackground", Build.Ui("TargetBackground", go.transform).AddComponent<Image>(),
				"target", Build.Ui("Target", go.transform).AddComponent<Image>());
		}

		/// <summary>The overview of a history event: title, time, and the commandments, word or faith it was about.</summary>
		static HistoryEventOverview Overview(Transform parent)
		{
			var group = FadingGroup("Overview", parent, false);
			var go = group.gameObject;
			((RectTransform)go.transform).sizeDelta = new Vector2(400f, 120f);
			var special = FadingGroup("Special", go.transform, false);
			var fromTo = Build.Ui("FromTo", special.transform);
			var word = Build.Ui("WordBackground", special.transform);
			word.AddComponent<Image>();
			var faith = Build.Ui("GlobalFaith", special.transform);
			faith.AddComponent<Image>();
			return Build.Add<HistoryEventOverview>(go,
				"commandmentValues", Build.Asset<CommandmentValues>("Values/CommandmentValues"),
				"globalFaithValues", Build.Asset<GlobalFaithValues>("Values/GlobalFaithValues"),
				"doctrineUI", DoctrineUI(),
				"rectTransformResizer", go.AddComponent<RectTransformResizer>(),
				"canvasGroupController", group,
				"specialCanvasGroupController", special,
				"titleText", Build.Label("Title", go.transform),
				"timeText", Build.Label("Time", go.transform),
				"singleCommandmentGUI", CommandmentGui("Commandment", special.transform),
				"fromToCommandmentParent", fromTo,
				"fromCommandmentGUI", CommandmentGui("From", fromTo.transform),
				"toCommandmentGUI", CommandmentGui("To", fromTo.transform),
				"centeredImage", Build.Ui("Image", special.transform).AddComponent<Image>(),
				"wordBackground", word,
				"globalFaithBackground", faith,
				"globalFaithMeter", Build.Ui("Meter", faith.transform).AddComponent<Image>(),
				"globalFaithSymbol", Build.Ui("Symbol", faith.transform).AddComponent<Image>());
		}
	}
}

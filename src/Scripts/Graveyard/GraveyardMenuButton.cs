/*
 * Shows one save in the graveyard menu. Set fills the heading, title and statistics from a save
 * header, using format strings taken from the Text components in Awake, and builds the screenshot
 * texture. Pointer enter and exit retarget a 0 to 1 fade value, which Update applies every frame
 * to the fader alphas, the expander height and the delete button's tint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Behaviors.Unscaled;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GraveyardMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Button loadButton;
	public Button deleteButton;
	
	[Space, Tooltip("Format: {0} = button number, {1} = cause of death")]
	public Text heading;
	[Tooltip("Format: {0} = save name")]
	public Text title;
	[Tooltip("Format: {0} = follower count, {1} = city count, {2} = playtime, {3} = cycle count")]
	public Text statistics;
	
	public List<CanvasRenderer> faders;
	public RectTransform expander;
	
	[Space]
	public RawImage screenshot;
	[Space]
	public float fadingTime = .8f;
	[Space] 
	public float expansionMinHeight = 85;
	public float expansionMaxHeight = 120;

	public FileInfo FileInfo { get; private set; }
	public ChroniclerSaveData.Header HeaderData { get; private set; }
	    
	public string TitleFormat { get; private set; }
	public string HeadingFormat { get; private set; }
	public string StatisticsFormat { get; private set; }

	public Behavior<float> Fading { get; private set; }
	public Func<float> Expansion { get; private set; }
	
	public bool ExpandOnPointer { get; set; }
	    
	void Awake()
	{
		ExpandOnPointer = true;
		// The Text contents set in the editor act as templates, so Awake must run before Set or
		// SetHeadingNumber overwrites them.
		TitleFormat = title.text;
		HeadingFormat = heading.text;
		StatisticsFormat = statistics.text;
        
		faders.ForEach((r) => r.SetAlpha(0));
	}
	              
	void OnEnable()
	{
		// Each enable restarts collapsed at a fixed 0, dropping any fade in progress.
		Fading = new Behavior<float>(() => 0f);
		// A sine ease over the fade: at 0.5, sin(π/4) ≈ 0.707 gives 85 + 35 × 0.707 ≈ 109.7 with
		// the default heights.
		Expansion = () => Mathf.Lerp(expansionMinHeight, expansionMaxHeight, Mathf.Sin(Mathf.PI/2 * Fading()));
		
		faders.ForEach((r) => r.SetAlpha(0));
		expander.sizeDelta = new Vector2(expander.sizeDelta.x, expansionMinHeight);
	}
	
	void Update()
	{
		var fade = Fading();
		faders.ForEach((r) => r.SetAlpha(fade));
		expander.sizeDelta = new Vector2(expander.sizeDelta.x, Expansion());

		// The tint is turned off until the fade reaches 1, so the delete button shows no hover
		// colour while it is still fading in.
		deleteButton.transition = fade < 1 ? Selectable.Transition.None : Selectable.Transition.ColorTint;
	}

	void OnDestroy()
	{
		if (screenshot.texture != null)
			Destroy(screenshot.texture);
	}
	      
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (ExpandOnPointer)
			FadeTowards(1);
	}
	              
	public void OnPointerExit(PointerEventData eventData)
	{
		if (ExpandOnPointer)
			FadeTowards(0);
	}
	    
	public void Set(FileInfo info, ChroniclerSaveData.Header data, int number)
	{
		FileInfo = info;
		HeaderData = data;
        
		// The cause text comes from the localization key "DEATHCAUSE_" followed by the upper-cased
		// enum name.
		heading.text    = String.Format(HeadingFormat, number, LocalizationUtility.GetTextValue("DEATHCAUSE_" + data.lastDeath.ToString().ToUpper()));
		title.text      = String.Format(TitleFormat, data.playthrough);
		statistics.text = String.Format(StatisticsFormat, data.followerCount, data.cityCount, System.TimeSpan.FromSeconds(data.secondsPlayed), data.cycleCount);
        
		faders.ForEach((r) => r.SetAlpha(0));

		if (data.screenshot != null)
		{
			// The pixel array is written into a fixed 150×150 texture, which OnDestroy later
			// destroys.
			var screenshotTexture = new Texture2D(150, 150, TextureFormat.RGB24, false);
			screenshotTexture.SetPixels32(data.screenshot);
			screenshotTexture.Apply();
        
			screenshot.texture = screenshotTexture;
		}
	}
    
	public void SetHeadingNumber(int number)
	{
		heading.text = String.Format(HeadingFormat, number);
	}
    
	public void FadeTowards(float value)
	{
		var previous = Fading();
		var next     = value;
		// The duration scales with the distance still to go: with fadingTime 0.8, going from 0.25
		// to 1 takes 0.6 seconds.
		var time     = fadingTime * (next - previous).Abs();
        
		Fading = Behavior.Lerp(previous, next, time);
	}

	static string CauseOfDeathText(CauseOfDeath cause)
	{
		// Fixed English text for each listed cause; any other value gives the error string.
		switch (cause)
		{
			case CauseOfDeath.OldAge:            return "Killed by old age";
			case CauseOfDeath.NoFood:            return "Killed by starvation";
			case CauseOfDeath.KilledByFollower:  return "Killed by followers";
			case CauseOfDeath.KilledByHippo:     return "Killed by hippos";
			case CauseOfDeath.KilledByHyena:     return "Killed by hyenas";
			case CauseOfDeath.KilledByLion:      return "Killed by lions";
			case CauseOfDeath.NotAllowedToEat:   return "Killed by commandment";
			default:                             return "ERROR: cause of death text not defined";
		}
	}
}

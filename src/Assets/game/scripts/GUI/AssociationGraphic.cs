/*
 * Shows one commandment association in the UI: its condition, action and target sprites,
 * following-city count, tooltip, and bless and condemn buttons with their duration meters.
 * SetToAssociation binds an association and builds the sprites once for each new association;
 * after that, Update calls UpdateGraphics every frame to refresh the buttons, meters and removal
 * state. While removal is pending, the child images use the greyed material and the canvas group
 * fades along a curve, and markedForRemoval records which material set is applied. Language
 * changes and rebinding refresh the tooltip, and Highlight marks the main sprites for a set time.
 */
using UnityEngine;
using UnityEngine.UI;
using Smooth.Pools;
using SmartLocalization;
using Smooth.Geometry.Planar;
using System.Collections;
using System.Collections.Generic;

public class AssociationGraphic : MonoBehaviour
{
	#region Fields
	
	/////////////////
	// OUTSPECTOR
	//--------------------------
	
	[SerializeField] private GameObject		foundationParent;
	//-------------------------
	[SerializeField] private Image			conditionBackgroundEmptyAssociated;
	[SerializeField] private Image			conditionBackgroundAssociated;
	[SerializeField] private Image			conditionImageAssociated;
	[SerializeField] private Image			conditionBackgroundEmpty;
	[SerializeField] private Image			conditionBackground;
	[SerializeField] private Image			conditionImage;
	//-----------------------
	[SerializeField] private Image			actionImage;
	//-------------------
	[SerializeField] private Image			targetBackgroundEmptyAssociated;
	[SerializeField] private Image			targetBackgroundAssociated;
	[SerializeField] private Image			targetImageAssociated;
	[SerializeField] private Image			targetBackgroundEmpty;
	[SerializeField] private Image			targetBackground;
	[SerializeField] private Image			targetImage;
	//----------------
	[Space]
	[SerializeField] private Image			unaffectedImage;
	//-----------------------------
	[SerializeField] private AnimationCurve	removalAlphaCurve = Memory.New<AnimationCurve>();
	[Space]
	[SerializeField] private CanvasGroup	canvasGroup;
	//---------------------
	[SerializeField] private Tooltip		tooltip;
	//------------------------------
	[SerializeField] private GameObject		cityIconPrefab;
	//-------------------------------
	[SerializeField] private Text			FollowingCitiesCountText;
	//---------------------------
	public Button							followingCitiesButton;
	//-------------------------
	[SerializeField] private Material		greyedOutMaterial;
	//-------------------
	[Header("Bless & Condemn")]
	[SerializeField] private Button			blessButton;
	[SerializeField] private Button			condemnButton;
	[SerializeField] private GameObject		blessParent;
	[SerializeField] private GameObject		condemnParent;
	[SerializeField] private Image			blessDurationMeter;
	[SerializeField] private Image			condemnDurationMeter;
	
	[Header("Tutorial")]
	public Transform generalFocus;
	public Transform blessFocus;
	public Transform condemnFocus;
	
	
	/////////////////
	// PRIVATE
	//--------------------------
	
	private Material regularMaterial;

	const int						blessCurrencyCost = 2;
	const int						condemnCurrencyCost = 2;
	
	CommandmentAssociation			currentAssociation;
	
	int								lastCityCount;
	/// <summary>
	/// True while the greyed material is applied, so UpdateGraphics swaps materials only when the
	/// removal state changes, not every frame.
	/// </summary>
	bool							markedForRemoval;
	
	#endregion


	#region Properties

	public CommandmentAssociation CurrentAssociation { get { return currentAssociation; } }

	#endregion

	#region Unity methods

	void Awake()
	{
		var images = GetComponentsInChildren<Image>();
		if (images.Length > 0)
		{
			regularMaterial = images[0].material; 
		}
	}

	void Start()
	{
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;

		blessButton.onClick.AddListener(OnBlessButtonClick);
		condemnButton.onClick.AddListener(OnCondemnButtonClick);
	}
	void OnDestroy()
	{
		if (LanguageManager.HasInstance)
		{
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}
	
	/// <summary>
	/// Deactivating the GameObject stops HighlightRoutine before it can clear the highlight, so the
	/// highlight is cleared here.
	/// </summary>
	void OnDisable()
	{
		SetHighlight(false);
	}

	#endregion

	#region Public methods

	public void Hide()
	{
		foundationParent.SetActive(false);
	}

	void Update ()
	{
		UpdateGraphics();
	}

	public void UpdateGraphics()
	{
		if (currentAssociation == null)
			return;

		unaffectedImage.gameObject.SetActive(currentAssociation.isUnaffected());

		bool blessed = currentAssociation.IsBlessed;
		bool condemned = currentAssociation.IsCondemned;
		bool blessedOrCondemned = blessed || condemned;
		bool everBlessedOrCondemned = currentAssociation.HasEverBeenBlessedOrCondemned;

		// Bless and condemn are one-time choices: both buttons stay hidden once either has ever
		// been used.
		blessButton.gameObject.SetActive(!everBlessedOrCondemned);
		condemnButton.gameObject.SetActive(!everBlessedOrCondemned);

		blessParent.SetActive(blessed);
		condemnParent.SetActive(condemned);

		if (blessedOrCondemned)
		{
			if (blessed)
			{
				// The fill is the current duration over the configured total, e.g. 30 of 60 gives
				// a half-full meter.
				blessDurationMeter.fillAmount = (float)currentAssociation.BlessCondemnDuration / (float)Values.commandment.associationBlessDuration;
			}
			else if (condemned)
			{
				condemnDurationMeter.fillAmount = (float)currentAssociation.BlessCondemnDuration / (float)Values.commandment.associationCondemnDuration;
			}
		}

		// Removal of either this association or its whole commandment triggers the greyed, fading
		// look.
		if (currentAssociation.orderedToBeRemoved || currentAssociation.commandment.IsMarkedForRemoval)
		{
			if (!markedForRemoval)
			{
				// The material swap scans all child images, so it runs only on the first frame of
				// removal.
				SetToRemovalGraphics();
			}
			
			SetCanvasGroupAlpha(removalAlphaCurve.Evaluate(Mathf.Clamp(currentAssociation.GetRemovalPercentage, 0.0f, 1.0f)));
		}
		else if (markedForRemoval)
		{
			// Restores the regular materials once removal is no longer pending.
			SetToRemovalGraphics(false);
		}
	}

	public void SetToAssociation(CommandmentAssociation association)
	{
		// An association counts only when it is non-null and has a valid foundation; otherwise the
		// panel and buttons are hidden and the count shows 0.
		bool hasCommandment = association != null && association.foundation.IsValid;
	
		bool associationsAreSame = currentAssociation == association;
	
		bool wasMarkedForRemoval = hasCommandment ? association.orderedToBeRemoved : false;
	
		currentAssociation = association;
		
		foundationParent.SetActive(hasCommandment);
	
		blessButton.gameObject.SetActive(hasCommandment);
		condemnButton.gameObject.SetActive(hasCommandment);
	
		blessParent.SetActive(hasCommandment);
		condemnParent.SetActive(hasCommandment);
	
		// Alpha goes to full unless the new association is already ordered removed; in that case
		// UpdateGraphics sets it from the curve.
		if (!wasMarkedForRemoval)
		{
			SetCanvasGroupAlpha(1.0f);
		}
		
		FollowingCitiesCountText.text = hasCommandment ? currentAssociation.followingCities.Count.ToString() : "0"; 		
	
		UpdateTooltip();
		
		// Sprites are rebuilt only for a valid, different association; rebinding the same one
		// refreshes just the visibility, count and tooltip.
		if (!hasCommandment || associationsAreSame) return;
	
		List<City> followingCities		= currentAssociation.followingCities;
		
		if (lastCityCount != followingCities.Count)
		{
			lastCityCount = followingCities.Count;
		}
		
		CommandmentManager commandManager				= CommandmentManager.GetInstance();
		CommandmentFoundation associatedFoundation	= currentAssociation.commandment.foundation;
		CommandmentFoundation selectedFoundation		= currentAssociation.foundation;
	
		// Condition look
		
		if (associatedFoundation.condition == selectedFoundation.condition)
		{
			conditionBackgroundEmptyAssociated.gameObject.SetActive(false);
			conditionBackgroundEmpty.gameObject.SetActive(true);
			
			conditionImage.sprite = commandManager.GetWordSprite(currentAssociation.foundation.condition); 
		}
		else
		{
			conditionBackgroundEmptyAssociated.gameObject.SetActive(true);
			conditionBackgroundEmpty.gameObject.SetActive(false);
			
			conditionImageAssociated.sprite = commandManager.GetWordSprite(currentAssociation.foundation.condition);
		}
		
		// Action look
		
		actionImage.sprite = commandManager.GetVerbSprite(currentAssociation.foundation.action);
		
		// Target look
		
		if (associatedFoundation.target == selectedFoundation.target)
		{
			targetBackgroundEmptyAssociated.gameObject.SetActive(false);
			targetBackgroundEmpty.gameObject.SetActive(true);
			
			targetImage.sprite = commandManager.GetWordSprite(currentAssociation.foundation.target); 
		}
		else
		{
			targetBackgroundEmptyAssociated.gameObject.SetActive(true);
			targetBackgroundEmpty.gameObject.SetActive(false);
			
			targetImageAssociated.sprite = commandManager.GetWordSprite(currentAssociation.foundation.target);
		}
		
		// Refreshes the buttons, meters and removal state right away instead of waiting for the
		// next Update.
		UpdateGraphics();
	
		// Runs after UpdateGraphics, so the images end up regular with markedForRemoval false; if
		// removal is pending, the next Update greys them again.
		SetToRemovalGraphics(false);
	}

	#endregion

	#region Internal methods
	
	void OnChangeLanguage(LanguageManager mngr)
	{
		UpdateTooltip();
	}

	/// <summary>
	/// Unaffected associations show their condition's unaffected text instead of the commandment
	/// sentence; text is set while the tooltip is showing and _text otherwise.
	/// </summary>
	void UpdateTooltip()
	{
		bool valid = currentAssociation != null;

		tooltip.enabled = valid;

		if (!valid) return;
		
		if (currentAssociation.isUnaffected())
		{
			
			if (tooltip.showing)
			{
				tooltip.text =	CommandmentManager.GetInstance().GetTabletGUI().GetUnaffectedText(currentAssociation.foundation.condition);
			}
			else
			{
				tooltip._text =	CommandmentManager.GetInstance().GetTabletGUI().GetUnaffectedText(currentAssociation.foundation.condition);
			}
		}
		else if (tooltip.showing)
		{
			tooltip.text = CommandmentManager.GetInstance().GetTabletGUI().CreateTextFromCommandment(currentAssociation.foundation, true);
		}
		else
		{
			tooltip._text =	CommandmentManager.GetInstance().GetTabletGUI().CreateTextFromCommandment(currentAssociation.foundation, true);
		}
	}
	
	void OnBlessButtonClick()
	{
		if (currentAssociation != null)
		{
			// The buttons hide only when Bless reports success, so a refused bless leaves both
			// available.
			if (currentAssociation.Bless())
			{
				blessButton.gameObject.SetActive(false);
				condemnButton.gameObject.SetActive(false);
			}
		}
	}
	
	void OnCondemnButtonClick()
	{
		if (currentAssociation != null)
		{
			if (currentAssociation.Condemn())
			{
				blessButton.gameObject.SetActive(false);
				condemnButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clamped again, so callers may pass any value.
	/// </summary>
	public void SetCanvasGroupAlpha(float p_fade)
	{
		canvasGroup.alpha = Mathf.Clamp( p_fade, 0f, 1f );
	}

	/// <summary>
	/// Looks up the active child images on each call and gives all of them the same material.
	/// </summary>
	public void SetToRemovalGraphics(bool doIt = true)
	{
		markedForRemoval = doIt;

		var images	= GetComponentsInChildren<Image>();

		for (int i = 0; i < images.Length; i++)
		{
			images[i].material = doIt ? greyedOutMaterial : regularMaterial;
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels an earlier highlight timer, so a new call restarts the duration;
	/// the cancelled routine never clears the highlight, but the new one does when it ends.
	/// </summary>
	public void Highlight(float duration)
	{
		StopAllCoroutines();
		StartCoroutine(HighlightRoutine(duration));
	}
	IEnumerator HighlightRoutine(float duration)
	{
		SetHighlight(true);
		yield return new WaitForSeconds(duration);
		SetHighlight(false);
	}
	/// <summary>
	/// Does nothing when no ObjectHighlighter instance exists.
	/// </summary>
	void SetHighlight(bool value)
	{
		var h = ObjectHighlighter.GetInstance();
		
		if (h != null)
		{
			h.HighlightObject(conditionBackground.gameObject, value);
			h.HighlightObject(conditionBackgroundAssociated.gameObject, value);
			h.HighlightObject(actionImage.gameObject, value);
			h.HighlightObject(targetBackground.gameObject, value);
			h.HighlightObject(targetBackgroundAssociated.gameObject, value);
		}
	}
	#endregion
}

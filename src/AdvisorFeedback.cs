/*
 * Drives one advisor's clickable figure: the doctrine model and icon, hover outline, notification
 * bubble and speech bubble. Initialize ties it to an AdvisorScreen and an index, and
 * SetDoctrineModel chooses which model is active. Clicks show queued event advice first, then the
 * stored nextAdviceKey once, then a no-advice message, each through the AdvisorScreen. Update
 * counts the minimum visible time, closes advice on a click and toggles the outline under the
 * mouse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvisorFeedback : MonoBehaviour {
	public CanvasGroupController AdvisorSpeechBubbleCGController;
	public Text AdviceText;
	public CanvasGroupController AdvisorSmallBubbleCGController;
	public Image AdvisorSmallBubbleIcon;
	public CanvasGroupController AdvisorNotificationBubbleCGController;

	[SerializeField] private Image DoctrineImage;
	[SerializeField] private string NoAdviceKey = "ADVISORS_TEXT_NOADVICE";
	[System.NonSerialized] 
	private bool hasAdvice = false;

	[System.NonSerialized] 
	public bool showingAdvice = false;

	private bool hasShownAdvice = false;
	private DoctrineType currentDoctrine = DoctrineType.Undefined;
	private bool highlighted = false;
	private float minVisibleTime = 0.2f;
	/// <summary>
	/// These three lists are parallel: the model, doctrine and sprite at one index belong together,
	/// and lookups go through DoctrineModelMatches.IndexOf.
	/// </summary>
	[SerializeField] List<GameObject> DoctrineModels;
	[SerializeField] List<DoctrineType> DoctrineModelMatches;
	[SerializeField] List<Sprite> DoctrineSprites;


	[SerializeField] RectTransform clickableRectTransform;
	[SerializeField] AdvisorCameraEvents cameraEvents;
	[SerializeField] float hoverOutlineWidth;

	private AdvisorScreen aScreen;

	[System.NonSerialized]
	public AdvisorAnimation advisorAnim;

	private int AdvisorIndex = 0;
	[System.NonSerialized]
	public float visibleTimer = 0f;

	public MinMaxFloat reactionAnimationMinMaxDelay;


	private int currentEventAdvice = 0;
	public List<AdviceEvents.Advice> eventAdvices = new List<AdviceEvents.Advice>();

	/// <summary>
	/// The instance whose SetDoctrineModel last received a defined doctrine.
	/// </summary>
	public static AdvisorFeedback latest { get; private set; }

	[Header("Tutorial")]
	public Transform focusTarget;
	public Transform speechBubbleTarget;
	public string nextAdviceKey = string.Empty;
	AdviceHolder.AdviceTopic nextAdviceTopic = new AdviceHolder.AdviceTopic();
	public float fadeTime = 0.3f;

	public bool HasAdvice { 
		get {
			return hasAdvice;
		}
		// Shows the notification bubble with a fade or hides it at once, then refreshes the screen
		// button, so aScreen must already be assigned.
		set { 
			hasAdvice = value;
			if(hasAdvice) {
				AdvisorNotificationBubbleCGController.Show(fadeTime);
			} else {
				AdvisorNotificationBubbleCGController.Hide(0f);
			}
			aScreen.UpdateAdvisorScreenButton();
		}
	}

	public void Initialize(int index, AdvisorScreen advisorScreen, AdvisorManager.Advisor advisor) {
		AdvisorIndex = index;
		visibleTimer = 0;
		aScreen = advisorScreen;
		if(AdvisorSpeechBubbleCGController.IsShown) {
			AdvisorSpeechBubbleCGController.Hide(0f);
		}
		if(AdvisorSmallBubbleCGController.IsShown) {
			AdvisorSmallBubbleCGController.Hide(0f);
		}
		
		// Runs after aScreen is set, because the setter uses it.
		HasAdvice = false;
		DoctrineImage.enabled = false;
		SetOutlineWidth(0f);
		// The animation component must exist before SetDoctrineModel, which hands it the active
		// model's Animator.
		advisorAnim = gameObject.AddComponent<AdvisorAnimation>();
		advisorAnim.Init(reactionAnimationMinMaxDelay);

		if(advisor.Doctrine != DoctrineType.Undefined) {
			SetDoctrineModel(advisor.Doctrine);
			nextAdviceKey = advisor.nextAdviceKey;
			if(nextAdviceKey.Length > 0) {
				HasAdvice = true;
				UpdateOutline(false);
			}
		}
	}

	/// <summary>
	/// Clicks are ignored while the camera moves, with no doctrine, or while the speech bubble is
	/// shown or fading.
	/// </summary>
	public void OnClick() {
		if(cameraEvents.IsTransitioning) return;
		if(currentDoctrine == DoctrineType.Undefined) return;
		if(AdvisorSpeechBubbleCGController.IsShown) return;
		if(AdvisorSpeechBubbleCGController.IsFadeActive) return;
		if(currentEventAdvice < eventAdvices.Count) {
			aScreen.DisplayEventAdvice(AdvisorIndex, eventAdvices[currentEventAdvice].advice);
			currentEventAdvice++;
		}
		else if(nextAdviceKey.Length > 0 && !hasShownAdvice) {
			aScreen.DisplayAdvice(AdvisorIndex, LocalizationUtility.GetTextValue(nextAdviceKey), nextAdviceTopic);
			hasShownAdvice = true;
			if(currentEventAdvice >= eventAdvices.Count - 1)
				HideNotificationBubbles(0f);
		} else {
			aScreen.DisplayNoAdviceMessage(AdvisorIndex, LocalizationUtility.GetTextValue(NoAdviceKey));
			HideNotificationBubbles(0f);
		}
	}

	public void Update() {
		if(showingAdvice) {
			// Unscaled time keeps counting when the time scale is zero; clicks in the first 0.2
			// seconds are ignored so the opening click does not close the bubble.
			if(visibleTimer < minVisibleTime)
				visibleTimer += Time.unscaledDeltaTime;
			else if(Input.GetMouseButtonDown(0))
				aScreen.HideAdvice(-1);
		} else if(hasAdvice && nextAdviceKey.Length == 0) {
			HasAdvice = false;
		}

		if(RectTransformUtility.RectangleContainsScreenPoint(clickableRectTransform, Input.mousePosition) && !showingAdvice) {
			UpdateOutline(true);
		} else {
			UpdateOutline(false);
		}
	}

	public void UpdateOutline(bool enable) {
		// The highlighted flag means materials are written only when the hover state changes, not
		// every frame.
		if(!highlighted && !showingAdvice && enable && !cameraEvents.IsTransitioning) {
			highlighted = true;
			SetOutlineWidth(hoverOutlineWidth);
		} else if(!enable && highlighted) {
			SetOutlineWidth(0f);
			highlighted = false;
		}
	}

	public void SetDoctrineModel(DoctrineType doctrine) {
		currentEventAdvice = 0;
		eventAdvices.Clear();
		DoctrineImage.enabled = doctrine == DoctrineType.Undefined ? false : true;
		// A different doctrine discards the stored key; setting the same doctrine again keeps it.
		if(doctrine != currentDoctrine) nextAdviceKey = string.Empty;
		currentDoctrine = doctrine;
		for(int i = 0; i < DoctrineModelMatches.Count; i++) {
			DoctrineModels[i].SetActive(DoctrineModelMatches[i] == doctrine);
			if(DoctrineModelMatches[i] == doctrine) {
				advisorAnim.SetAnimator(DoctrineModels[i].GetComponent<Animator>());
				advisorAnim.DesyncIdleInstant();
			}
		}
		if(doctrine != DoctrineType.Undefined) {
			// A defined doctrine missing from DoctrineModelMatches gives IndexOf -1, and these
			// indexers throw.
			DoctrineModels[DoctrineModelMatches.IndexOf(doctrine)].SetActive(true);
			DoctrineImage.sprite = DoctrineSprites[DoctrineModelMatches.IndexOf(doctrine)];
			string doctrineKey = "GENERAL_DOCTRINE_" + doctrine.ToString().ToUpper();
			DoctrineImage.GetComponent<LocalizedTooltip>().SetKey(doctrineKey);
			

			latest = this;
			TutorialFlags.Set(TutorialFlags.Flag.AdvisorsShown);
		}
		SetOutlineWidth(0f);
	}

	/// <summary>
	/// Renderer.material gives each renderer its own material instance, so the outline changes only
	/// this model; if the doctrine has no listed model, the first active model is used.
	/// </summary>
	private void SetOutlineWidth(float width) {
		if(currentDoctrine != DoctrineType.Undefined) {
			List<Renderer> meshes = new List<Renderer>();
			if(DoctrineModelMatches.Contains(currentDoctrine)) {
				meshes = new List<Renderer>(DoctrineModels[DoctrineModelMatches.IndexOf(currentDoctrine)].GetComponentsInChildren<Renderer>());
			} else {
				for(int i = 0; i < DoctrineModels.Count; i++) {
					if(DoctrineModels[i].activeSelf) {
						meshes = new List<Renderer>(DoctrineModels[i].GetComponentsInChildren<Renderer>());
						break;
					}
				}
			}
			for(int i = 0; i < meshes.Count; i++) {
				meshes[i].material.SetFloat("_OutlineWidth", width);
			}
		}
	}

	public void HideAdvice() {
		if(AdvisorSpeechBubbleCGController.IsShown) {
			AdvisorSpeechBubbleCGController.Hide(fadeTime);
		}
	}

	public void ClearAdvice() {
		// Advice not yet shown only has its bubble hidden and keeps its key for a later click.
		if(!hasShownAdvice)
		{
			HideAdvice();
			return;
		}
		nextAdviceKey = string.Empty;
		nextAdviceTopic = new AdviceHolder.AdviceTopic();
		AdviceText.text = string.Empty;
		if(AdvisorSpeechBubbleCGController.IsShown) {
			AdvisorSpeechBubbleCGController.Hide(fadeTime);
		}
	}

	public void HideNotificationBubbles(float fadetime) {
		if(AdvisorNotificationBubbleCGController.IsShown) {
			AdvisorNotificationBubbleCGController.Hide(fadetime);
		}
		if(AdvisorSmallBubbleCGController.IsShown) {
			AdvisorSmallBubbleCGController.Hide(fadetime);
		}
	}
}

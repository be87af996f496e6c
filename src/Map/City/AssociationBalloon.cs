/*
 * Shows a world-space speech balloon with the condition, action and target icons of a commandment,
 * and highlights the slots that an association replaces. Show fills a single balloon instance
 * through SetAssociation and fades it in; Hide fades it out and then deactivates the object. In
 * each LateUpdate the balloon faces the camera, sorts itself by distance, repositions itself in
 * city-leader mode, and fades in while the feedback layer reports it visible; otherwise it fades
 * out. Only one fade coroutine runs at a time, and isFading records whether one is running. Init
 * must run first, because SetSprites needs cmdManager and leader positioning needs the camera
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("Feedback/Association Balloon")]
public class AssociationBalloon : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab = null;
    [SerializeField]
    private FeedbackLayer feedbackLayer = null;
    [SerializeField]
    private float fadeDuration = 0;

    [Header("Backgrounds")]
    [SerializeField]
    private Sprite generateBackground = null;
    [SerializeField]
    private Sprite declareBackground = null;
    /// <summary>
    /// Cached from Camera.main in Awake and used for visibility, sorting and facing.
    /// </summary>
    private new Camera camera;

    private Coroutine fadeRoutine;
    /// <summary>
    /// True only while FadeRunner is running. ShowPost and LateUpdate check it so they do not
    /// restart or fight a fade that is already in progress.
    /// </summary>
    private bool isFading = false;

    private CommandmentManager cmdManager = null;


    [SerializeField]
    private bool isCityLeader = false;
    [SerializeField]
    private float offsetTowardsCamera = 0;
    /// <summary>
    /// In leader mode Init overwrites this with the starting local position; LateUpdate then
    /// recomputes its y every frame.
    /// </summary>
    [SerializeField]
    private Vector3 localpos = new Vector3();
    private Vector3 setPos = new Vector3();
    [SerializeField]
    private float leaderMaxLocalHeight = 0;
    [SerializeField]
    private float leaderMinLocalHeight = 0;
    /// <summary>
    /// Filled from the camera controller in Init, only in leader mode, and used to map the camera
    /// height to a 0–1 range.
    /// </summary>
    float maxCameraHeight, minCameraHeight;
    private Transform cameraTransform;

    [SerializeField]
    private float scale = 1;
    /// <summary>
    /// Balloon instances spawned under this transform. SetAssociation keeps exactly one.
    /// </summary>
    private List<AssociationBalloonInstance> instances = new List<AssociationBalloonInstance>();

    public void Init(CommandmentManager cmdManager)
    {
        this.cmdManager = cmdManager;
        // Only the leader variant needs camera data. Without Init, the leader branch in LateUpdate
        // has no cameraTransform.
        if (isCityLeader)
        {
            localpos = transform.localPosition;
            var cameraController = Camera.main.GetComponent<CameraController>();
            cameraTransform = cameraController.transform;
            maxCameraHeight = cameraController.maxFocusPointDistance;
            minCameraHeight = cameraController.minGroundDistance;
        }
    }

    public void Show(CommandmentFoundation p_original, CommandmentFoundation p_association, bool isDeclaration)
    {
        SetAssociation(p_original, p_association, isDeclaration);
        ShowPost();
    }

    private void ShowPost()
    {
        // If the balloon is already shown, a running fade (possibly Hide's fade-out) is turned
        // back toward full opacity. An idle balloon is left as it is.
        if(gameObject.activeSelf) //if it's already active and running, don't bother
        {
            if(isFading)
            {
                CrossFadeAlpha(1, fadeDuration, true);
            }
            return;
        }
        gameObject.SetActive(true);
        // The balloon starts transparent and fades in at once only when visible. Otherwise
        // LateUpdate fades it in when it becomes visible.
        SetAlpha(0);
        if(feedbackLayer.IsVisible(camera, transform))
        {
            CrossFadeAlpha(1, fadeDuration, true);
        }
    }

    public void Hide()
    {
        if(!gameObject.activeSelf) //if it's already not active don't bother
        {
            return;
        }
        // Deactivation waits for the fade-out callback. If a later fade stops this coroutine, the
        // callback is dropped and the object stays active. If alpha is already 0, the callback
        // runs immediately.
        CrossFadeAlpha(0, fadeDuration, true, () =>
        {
            gameObject.SetActive(false);
        });
    }

    ///<summary>
    ///Use to display associations for multiple city or one city.
    ///<param name="p_association"> Set null to disable to association display </param> 
    ///</summary>
    public void SetAssociation(CommandmentFoundation p_original, CommandmentFoundation p_association, bool isDeclaration)
    {
        // Always one instance; any extra instances are destroyed.
        SetInstanceCount(1);

        SetSprites(0, p_original, p_association, isDeclaration);
        var infoPanel = InformationPanel.instance;
        var follower = Values.follower;
        // The information panel entry depends on whether this is a declaration, and declarations
        // also open the "BlessCondemn" entry.
        infoPanel.Open(isDeclaration ? follower.SpeechBalloonsWritingAssociation : follower.SpeechBalloonsAssociationProposal);
        if (isDeclaration)
        {
            infoPanel.Open("BlessCondemn");
        }
    }

    private void SetSprites(int instanceIndex, CommandmentFoundation original, CommandmentFoundation association, bool isDeclaration)
    {
        // An invalid original leaves the instance's sprites and enabled states unchanged.
        if(!original.IsValid)
        {
            return;
        }

        AssociationBalloonInstance instance = instances[instanceIndex];

        SpriteRenderer background = instance.background;
        SpriteRenderer conditionBackground = instance.conditionBackground;
        SpriteRenderer condition = instance.condition;
        SpriteRenderer actionBackground = instance.actionBackground;
        SpriteRenderer action = instance.action;
        SpriteRenderer targetBackground = instance.targetBackground;
        SpriteRenderer target = instance.target;

        // The action slot always uses the original's verb. Only the condition and target slots can
        // show an association word on the association background.
        background.sprite = isDeclaration ? declareBackground : generateBackground;

        condition.enabled = true;
        conditionBackground.enabled = true;
        action.enabled = true;
        actionBackground.enabled = true;
        target.enabled = true;
        targetBackground.enabled = true;
        // A slot switches to the association only when the association is valid and differs in
        // that slot. For example, original condition A and target B with association condition C
        // and target B shows C on the association background and B on the plain word background.
        var hasConditionAssociation = (association != null && association.IsValid && (association.condition != original.condition));
        var hasTargetAssociation = (association != null && association.IsValid && (association.target != original.target));
        conditionBackground.sprite = hasConditionAssociation ? Values.commandment.associationBackgroundSprite : Values.commandment.wordBackgroundSprite;
        condition.sprite = hasConditionAssociation ? cmdManager.GetWordSprite(association.condition) : cmdManager.GetWordSprite(original.condition);
        action.sprite = cmdManager.GetVerbSprite(original.action);
        targetBackground.sprite = hasTargetAssociation ? Values.commandment.associationBackgroundSprite : Values.commandment.wordBackgroundSprite;
        target.sprite = hasTargetAssociation ? cmdManager.GetWordSprite(association.target) : cmdManager.GetWordSprite(original.target);
    }

    /// <summary>
    /// Hides the six slot renderers but leaves the balloon background as it is.
    /// </summary>
    private void DisableBalloonObjects(AssociationBalloonInstance balloon)
    {
        balloon.condition.enabled = false;
        balloon.conditionBackground.enabled = false;
        balloon.actionBackground.enabled = false;
        balloon.action.enabled = false;
        balloon.targetBackground.enabled = false;
        balloon.target.enabled = false;
    }

    private void SetInstanceCount(int count)
    {
        // A positive delta spawns instances and a negative delta destroys them from the end of the
        // list. For example, asking for 1 with 3 present gives delta -2, which removes index 2 and
        // then index 1.
        int delta = count - instances.Count;

        while(delta > 0)
        {
            delta--;
            AssociationBalloonInstance instance = PrefabHelper.Spawn<AssociationBalloonInstance>(prefab, transform);
            int instanceIndex = instances.Count;
            instance.transform.localPosition = Vector3.zero;
            // Scale is applied on x and y only; z stays 1.
            instance.transform.localScale = new Vector3(scale, scale, 1);
            instances.Add(instance);
        }

        while(delta < 0)
        {
            delta++;
            int instanceToRemove = instances.Count - 1;
            Destroy(instances[instanceToRemove].gameObject);
            instances.RemoveAt(instanceToRemove);
        }
    }

    /// <summary>
    /// Even indices sit at x 0 and odd indices at -3.13·scale, and y rises by 1.08·scale per index.
    /// For example, index 3 with scale 1 gives (-3.13, 3.24, 0).
    /// </summary>
    private Vector3 GetPosition(int index)
    {
        return new Vector3(
            (index & 1) == 0 ? 0 : -3.13f * scale,
            (index / 2f) * 2.16f * scale,
            0);
    }

    /// <summary>
    /// Odd indices are mirrored horizontally to match their left-shifted position.
    /// </summary>
    private Vector3 GetScale(int index)
    {
        return new Vector3(
            ((index & 1) == 0) ? 1 : -1,
            1,
            1);
    }

    private void SetAlpha(float alpha)
    {
        // A white tint keeps the sprites' own colours and changes only their opacity.
        Color color = new Color(1, 1, 1, alpha);
        int instanceCount = instances.Count;

        for(int i = 0; i < instanceCount; i++)
        {
            AssociationBalloonInstance instance = instances[i];
            instance.background.color = color;
            instance.conditionBackground.color = color;
            instance.condition.color = color;
            instance.actionBackground.color = color;
            instance.action.color = color;
            instance.targetBackground.color = color;
            instance.target.color = color;
        }
    }

    private void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale, OnFadeDone onFadeDone = null)
    {
        // Stopping the previous fade skips its completion callback.
        if(fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            isFading = false;
        }
        // The fade starts from the first instance's current alpha, so an interrupted fade
        // continues from where it stopped. With no instances it starts from 0.
        float fromAlpha = (instances.Count > 0) ? instances[0].background.color.a : 0;

        // When the target alpha is already reached, no coroutine starts, but the callback still
        // runs at once.
        if(!Mathf.Approximately(fromAlpha, alpha))
        {
            fadeRoutine = StartCoroutine(FadeRunner(fromAlpha, alpha, duration, ignoreTimeScale, onFadeDone));
        }
        else if(onFadeDone != null)
        {
            onFadeDone();
        }
    }

    private IEnumerator FadeRunner(float fromAlpha, float toAlpha, float duration, bool ignoreTimeScale, OnFadeDone onFadeDone)
    {
        isFading = true;
        float time = 0;

        // Each step waits a frame before advancing. Mathf.Lerp clamps t, so the last step lands on
        // toAlpha even when time overshoots duration.
        while(time < duration)
        {
            yield return null;
            time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, time / duration));
        }

        if(onFadeDone != null)
        {
            onFadeDone();
        }
        isFading = false;
    }

    private void Awake()
    {
        camera = Camera.main;
        // The balloon starts hidden until Show activates it.
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if(feedbackLayer.IsVisible(camera, transform))
        {
            Vector3 camDirection = camera.transform.position - transform.position;
            float cameraDistanceSqr = camDirection.sqrMagnitude;
            // The squared camera distance is scaled and negated, so farther balloons get lower
            // sorting orders and draw behind nearer ones. For example, 25.5 becomes -2550.
            int sortOrder = Mathf.FloorToInt(cameraDistanceSqr * 100) * -1;
            int instanceCount = instances.Count;
            for(int i = 0; i < instanceCount; i++)
            {
                if (isCityLeader)
                {
                    // In leader mode each instance, including the first, is raised 3 orders above
                    // the previous base.
                    sortOrder += 3;
                }
                AssociationBalloonInstance instance = instances[i];
                instance.background.sortingOrder = sortOrder;
                // Within an instance, slot backgrounds sit 2 orders above the balloon background
                // and icons sit 3 above it, so icons always draw on top.
                instance.conditionBackground.sortingOrder = sortOrder + 2;
                instance.condition.sortingOrder = sortOrder + 3;
                instance.actionBackground.sortingOrder = sortOrder + 2;
                instance.action.sortingOrder = sortOrder + 3;
                instance.targetBackground.sortingOrder = sortOrder + 2;
                instance.target.sortingOrder = sortOrder + 3;
            }

            // Copying the camera's rotation keeps the balloon facing the view.
            transform.rotation = camera.transform.rotation;

            if (isCityLeader)
            {
                // distancePercent is 0 at the minimum camera height and 1 at the maximum. For
                // example, min 10, max 50 and camera y 30 give 0.5. It is then scaled by the
                // upward part of the direction to the camera, pushed toward the camera by
                // offsetTowardsCamera, and clamped to the leader height range.
                float distancePercent = (cameraTransform.position.y - minCameraHeight) / (maxCameraHeight - minCameraHeight);
                localpos.y = leaderMinLocalHeight + ((leaderMaxLocalHeight - leaderMinLocalHeight) * distancePercent * camDirection.normalized.y);
                setPos = localpos + (camDirection.normalized * offsetTowardsCamera);
                setPos.y = Mathf.Clamp(setPos.y, leaderMinLocalHeight, leaderMaxLocalHeight);
                transform.localPosition = setPos;
            }

            // A fade that is already running, such as Hide's fade-out, is not replaced here. If
            // alpha is already 1, CrossFadeAlpha starts nothing.
            if(!isFading)
            {
                CrossFadeAlpha(1, fadeDuration, true);
            }
        }
        else if(!isFading)
        {
            CrossFadeAlpha(0, fadeDuration, true);
        }
    }

    private delegate void OnFadeDone();
}

/*
 * Shows a floating world-space icon that rises, turns toward the main camera, fades in, holds,
 * then fades out. Show picks the sprites, places the object above its parent or at its own
 * position, and starts Appear, which chains into Disappear. IsTweening is true from Show until the
 * fade-out ends. The destroy flag decides whether the object is destroyed at the end, or when
 * disabled, or just hidden again for reuse. All timing uses unscaled time, so the effect keeps
 * running when Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TweenedNotification : MonoBehaviour {

    /// <summary>
    /// Cached once in Awake, so a camera tagged MainCamera must exist when this object wakes.
    /// </summary>
    private Camera camera;

    public bool IsTweening { get; private set; }

    [Tooltip("Add Images, text or other UI elements under the canvas group in the hierarchy.")]
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Image prefixImage;
    [SerializeField]
    private Image image;
    /// <summary>
    /// Alpha change per unscaled second; with 2, the fade in and the fade out each take about half
    /// a second.
    /// </summary>
    [SerializeField]
    private float alphaFadeSpeed;
    [SerializeField]
    private float upwardsVelocity;

    [Tooltip("How much higher from the spawn position that the Image should start.")]
    [SerializeField]
    private float startHeightOffset;

    [SerializeField]
    private Sprite[] prefixIcons;
    [SerializeField]
    private Sprite[] notificationTypeIcons;

    /// <summary>
    /// Set from Show's destroyAfter and read both at the end of Disappear and in OnDisable.
    /// </summary>
    private bool destroy;

    private void Awake() {
        camera = Camera.main;
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// Disabling stops this object's coroutines, so Disappear may never reach its own destroy step;
    /// this handler either destroys the object or resets alpha so it stays invisible until the next
    /// Show.
    /// </summary>
    private void OnDisable() {

        if (destroy) {
            Destroy(gameObject);
        } else {
            canvasGroup.alpha = 0;
        }
    }

    public void Show(NotificationType notificationType, Prefix prefix, bool destroyAfter = false) {
        SetGraphics(notificationType, prefix);
        canvasGroup.alpha = 0;
        // Starting from the parent's position each time keeps earlier upward drift from adding up.
        // An object without a parent starts from wherever the last tween left it.
        Vector3 startPosition = (transform.parent != null) ? transform.parent.position : transform.position; 
        transform.position = new Vector3(startPosition.x, startPosition.y + startHeightOffset, startPosition.z);

        IsTweening = true;
        destroy = destroyAfter;
        StartCoroutine(Appear());
    }

    /// <summary>
    /// Raises alpha until it reaches 1, then holds for 0.3 unscaled seconds. The object keeps
    /// rising and turning every frame in both phases.
    /// </summary>
    private IEnumerator Appear() {

        // Increase our opacity 
        float fullAlphaTimer = 0f;
        while (canvasGroup.alpha < 1f) {
            canvasGroup.alpha += Time.unscaledDeltaTime * alphaFadeSpeed;
            UpdateTransform();
            yield return null;
        }

        // Stay at full opacity for a moment
        while (fullAlphaTimer < 0.3f) {
            fullAlphaTimer += Time.unscaledDeltaTime;
            UpdateTransform();
            yield return null;
        }

        // Fade-out runs as a separate coroutine, so IsTweening stays true across both phases.
        StartCoroutine(Disappear());
    }

    private IEnumerator Disappear() {
        // Decrease our opacity 
        while (canvasGroup.alpha > 0f) {
            canvasGroup.alpha -= Time.unscaledDeltaTime * alphaFadeSpeed;
            UpdateTransform();
            yield return null;
        }

        // The only place IsTweening becomes false, so a tween stopped early by disabling leaves it
        // true.
        IsTweening = false;

        if (destroy) {
            Destroy(gameObject);
        }
    }

    private void UpdateTransform() {
        // Rise speed is in world units per unscaled second.
        transform.position += Vector3.up * upwardsVelocity * Time.unscaledDeltaTime;
        transform.LookAt(camera.transform);
        // LookAt points +Z at the camera. Taking only its yaw plus 180 degrees turns the object
        // away from the camera and keeps it upright, which is how world-space UI faces a viewer.
        transform.eulerAngles = Vector3.up * (transform.eulerAngles.y + 180);
    }

    /// <summary>
    /// The prefixIcons array must hold Add at index 0 and Subtrakt at index 1. The
    /// notificationTypeIcons array must hold Metal, Food, Gems, Gold, Obsidian and Expertise at
    /// indices 0 to 5.
    /// </summary>
    private void SetGraphics(NotificationType notificationType, Prefix prefix) {
        Sprite prefixSprite = null;

        switch (prefix) {
            case Prefix.Add:
                prefixSprite = prefixIcons[0];
                break;

            case Prefix.Subtrakt:
                prefixSprite = prefixIcons[1];
                break;
        }

        // Any other prefix value leaves prefixSprite null and hides the prefix image.
        if (prefixSprite != null) {
            prefixImage.gameObject.SetActive(true);
            prefixImage.sprite = prefixSprite;
        } else {
            prefixImage.gameObject.SetActive(false);
        }

        Sprite notificationTypeSprite = null;

        switch (notificationType) {
            case NotificationType.Metal:
                notificationTypeSprite = notificationTypeIcons[0];
                break;
            case NotificationType.Food:
                notificationTypeSprite = notificationTypeIcons[1];
                break;
            case NotificationType.Gems:
                notificationTypeSprite = notificationTypeIcons[2];
                break;
            case NotificationType.Gold:
                notificationTypeSprite = notificationTypeIcons[3];
                break;
            case NotificationType.Obsidian:
                notificationTypeSprite = notificationTypeIcons[4];
                break;
            case NotificationType.Expertise:
                notificationTypeSprite = notificationTypeIcons[5];
                break;
        }

        // For a type with no case, the main image keeps its previous sprite and active state.
        if (notificationTypeSprite != null) {
            image.gameObject.SetActive(true);
            image.sprite = notificationTypeSprite;
        }
    }
}

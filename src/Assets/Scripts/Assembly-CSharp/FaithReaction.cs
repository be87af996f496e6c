/*
 * Shows a short-lived floating icon for how a city's faith reacts: a trend arrow picked from the
 * like state, or an unaffected sprite, plus an optional doctrine image. Init must run first, since
 * it creates lifeTimer and the doctrine array that Update and SetGraphics use. Update fades the
 * icon in over the fixed fadeInTimer, keeps it for the given lifetime, fades it out over
 * fadeOutTime and then destroys it. The icon drifts upward the whole time on unscaled time, so it
 * still moves while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
public class FaithReaction : MonoBehaviour
{

    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] Image background;
    [SerializeField] Image faithSymbol;
    [SerializeField] Image faithChangeImage;
    [SerializeField] Sprite upTrendSprite;
    [SerializeField] Sprite neutralTrendSprite;
    [SerializeField] Sprite downTrendSprite;
    [SerializeField] Sprite unaffectedSprite;

    [Header("Transform adjustments")]
    [SerializeField] float widthOnlyUnaffected;
    [SerializeField] float widthWithoutDoctrine;
    
    [Header("DoctrineImages")]
    [SerializeField] Image hegemonyImage;
    [SerializeField] Image profiteersImage;
    [SerializeField] Image unitedImage;
    [SerializeField] Image maintainersImage;
    [SerializeField] Image flexibleImage;
    [SerializeField] Image preserversImage;

    /// <summary>
    /// The order must match the DoctrineType values, which ShowDoctrineImageByType uses as indices.
    /// </summary>
    Image[] doctrineImages; 

    Timer fadeInTimer = new Timer(1);
    bool fadeInOver = false;

    Timer lifeTimer;
    bool lifeOver = false;
    float upwardVelocity;
    float fadeOutTime;


    public void Init(float p_lifeTime, float p_fadeOutTime, float p_upwardVelocity, CityFaith.CommandmentLikeState p_likeState, bool p_unaffected, DoctrineType p_doctrineType)
    {
        lifeTimer = new Timer(p_lifeTime);
        fadeOutTime = p_fadeOutTime;
        upwardVelocity = p_upwardVelocity;

        // Starts transparent so nothing shows at full alpha before the first fade-in step.
        canvasGroup.alpha = 0;
        doctrineImages = new Image[]{hegemonyImage, profiteersImage, unitedImage, maintainersImage, flexibleImage, preserversImage};
        SetGraphics(p_likeState, p_unaffected, p_doctrineType);
    }

    void SetGraphics(CityFaith.CommandmentLikeState p_likeState, bool p_unaffected, DoctrineType p_doctrineType)
    {
        HideAllDoctrineImages();
        // The faith symbol is hidden only for an unaffected city.
        faithSymbol.enabled = !p_unaffected;

        if (p_unaffected)
        {
            faithChangeImage.sprite = unaffectedSprite;

            RectTransform rect = transform as RectTransform;
            // Only the width changes; the height is kept from the current rect.
            rect.sizeDelta = new Vector2(widthOnlyUnaffected, rect.sizeDelta.y);
        }
        else
        {
            switch (p_likeState)
            {
                case CityFaith.CommandmentLikeState.Popular:
                case CityFaith.CommandmentLikeState.Liked:
                    faithChangeImage.sprite = upTrendSprite;
                    break;
                case CityFaith.CommandmentLikeState.Disliked:
                case CityFaith.CommandmentLikeState.Unpopular:
                    faithChangeImage.sprite = downTrendSprite;
                    break;
                case CityFaith.CommandmentLikeState.Neutral:
                    faithChangeImage.sprite = neutralTrendSprite;
                    break;
                default:
                    break;
            }
            // Without a doctrine the rect narrows to widthWithoutDoctrine instead of showing an
            // image.
            if (p_doctrineType == DoctrineType.Undefined)
            {
                RectTransform rect = transform as RectTransform;
                rect.sizeDelta = new Vector2(widthWithoutDoctrine, rect.sizeDelta.y);
            }
            else
            {
                ShowDoctrineImageByType(p_doctrineType);
            }
        }
    }

    void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        // Fade-in and lifetime run at the same time, so the fade-in counts toward the lifetime.
        if (fadeInTimer.AddTime(deltaTime))
        {
            fadeInOver = true;
            canvasGroup.alpha = 1;
        }
        if (!fadeInOver)
        {
            canvasGroup.alpha = fadeInTimer.GetPercentDone();
        }

        if (lifeTimer.AddTime(deltaTime))
        {
            if (lifeOver)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                // The same timer is reused for the fade-out: its delay becomes fadeOutTime and it
                // restarts, so its next expiry destroys the object.
                lifeOver = true;
                lifeTimer.delay = fadeOutTime;
                lifeTimer.Reset();
            }
        }
        if (lifeOver)
        {
            // Written after the fade-in alpha, so if the lifetime ends before the fade-in does,
            // the fade-out value wins.
            canvasGroup.alpha = 1 - lifeTimer.GetPercentDone();
        }

        // Velocity is per second: at 30 and 60 frames a second, the icon rises 0.5 units each
        // frame.
        transform.localPosition += new Vector3(0, upwardVelocity * deltaTime);
    }

    void HideAllDoctrineImages()
    {
        for (int i = 0; i < doctrineImages.Length; i++)
        {
            doctrineImages[i].gameObject.SetActive(false);
        }
    }

    void ShowDoctrineImageByType(DoctrineType p_doctrineType)
    {
        // Count and Undefined are skipped, which leaves all doctrine images hidden.
        if (p_doctrineType != DoctrineType.Count && p_doctrineType != DoctrineType.Undefined)
        {
            doctrineImages[(int)p_doctrineType].gameObject.SetActive(true);
        }
    }

}

/*
 * One word cell in the word tree. Initialize sets its word, the shared hover panel and the icon
 * looked up from Values.commandment.wordSprites. Pointer enter and exit are forwarded to the hover
 * panel, so Initialize must run before any hover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WordTreeItemUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image backgroundImage;
    public Image icon;
    public Image lockImage;
    public Word word;

    WordTreeHoverTextUI hoverText;

    public bool Locked
    {
        // Reads the lock icon's own active flag, which SetAlpha sets.
        get { return lockImage.gameObject.activeSelf; }
    }

    public void Initialize(Word word, WordTreeHoverTextUI wordTreeHoverTextUI)
    {
        this.word = word;

        hoverText = wordTreeHoverTextUI;

        // The icon is the first sprite pair whose word matches.
        CommandmentValues.WordSpritePair wordSprite = Values.commandment.wordSprites.Find(kvp => kvp.word == word);
        icon.sprite = wordSprite.sprite;
    }

    public void SetAlpha(float alpha, bool isBlocked)
    {
        Color iconColor = icon.color;
        iconColor.a = alpha;
        icon.color = iconColor;
        Color bgColor = backgroundImage.color;
        bgColor.a = alpha;
        backgroundImage.color = bgColor;
        // The lock shows only when alpha is below 1 and the word is not blocked. For example,
        // alpha 0.5 shows it unless isBlocked is true, and alpha 1 always hides it.
        if(isBlocked != true && alpha < 1)
        {
            lockImage.gameObject.SetActive(true);
        }
        else
        {
            lockImage.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hoverText.OnHoverEnter(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hoverText.OnHoverExit();
    }
}

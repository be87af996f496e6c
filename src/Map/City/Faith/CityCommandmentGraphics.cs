/*
 * Drives a city's commandment icons: one or two like or dislike symbols for the city's opinion, an
 * optional unaffected marker, and bless or condemn markers for an association. Popular and
 * Unpopular show a second symbol matching the first; the other states show only the first symbol.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityCommandmentGraphics : MonoBehaviour
{
    [SerializeField]
    private Image firstSymbol = null;
    [SerializeField]
    private Image secondSymbol = null;
    [SerializeField]
    private Image unaffectedSymbol = null;

    [SerializeField]
    private Sprite likeImage = null;
    [SerializeField]
    private Sprite neutralImage = null;
    [SerializeField]
    private Sprite dislikeImage = null;

    [SerializeField]
    private GameObject blessParent = null;
    [SerializeField]
    private GameObject condemnParent = null;


    public void SetLikeImageByCommandmentLikeState(CityFaith.CommandmentLikeState p_likeState)
    {
        // The second symbol is enabled only for Popular and Unpopular. In other states it keeps
        // its old sprite but stays hidden.
        secondSymbol.enabled = p_likeState == CityFaith.CommandmentLikeState.Popular || p_likeState == CityFaith.CommandmentLikeState.Unpopular;
        switch (p_likeState)
        {
            case CityFaith.CommandmentLikeState.Popular:
                firstSymbol.sprite = likeImage;
                secondSymbol.sprite = likeImage;
                break;
            case CityFaith.CommandmentLikeState.Liked:
                firstSymbol.sprite = likeImage;
                break;
            case CityFaith.CommandmentLikeState.Neutral:
                firstSymbol.sprite = neutralImage;
                break;
            case CityFaith.CommandmentLikeState.Disliked:
                firstSymbol.sprite = dislikeImage;
                break;
            case CityFaith.CommandmentLikeState.Unpopular:
                firstSymbol.sprite = dislikeImage;
                secondSymbol.sprite = dislikeImage;
                break;
        }
    }

    public void ActivateUnaffectedImage(bool p_unaffected)
    {
        // The unaffected marker is optional; without it this call does nothing.
        if (unaffectedSymbol)
        {
            unaffectedSymbol.enabled = p_unaffected;
        }
    }

    public void SetToAssociation(CommandmentAssociation association)
    {
        // A null association hides both markers.
        if(association == null)
        { 
            blessParent.SetActive(false);
            condemnParent.SetActive(false);
            return;
        }

        blessParent.SetActive(association.IsBlessed);
        condemnParent.SetActive(association.IsCondemned);
    }
}

/*
 * Each frame, copies the global faith amount, the map's follower count and the total ages into
 * three Text labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIController : MonoBehaviour
{
    public Text faithAmountText;
    public Text followersAmountText;
    public Text playedTimeText;

    void Update()
    {
        faithAmountText.text = GlobalFaith.instance.GetGlobalFaith().ToString();
        followersAmountText.text = Map.current.followers.Count.ToString();
        playedTimeText.text = GameTime.GetInstance().totalAges.ToString();
    }
}

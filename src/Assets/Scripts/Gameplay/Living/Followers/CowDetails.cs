/*
 * Shows which trade resource a cow carries by switching on one of several child detail objects,
 * and can also show an expertise marker. On death it passes its FollowerAnimation to the shared
 * RemnantManager.
 */
using UnityEngine;

public class CowDetails : MonoBehaviour
{
    public GameObject foodDetail;
    public GameObject metalDetail;
    public GameObject gemsDetail;
    public GameObject goldDetail;
    public GameObject obsidianDetail;
    public GameObject wealthDetail;
    public GameObject expertiseDetail;

    public void OnDeath()
    {
        RemnantManager.Instance.SpawnWatusiRemnant(GetComponent<FollowerAnimation>());
    }


    public void SetCowTradeDetail(Resource res)
    {
        // Clearing first leaves at most one resource detail visible, but it also hides the
        // expertise detail, so EnableExpertiseDetail must be called after this, not before.
        DeActivateAllObjects();
        // Any Resource value without a case here leaves every detail hidden.
        switch(res)
        {
            case Resource.Food:     foodDetail.SetActive(true); break;
            case Resource.Metal:    metalDetail.SetActive(true); break;
            case Resource.Gems:     gemsDetail.SetActive(true); break;
            case Resource.Gold:     goldDetail.SetActive(true); break;
            case Resource.Obsidian: obsidianDetail.SetActive(true); break;
            case Resource.Wealth:   wealthDetail.SetActive(true); break;
        }
    }

    public void EnableExpertiseDetail()
    {
        expertiseDetail.SetActive(true);
    }

    void DeActivateAllObjects()
    {
        foodDetail.SetActive(false);
        metalDetail.SetActive(false);
        gemsDetail.SetActive(false);
        goldDetail.SetActive(false);
        obsidianDetail.SetActive(false);
        wealthDetail.SetActive(false);
        expertiseDetail.SetActive(false);
    }
}

/*
 * Shows one fill meter per resource for a building project and hides the meters of resources the
 * project does not cost. Each meter fills by the share of the cost already given. It is tinted
 * from the low colour to the mid colour in its first half and from mid to high in its second half,
 * with colorLerpCurve shaping the blend. Clear hides all four meters.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildProjectMeters : MonoBehaviour
{
	[SerializeField]
	private GameObject metalParent = null;
	[SerializeField]
	private GameObject gemsParent = null;
	[SerializeField]
	private GameObject goldParent = null;
	[SerializeField]
	private GameObject obsidianParent = null;

	[SerializeField]
	private Image metalMeter = null;
	[SerializeField]
	private Image gemsMeter = null;
	[SerializeField]
	private Image goldMeter = null;
	[SerializeField]
	private Image obsidianMeter = null;

	[SerializeField]
	private Color lowColor = Color.clear;
	[SerializeField]
	private Color midColor = Color.clear;
	[SerializeField]
	private Color highColor = Color.clear;

	[SerializeField]
	private AnimationCurve colorLerpCurve = new AnimationCurve();

	public void UpdateToBuildingProject(BuildingProject project)
	{
		UpdateResource(project, Resource.Metal, metalParent, metalMeter);
		UpdateResource(project, Resource.Gems, gemsParent, gemsMeter);
		UpdateResource(project, Resource.Gold, goldParent, goldMeter);
		UpdateResource(project, Resource.Obsidian, obsidianParent, obsidianMeter);
	}

	private void UpdateResource(BuildingProject project, Resource resource, GameObject parent, Image fillMeter)
	{
		// A resource with no parent assigned is skipped entirely.
		if(parent == null) { return; }

		int resourceCost = project.GetCostByResource(resource);
		bool needsResource = resourceCost > 0;
		parent.SetActive(needsResource);

		if(needsResource)
		{
			int resourceDebt = project.GetDebtByResource(resource);
			// The amount given is the cost minus the debt still owed.
			int resourcesGiven = resourceCost - resourceDebt;
			float fillPercentage = Mathf.Clamp(resourcesGiven / (float) resourceCost, 0, 1);
			fillMeter.fillAmount = fillPercentage;

			bool isBelowMiddle = fillPercentage < 0.5f;
			Color fromColor = isBelowMiddle ? lowColor : midColor;
			Color toColor = isBelowMiddle ? midColor : highColor;
			int resourceMiddle = resourceCost / 2;
			// With cost 10 and debt 7, the amount given is 3, the fill is 0.3, and lerpTime is 3/5
			// = 0.6 between low and mid. With debt 2, the amount given is 8, the fill is 0.8, and
			// lerpTime is (8-5)/5 = 0.6 between mid and high.
			float lerpTime = isBelowMiddle ? resourcesGiven / (float) resourceMiddle : (resourcesGiven - resourceMiddle) / (float) resourceMiddle;

			fillMeter.color = Color.Lerp(fromColor, toColor, colorLerpCurve.Evaluate(lerpTime));
		}
	}

	public void Clear()
	{
		if(metalParent != null) {metalParent.SetActive(false);}
		if(gemsParent != null) {gemsParent.SetActive(false);}
		if(goldParent != null) {goldParent.SetActive(false);}
		if(obsidianParent != null) {obsidianParent.SetActive(false);}
	}
}

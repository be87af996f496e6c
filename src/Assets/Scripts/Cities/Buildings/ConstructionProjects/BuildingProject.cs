/*
 * Keeps the resource bill of a construction project as two maps: the total cost added and the debt
 * still owed. AddResourceCost raises both, while Work lowers only the debt, clamped at zero. When
 * the summed debt first drops to zero, Work fires onProjectComplete and then the OnComplete hook.
 * The cost and debt maps and the construction site are serialized with protobuf by reference; the
 * completion callback is not.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(100, typeof(MonumentProject))]
public class BuildingProject
{
    [ProtoMember(1)]
    Dictionary<Resource, int> resourcesDebt = new Dictionary<Resource, int>();
    [ProtoMember(2)]
    Dictionary<Resource, int> resourcesCost = new Dictionary<Resource, int>();
    public System.Action onProjectComplete = () => { };
    
    [ProtoMember(3)]
    public ConstructionSite constructionSite;

    public BuildingProject()
    {
    }


    int TotalDebt
    {
        get
        {
            int totalDebt = 0;
            foreach (var pair in resourcesDebt)
            {
                totalDebt += pair.Value;
            }

            return totalDebt;
        }
    }

    /// <summary>
    /// A project with no costs added counts as complete, so Work can never trigger its completion.
    /// </summary>
    public bool IsComplete => (TotalDebt == 0);

    public void AddResourceCost(Resource resourceType, int amount)
    {
        if (resourcesDebt.ContainsKey(resourceType))
        {
            resourcesDebt[resourceType] += amount;
        }
        else
        {
            resourcesDebt.Add(resourceType, amount);
        }
        
        
        if (resourcesCost.ContainsKey(resourceType))
        {
            resourcesCost[resourceType] += amount;
        }
        else
        {
            resourcesCost.Add(resourceType, amount);
        }
    }

    public void ClearAllCosts()
    {
        resourcesDebt.Clear();
        resourcesCost.Clear();
    }

    public int GetDebtByResource(Resource resourceType)
    {
        return resourcesDebt.ContainsKey(resourceType) ? resourcesDebt[resourceType] : 0;
    }

    public int GetCostByResource(Resource resourceType)
    {
        return resourcesCost.ContainsKey(resourceType) ? resourcesCost[resourceType] : 0;
    }

    public void Work(Resource resourceType, int amount)
    {
        // Read before the debt changes, so completion fires only on the transition to zero and not
        // on each later call.
        var wasComplete = IsComplete;
        if (resourcesDebt.ContainsKey(resourceType) && resourcesDebt[resourceType] > 0)
        {
            // Clamped at zero: a debt of 5 worked by 8 becomes 0, not -3.
            resourcesDebt[resourceType] = Mathf.Max(resourcesDebt[resourceType] - amount, 0);
        }
        else
        {
            Debug.LogWarningFormat("Tried working a monument with {0} resource. There is no such debt",
                resourceType);
        }

        if (!wasComplete && IsComplete)
        {
            onProjectComplete();
            OnComplete();
        }

        // Runs on every call, including calls that found no matching debt.
        if (constructionSite != null)
        {
            constructionSite.StepDecoration();
        }
        
    }

    protected virtual void OnComplete()
    {
    }
}

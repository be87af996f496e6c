/*
 * Spawns the remains of dead animals and watusi as copies of a prefab at the body's position and
 * rotation, under remnantFolder. The single Instance is set in Awake, and Spawn quietly skips any
 * case without a prefab.
 */
using UnityEngine;

/// <summary>
/// Leaves the remains of dead animals and trade cows (watusi) in the world; each Remnant degrades and sinks away.
/// </summary>
public class RemnantManager : MonoBehaviour
{
    public static RemnantManager Instance { get; private set; }

    [SerializeField] private GameObject antelopeRemnantPrefab;
    [SerializeField] private GameObject lionRemnantPrefab;
    [SerializeField] private GameObject ostrichRemnantPrefab;
    [SerializeField] private GameObject hyenaRemnantPrefab;
    [SerializeField] private GameObject hippoRemnantPrefab;
    [SerializeField] private GameObject watusiRemnantPrefab;
    [SerializeField] private Transform remnantFolder;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // This check keeps a newer manager's Instance from being cleared when an older one is
        // destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SpawnAnimalRemnant(Animal animal)
    {
        Spawn(GetAnimalRemnantPrefab(animal.animalType), animal.transform);
    }

    public void SpawnWatusiRemnant(FollowerAnimation animation)
    {
        Spawn(watusiRemnantPrefab, animation.transform);
    }

    private GameObject GetAnimalRemnantPrefab(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope: return antelopeRemnantPrefab;
            case AnimalType.Lion: return lionRemnantPrefab;
            case AnimalType.Ostrich: return ostrichRemnantPrefab;
            case AnimalType.Hyena: return hyenaRemnantPrefab;
            case AnimalType.Hippo: return hippoRemnantPrefab;
            // Any other type gets null, which Spawn turns into a logged warning with no remnant.
            default: return null;
        }
    }

    private void Spawn(GameObject prefab, Transform deadBody)
    {
        // A prefab left unassigned in the inspector also lands here.
        if (prefab == null)
        {
            Debug.LogWarningFormat(this, "No remnant for {0}", deadBody.name);
            return;
        }

        Instantiate(prefab, deadBody.position, deadBody.rotation, remnantFolder);
    }
}

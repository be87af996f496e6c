/*
 * Spawns and simulates short-lived water hazards around the world's islands. Each time unit,
 * TimeUnitUpdate places waveFrequency waves and, by chance, one storm just off a random island;
 * each game-time tick, TimeUpdate moves waves along their heading and counts down every hazard's
 * lifetime, returning expired ones to object pools. CollisionCheck lets other code test bounds
 * against any live hazard.
 */
using System.Collections.Generic;
using UnityEngine;
using Behaviors.Scaled;
using Serialize;
using Smooth.Collections;
using Smooth.Pools;

public class WaterDangers : GameTimeSystem, ITimeUpdate, ITimeUnitUpdate
{
    [Header("Waves")]
    [SerializeField]
	private float waveSpeed = 100;
    
    [SerializeField]
	private float waveRadius = 10;

    [SerializeField]
    private float waveTimeAlive = 1f;

    [Tooltip("Number of waves per time unit")]
    [SerializeField]
    private int waveFrequency = 1;

    [SerializeField]
    private World world;

    [SerializeField]
    private GameObject wavePrefab;

    [Tooltip("Uses self if none")]
    [SerializeField]
    private Transform waveParent;

    [Header("Storms")]
    [SerializeField]
    private MinMaxFloat stormTimeAlive = new MinMaxFloat(1f, 10f);

    [SerializeField]
    private float stormRadius = 10f;

    [SerializeField]
    [Range(0f, 1f)]
    private float stormChance = 1f;

    [SerializeField]
    private GameObject stormPrefab;

    [Tooltip("Uses self if none")]
    [SerializeField]
    private Transform stormParent;

    /// <summary>
    /// Pools hold wave and storm instances for reuse, so prefab copies are created only when no
    /// released item is available.
    /// </summary>
    private Pool<Wave> wavePool;
    private Pool<Storm> stormPool;

    const int WaveReserveCount = 10;
    const int StormReserveCount = 10;

    [System.Serializable]
    private class Wave
    {
        public Vector2 direction;
        public Transform transform;
        public float timeAlive;
    }

    [System.Serializable]
    private class Storm
    {
        public Transform transform;
        public float timeAlive;
    }

    /// <summary>
    /// Live hazards in spawn order; TimeUpdate and CollisionCheck read only these, so an item must
    /// be in its list while active and be removed before it returns to its pool.
    /// </summary>
    private List<Wave> waves = new List<Wave>(WaveReserveCount);
    private List<Storm> storms = new List<Storm>(StormReserveCount);

    private void Awake()
    {
        if (!waveParent)
        {
            waveParent = transform;
        }

        if (!stormParent)
        {
            stormParent = transform;
        }

        // The factory instantiates under waveParent, so waveParent must already be resolved above;
        // the second delegate restores defaults and deactivates the object, so a pooled wave stays
        // hidden until CreateWave reactivates it.
        wavePool = new Pool<Wave>(
            () => new Wave
            {
                direction = Vector2.one,
                transform = Instantiate(wavePrefab, waveParent).transform,
                timeAlive = waveTimeAlive
            },
            wave =>
            {
                wave.direction = Vector2.one;
                wave.timeAlive = waveTimeAlive;
                wave.transform.gameObject.SetActive(false);
            }
        );

        // Storms start with zero lifetime here; CreateStorm gives each borrowed one a fresh random
        // lifetime from stormTimeAlive.
        stormPool = new Pool<Storm>(
            () => new Storm
            {
                transform = Instantiate(stormPrefab, stormParent).transform,
                timeAlive = 0
            },
            storm =>
            {
                storm.timeAlive = 0;
                storm.transform.gameObject.SetActive(false);
            }
        );
    }

    private void CreateWave(Vector3 position, Quaternion rotation)
    {
        var wave = wavePool.Borrow();
        var forward = rotation * Vector3.forward;
        wave.direction = new Vector2(forward.x, forward.z);
        var transform = wave.transform;
        transform.gameObject.SetActive(true);
        transform.SetPositionAndRotation(position, rotation);

        waves.Add(wave);
    }
    
    private void DestroyWave(Wave wave)
    {
        waves.Remove(wave);
        wavePool.Release(wave);
    }
    
    /// <summary>
    /// Removes by index, skipping the list search that Remove in DestroyWave performs; TimeUpdate
    /// uses this form while walking the list.
    /// </summary>
    private void DestroyWaveAt(int waveIndex)
    {
        Wave lastWave = waves[waveIndex];
        waves.RemoveAt(waveIndex);
        wavePool.Release(lastWave);
    }
    
    private void CreateStorm(Vector3 position)
    {
        var storm = stormPool.Borrow();
        storm.timeAlive = stormTimeAlive.RandomValue();
        var transform = storm.transform;
        transform.gameObject.SetActive(true);
        transform.SetPositionAndRotation(position, Quaternion.identity);

        storms.Add(storm);
    }
    
    private void DestroyStorm(Storm storm)
    {
        storms.Remove(storm);
        stormPool.Release(storm);
    }
    
    private void DestroyStormAt(int stormIndex)
    {
        Storm lastStorm = storms[stormIndex];
        storms.RemoveAt(stormIndex);
        stormPool.Release(lastStorm);
    }

    /// <summary>
    /// Returns true as soon as any live hazard's centre lies within its radius of the nearest point
    /// of bounds; a centre inside bounds gives distance zero and always hits.
    /// </summary>
    public bool CollisionCheck(Bounds bounds)
    {
        foreach (var wave in waves)
        {
            var position = wave.transform.position;
            var point = bounds.ClosestPoint(position);
            var distanceSqr = (point - position).sqrMagnitude;
            // Squared distances are compared, avoiding a square root; e.g. radius 10 hits when the
            // gap squared is below 100.
            if (distanceSqr < waveRadius * waveRadius)
            {
                return true;
            }
        }
        
        foreach (var storm in storms)
        {
            var position = storm.transform.position;
            var point = bounds.ClosestPoint(position);
            var distanceSqr = (point - position).sqrMagnitude;
            if (distanceSqr < stormRadius * stormRadius)
            {
                return true;
            }
        }

        return false;
    }

    public void TimeUpdate()
    {
        for (int i = 0; i < waves.Count; i++)
        {
            var wave = waves[i];
            wave.transform.Translate(
                wave.direction.ToFlatV3() * waveSpeed * GameTime.deltaTime,
                Space.World
            );
            wave.timeAlive -= GameTime.deltaTime;
            if (wave.timeAlive <= 0)
            {
                DestroyWaveAt(i);
                // After removal the next item shifts into slot i, so stepping back makes the loop
                // revisit that slot instead of skipping it.
                i--;
            }
        }

        for (int i = 0; i < storms.Count; i++)
        {
            var storm = storms[i];
            storm.timeAlive -= GameTime.deltaTime;
            if (storm.timeAlive <= 0)
            {
                DestroyStormAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Spawns waveFrequency waves, none if it is zero or negative, then a storm when a uniform
    /// random draw is at most stormChance, so a value of 1 spawns one every unit.
    /// </summary>
    public void TimeUnitUpdate()
    {
        for (int i = 0; i < waveFrequency; i++)
        {
            create_wave();
        }

        var chance = Random.value;
        if (chance <= stormChance)
        {
            create_storm();
        }

        void create_wave()
        {
            var island = world.islands.Random().value;
            var angle = Random.value * 360;
            var rotation = Quaternion.AngleAxis(angle, Vector3.up);
            var direction = rotation * Vector3.forward;
            // Both helpers pick a random island and bearing and place the hazard between
            // island.size and island.size + 1 from the island's centre, e.g. size 5 gives a
            // distance in [5, 6].
            var distance = Random.Range((float) island.size, island.size + 1f);
            var position = island.transform.position + direction * distance;

            CreateWave(position, rotation);
        }

        void create_storm()
        {
            var island = world.islands.Random().value;
            var angle = Random.value * 360;
            var rotation = Quaternion.AngleAxis(angle, Vector3.up);
            var direction = rotation * Vector3.forward;
            var distance = Random.Range((float) island.size, island.size + 1f);
            var position = island.transform.position + direction * distance;

            CreateStorm(position);
        }
    }
}

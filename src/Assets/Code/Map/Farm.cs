/*
 * Models a crop farm on one map tile that grows crops by drawing energy from nearby drain tiles
 * and lets workers harvest them. Fertilize is the growth tick: it spends energy, adds a crop and
 * one unit of available work time, and from time to time decays a crop. Workers call
 * ReserveWorkTime before harvesting, Work once per crop taken, and ReturnWorkTime for unused time,
 * so crops and availableWorkTime move together. UpdateDecoration rebuilds the house and crop
 * GameObjects only after a change has set decorationNeedsUpdate. ProtoMember fields are saved,
 * while the GameObject fields exist only in the scene and are rebuilt.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

/// <summary>
/// AsReferenceDefault makes protobuf-net keep one shared Farm instance when several saved objects
/// refer to it.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Farm : ITarget, IWorkable, IWordApplicable, IClaimable {
    // ---- construction
    public Farm() { }

    /// <summary>
    /// Marks the tile as a farm and as obstructed, and starts with no crops. cropDecayFrequency
    /// becomes the Fertilize-tick threshold for crop decay.
    /// </summary>
    public Farm(Tile setTile, List<Tile> setDrainTiles, int setMaxCrops, int cropDecayFrequency) {
        tile = setTile;
        tile.SetType(Tile.Type.Farm);

        tile.isObstructed = true;

        crops = 0;
        drainTiles = setDrainTiles;
        maxCrops = setMaxCrops;
        cropDecayTimeUnits = cropDecayFrequency;
    }

    // ---- serialization
    [ProtoMember(1)] private Tile tile;
    [ProtoMember(8)]
    private int _availableWorkTime;
    [ProtoMember(13)]
    public int crops;

    // queueing
    [ProtoMember(2)]
    public int availableWorkTime {
        get { return _availableWorkTime; }
        // Clamps at zero, so the decrement in Fertilize never makes it negative, even when all
        // work time is already reserved.
        private set { _availableWorkTime = Mathf.Max(value, 0); }
    }

    [ProtoMember(3)]
    private int maxCrops;

    [ProtoMember(4)] public bool isClaimed { get; set; }

    /// <summary>
    /// AsReference keeps the Tile objects shared with the map rather than saving separate copies.
    /// </summary>
    [ProtoMember(5, AsReference = true)]
    private List<Tile> drainTiles = Memory.New<List<Tile>>();

    [ProtoMember(7)]
    public bool isRaized;
    [ProtoMember(6)]
    private int cropDecayTimer;
    [ProtoMember(9)]
    private int cropDecayTimeUnits;

    [ProtoMember(10)]
    public int raizeTimer;
    [ProtoMember(11, AsReference = true)]
    public List<Tile> extraTiles = new List<Tile>();
    [ProtoMember(12)]
    public int abandonTimer;

    // ---- decorations

    public GameObject farmObject;
    public GameObject pillagedFarmObject;
    public GameObject fireParticles;

    public List<GameObject> cropObjects = new List<GameObject>();

    public bool decorationNeedsUpdate = true;

    // ---- public interface

    public Tile centerTile {
        get { return tile; }
    }

    /// <summary>
    /// The finalizer runs when the object is garbage collected, not at a predictable time. It
    /// releases the obstruction set by the constructor.
    /// </summary>
    ~Farm() {
        if (tile != null) {
            tile.isObstructed = false;
        }
    }

    /// <summary>
    /// Hands out at most maxTime units. For example, maxTime 5 with 3 available returns 3 and
    /// leaves 0.
    /// </summary>
    public int ReserveWorkTime(int maxTime) {
        var borrow = Mathf.Min(maxTime, availableWorkTime);
        availableWorkTime -= borrow;
        return borrow;
    }

    /// <summary>
    /// Caps the pool at the current crop count, because Work may have harvested crops while the
    /// time was out. For example, crops 2 and available 1, then returning 3, gives 2, not 4.
    /// </summary>
    public void ReturnWorkTime(int workTime) {
        if (workTime + availableWorkTime > crops) {
            availableWorkTime = crops;
        } else {
            availableWorkTime += workTime;
        }
    }

    public void Work() {
        crops--;
        // availableWorkTime is decreased by the caller when claiming, so therefor we do not decrease it here

        decorationNeedsUpdate = true;
    }

    /// <summary>
    /// Growth tick. Once the farm is raized it returns false and changes nothing; otherwise it
    /// returns whether any crop remains. A crop is added only when the center tile has energy and
    /// the farm is below maxCrops.
    /// </summary>
    public bool Fertilize() {
        if (isRaized) return false;

        cropDecayTimer++;

        float energy = centerTile.Energy;

        if (energy > 0 && crops < maxCrops) {
            DrainEnergy();
            crops++;
            availableWorkTime++;

            decorationNeedsUpdate = true;
        }

        // The timer counts up once per call and resets after it passes cropDecayTimeUnits. With a
        // value of 3, one crop decays on every fourth call.
        if (cropDecayTimer > cropDecayTimeUnits) {
            cropDecayTimer = 0;
            if (crops > 0) {
                crops--;
                availableWorkTime--;

                decorationNeedsUpdate = true;
            }
        }

        return crops > 0;
    }

    /// <summary>
    /// Chooses which drain tiles pay by sampling Perlin noise at a point built from each tile's
    /// index and the list size. The same subset is therefore chosen on every call while the list is
    /// unchanged. The per-tile share is computed from the full count but is spent only over the
    /// chosen subset.
    /// </summary>
    void DrainEnergy() {
        int drainTilesCount = drainTiles.Count;
        if (drainTilesCount > 0) {
            float energyDrain = Values.map.farmEnergyDrain / drainTilesCount;
            List<Tile> spendEnergyTiles = ListPool<Tile>.Instance.Borrow();
            for (int i = 0; i < drainTiles.Count; i++) {
                float t = (float)i / (float)drainTiles.Count;
                t *= 100;
                float noise = Mathf.PerlinNoise(t, t);
                if (noise >= 0.5f) {
                    spendEnergyTiles.Add(drainTiles[i]);
                }
            }
            centerTile.island.water.SpendEnergyFrom(spendEnergyTiles, energyDrain);
            ListPool<Tile>.Instance.Release(spendEnergyTiles);
        }
    }

    /// <summary>
    /// Averages energy over the drain tiles and compares it with the map threshold. With no drain
    /// tiles, the float division 0/0 gives NaN and the result is false.
    /// </summary>
    public bool EnoughEnergyToExist() {
        float energy = 0;

        foreach (var t in drainTiles) {
            energy += t.Energy;
        }

        return energy / drainTiles.Count > Values.map.farmMinEnergyBeforeDestroyed;
    }

    /// <summary>
    /// Same test for a candidate list of tiles, so it can run before a Farm exists.
    /// </summary>
    public static bool EnoughEnergyToExist(List<Tile> tiles) {
        float energy = 0;

        foreach (var t in tiles) {
            energy += t.Energy;
        }

        return energy / tiles.Count > Values.map.farmMinEnergyBeforeDestroyed;
    }

    /// <summary>
    /// True only for the three biome words, and only when the center tile is of that biome.
    /// </summary>
    public bool IsApplicable(Word word) {
        switch (word) {
            case Word.Savannah:
                return centerTile.type == Tile.Type.Savannah;
            case Word.Desert:
                return centerTile.type == Tile.Type.Desert;
            case Word.Jungle:
                return centerTile.type.IsJungle();
        }

        return false;
    }

    public void ClearDecoration() {
        GameObject.Destroy(farmObject);
        GameObject.Destroy(pillagedFarmObject);
        GameObject.Destroy(fireParticles);

        foreach (var c in cropObjects) {
            GameObject.Destroy(c);
        }
    }

    /// <summary>
    /// Destroys and recreates all visuals from the current state. An abandoned farm gets only the
    /// abandoned house. Otherwise the normal house is shown, and the pillaged house and fire are
    /// spawned hidden so they can be switched on later.
    /// </summary>
    public void UpdateDecoration() {
        if (!decorationNeedsUpdate) return;

        ClearDecoration();

        var map = Map.current;
        if (abandonTimer > 0) {
            farmObject = Object.Instantiate(map.abandonedFarmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
        }
        else {
            farmObject = GameObject.Instantiate(map.farmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
            pillagedFarmObject = GameObject.Instantiate(map.abandonedFarmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
            fireParticles = GameObject.Instantiate(map.fireParticle, tile.point, Quaternion.identity, map.farmFolder);
            pillagedFarmObject.SetActive(false);
            fireParticles.SetActive(false);
        }

        int cropsLeft = crops;

        // Inside this loop, tile is the extra tile and shadows the field. Each extra tile shows at
        // most maxCropPerTile crops, and crops beyond the capacity of all extra tiles get no
        // object.
        foreach (var tile in extraTiles) {
            Vector3 a = tile.a;
            Vector3 b = tile.b;
            Vector3 c = tile.c;

            float va = 0.2f;
            float vb = 0.2f;

            int tileLeft = Mathf.Min(cropsLeft, map.maxCropPerTile);

            while (tileLeft > 0) {
                GameObject prefab;

                // Greedy split into big, medium and small props. For example, with thresholds 5
                // and 2, six crops on a tile become one big prop and one small prop.
                if (tileLeft >= map.bigCropThreshold) {
                    cropsLeft -= map.bigCropThreshold;
                    tileLeft -= map.bigCropThreshold;
                    prefab = map.bigCropPrefab;
                }
                else if (tileLeft >= map.mediumCropThreshold) {
                    cropsLeft -= map.mediumCropThreshold;
                    tileLeft -= map.mediumCropThreshold;
                    prefab = map.mediumCropPrefab;
                }
                else {
                    cropsLeft--;
                    tileLeft--;
                    prefab = map.smallCropPrefab;
                }

                // Steps the barycentric weights across the triangle and starts a new row when
                // their sum would pass 1, so props on one tile are spread out.
                va += 0.2f;
                if (va + vb > 1) {
                    vb += 0.2f;
                    va = 0.2f;
                }

                cropObjects.Add(Object.Instantiate(prefab, MathfExt.PointInTriangle(a, b, c, va, vb), Quaternion.AngleAxis(0, Vector3.up), map.farmFolder));
            }
        }

        decorationNeedsUpdate = false;
    }
}

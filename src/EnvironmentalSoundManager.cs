using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using Smooth.Collections;
using Smooth.Pools;

/// <summary>
/// Manages the environmental sounds for given terrain types.
/// It checks for types above the island, and adjust their audio source volumes on the availability of these types in the area.
/// At the moment, only a small area in a radius around a certain point above the surface is checked.
/// </summary>
public class EnvironmentalSoundManager : GameTimeSystem, ITimeUpdate {

    /// <summary>
    /// targetVolume is recomputed on each check; AdjustVolumes fades the source towards it every
    /// frame.
    /// </summary>
    [System.Serializable] public class EnvironmentSound {
        public Type type;
        public AudioSource audioSource;
        [HideInInspector] public float targetVolume;
    }

    // Terrain types of terrain sound sources
    // New terrain type? Also add to Tile.Type!
    public enum Type {
        Wind,
        Mountain,
        Desert,
        Jungle,
        Ocean,
        Savannah,
        Volcano,
        Coast
    }
        
    [Header("AudioSources:")]
    // Different audio sources per biome and for wind
    public List<EnvironmentSound> environmentSounds;    
    [Tooltip("Least amount of camera zoom needed before checking for biomes.")]
    [Range(0f, 1f)]
    [SerializeField]
    private float minZoomToUpdate;

    
    [Header("Audio Settings:")]
    // Master audio mixer, to set volume in dB
    [SerializeField]
	private AudioMixer masterMixer;
    [Tooltip("Evaluates Y-axis as audioclip volume over X-axis as camera's zoom, where 1 is fully zoomed in.")]
    [SerializeField]
	private AnimationCurve volumeRolloffOnZoom;
    [SerializeField]
	private AnimationCurve windVolumeOnZoom;
    
    // max number of biomes to check for in the area
    [Header("Biome Area:")]
    [Tooltip("Max number of biomes to check for inside the area.")]
    [SerializeField]
	private int maxTileTypes = 3;
    [SerializeField]
	private int areaRadius = 4;
    [Tooltip("Forward offset from the camera's direction.")]
    [SerializeField]
	private float areaOffset = 2f;
    // time since last update
    private float updateTimer;
    // time between update checks
    [SerializeField]
	private float updateRate = 1f;
    [SerializeField]
	private float fadeSpeed = 1.7f;

    [Header("Debug")]
    [SerializeField]
	private bool enableGizmo = true;

    // is the camera in the underworld?
    [System.NonSerialized]
    public bool isInUnderworld;

	private IEnumerable<IGrouping<Tile.Type, Tile>> mostCommonTileTypes = Memory.New<List<IGrouping<Tile.Type, Tile>>>();
	private Camera mainCamera;
    private CameraController cameraController;
	private LayerMask layerMask;
	private Vector3 hitPoint;

    // direct access to wind sound instead of iterating the list
	private EnvironmentSound windSound;

	private void Awake() {
		mainCamera = Camera.main;
        cameraController = mainCamera.GetComponent<CameraController>();

		// Raycasts below hit colliders on the Terrain layer only.
		layerMask =  1 << LayerMask.NameToLayer("Terrain");
        
		// Every source starts silent and fades in. environmentSounds needs an entry of type Wind,
		// since TimeUpdate reads windSound without a check; with several, the last wins.
		foreach (EnvironmentSound sound in environmentSounds) {
			sound.audioSource.volume = 0;
			if (sound.type == Type.Wind) {
				windSound = sound;
			}
		}
    }
	
	public void TimeUpdate() {
        // In the underworld all targets go to zero and fade out; the ground mixer level is left as
        // it was.
        if (isInUnderworld) {
            ResetAllTargetVolumes();
            AdjustVolumes();
            return;
        }

        if (cameraController == null)
            return;

		// Unscaled time keeps checks and fades running while Time.timeScale is 0.
		updateTimer += Time.unscaledDeltaTime;
        
		// Invert the meaning of the curve, where 0 is most far zoomed away, and 1 is closest.
        float vertNormalised = 1 - (cameraController.transform.position.y / cameraController.heightRange.length);
		// if we zoomed in far enough
		if (vertNormalised > minZoomToUpdate) {
			// once every updateRate seconds, check what terrain types we are recording
			if (updateTimer > updateRate) {
				// Targets are cleared just before sampling, so biomes absent from this check fade
				// out. Zoomed out past minZoomToUpdate, old targets are kept.
				ResetAllTargetVolumes();
				CheckForTileTypes();
				updateTimer = 0;
			}
		}

        // Runs every frame so volumes glide towards targets between checks made once per
        // updateRate seconds.
        AdjustVolumes();
		
		float linVolGround = volumeRolloffOnZoom.Evaluate(vertNormalised);
		// Linear gain to decibels: 0.1 gives -20 dB. A curve value of 0 gives negative infinity,
		// which the Max clamps to -80 dB.
		float logVolGround = 20f * Mathf.Log10(linVolGround);
		logVolGround = Mathf.Max(AudioVolume.MIN, logVolGround);
		masterMixer.SetFloat("GroundLevelVolume", logVolGround);

		windSound.targetVolume = windVolumeOnZoom.Evaluate(vertNormalised);
		// Wind's target is overwritten here every frame. Lerp factor unscaledDeltaTime * fadeSpeed
		// is about 0.028 at 60 fps with 1.7, closing that share of the gap per frame.
		windSound.audioSource.volume = Mathf.Lerp(windSound.audioSource.volume, windSound.targetVolume, Time.unscaledDeltaTime * fadeSpeed);
	}

	// Get info about the terrain in an area around the camera
	private void CheckForTileTypes(){
		var tileList = ListPool<Tile>.Instance.Borrow();
		
		Transform camTransform = mainCamera.transform;
        RaycastHit hit;
		// get the area 
		Vector3 areaPosition = camTransform.position + (camTransform.forward * areaOffset);
		// Camera height is both ray origin height and length, so the ray reaches down to y = 0.
		float lineLength = camTransform.position.y;
		// fix the position on the y axis so we always get an area across the ground
		areaPosition = new Vector3(areaPosition.x, lineLength, areaPosition.z);
        
		if (Physics.Raycast(areaPosition, Vector3.down, out hit, lineLength, layerMask)) {
			// retrieve the tile we hit
			var island = hit.transform.GetComponentInParent<Island>();
			var tile = island.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);
			
			island.GetFilledCircle(tileList, tile.x, tile.y, areaRadius);
			
			hitPoint = hit.point;
            // find the most common types and update the volumes
            FindMostCommonTileType(tileList);
		} else {
			// water doesn't count as a hit, so assume it's ocean
			SetTargetVolume(Tile.Type.Ocean, 1f);
		}
		
		// Pooled list, returned on both paths. The query stored in mostCommonTileTypes is lazy and
		// already enumerated by now; enumerating it after this release would read a list back in
		// the pool.
		ListPool<Tile>.Instance.Release(tileList);
	}

	// remap tile types-> sound manager types
	// Group all the different tiles and their types, and order them by the count of those types and then use the most common
	private void FindMostCommonTileType(List<Tile> tileList) {
		// get x amount of grouped tiles by tile type, then order by the biggest group
		mostCommonTileTypes = tileList.GroupBy(i => i.type).OrderByDescending(g => g.Count()).Take(maxTileTypes);
		
		// iterate over the different types to find out where the most volume goes
		foreach (var type in mostCommonTileTypes) {
			// Share of the sampled area, e.g. 12 jungle tiles of 30 gives 0.4. An empty tileList
			// yields no groups, so this never divides by zero.
			float volumeAmount = (float)type.Count() / tileList.Count;
			
			if (type.Key == Tile.Type.Coast || type.Key == Tile.Type.CoastSeaEdge) {
				// Coast gets +0.5 so a shoreline is audible even when it covers few tiles.
				volumeAmount += 0.5f;
			}
			
			SetTargetVolume(type.First().type, volumeAmount);
		}
	}
	
	// set the targeted audio volumes
	private void SetTargetVolume(Tile.Type type, float volume) {
        // Tile types without a mapping, or sound types absent from environmentSounds, leave index
        // at -1 and are ignored.
        int index = -1;
        if (TileHelpers.IsJungle(type)) {
			index = environmentSounds.FindIndex(sound => sound.type == Type.Jungle);
		} else if (type == Tile.Type.Desert) {
			index = environmentSounds.FindIndex(sound => sound.type == Type.Desert);
		} else if (type == Tile.Type.Ocean) {
			index = environmentSounds.FindIndex(sound => sound.type == Type.Ocean);
		} else if (type == Tile.Type.Savannah) {
			index = environmentSounds.FindIndex(sound => sound.type == Type.Savannah);
		} else if (type == Tile.Type.Volcanic) {
            index = environmentSounds.FindIndex(sound => sound.type == Type.Volcano);
		} else if (type == Tile.Type.Coast || type == Tile.Type.CoastSeaEdge) {
			index = environmentSounds.FindIndex(sound => sound.type == Type.Coast);
		}
		
		if (index >= 0) {
			// Targets add up within one check and are capped at 1: coast 0.3 + 0.5 gives 0.8, and
			// several jungle tile types sum into one source.
			environmentSounds[index].targetVolume = Mathf.Min(environmentSounds[index].targetVolume + volume, 1f);
		}
	}
	
	// adjust the actual sound volumes based off the targeted audio volumes
	private void AdjustVolumes() {
		// iterate over all the sounds and adjust the audioSource volume to the targeted volume
		foreach (var environmentSound in environmentSounds) {
			environmentSound.audioSource.volume = Mathf.Lerp(environmentSound.audioSource.volume, environmentSound.targetVolume, Time.unscaledDeltaTime * fadeSpeed);
            // clamp the volume between 0-1
			if (environmentSound.audioSource.volume > 1f) {
				environmentSound.audioSource.volume = 1f;
			} else if (environmentSound.audioSource.volume < 0) {
				environmentSound.audioSource.volume = 0;
			}
		}
	}

	// set all the volumes to 0
	private void ResetAllTargetVolumes() {
		for (int i = 0; i < environmentSounds.Count; i++) {
			environmentSounds[i].targetVolume = 0;
		}
	}
}

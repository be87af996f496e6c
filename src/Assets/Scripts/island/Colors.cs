/*
 * Recolours island tiles, each a triangle of three vertices, by working through a queue of dirty
 * tile indices. Setup must run first: it caches every mesh's colour array, creates the queue and
 * queues every tile. SetDirty adds indices to the queue. UpdateTiles or UpdateAllTilesNow then
 * drains it through UpdateTilesRoutine, which picks a colour with GetColor, shades it by energy
 * with DiscreteDampen and writes it into the cached arrays. The meshes only see the new colours
 * when UpdateMeshColor copies the arrays back, which happens now and then during a drain and once
 * at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

// This is the class that makes the magic. Each tile is really just a 
// combination of 3 vertices (A triangle). This means we can controll 
// the color for each tile by changing the color of it's vertices.

// By using blending we can create a gradient, giving us a smoother look.

/// <summary>
/// Handles the coloring of tiles
/// Uses tile info from an IIslandGenerator and changes colours accordingly
/// </summary>
[RequireComponent(typeof(Island))]
[AddComponentMenu("Island/Colors")]
[IgnoreSaveValidator]
public class Colors : MonoBehaviour
{
	/// <summary>
	/// Chooses how GetColor colours a tile: Normal goes by terrain type and water flags, and the
	/// other modes colour by random hue, update order, claim state, distance from water or energy.
	/// </summary>
	public enum Mode
	{
		Normal,
		Random,
		Rainbow,
		Claims,
		DistanceFromWater,
		EnergyLevels,
	}

	[Header("Colors")]
	[SerializeField] private Color32 desertColor	 = Color.yellow;
	[SerializeField] private Color32 savannahColor	 = Color.yellow;
	[SerializeField] private Color32 dryJungleColor	 = Color.green;
	[SerializeField] private Color32 jungleColor	 = Color.green;
	[Space]
	[SerializeField] private Color32 riverColor		 = Color.blue;
	[SerializeField] private Color32 snowColor		 = Color.white;
	[SerializeField] private Color32 lakeColor		 = Color.blue;
	[SerializeField] private Color32 mountainColor	 = Color.gray;
	[SerializeField] private Color32 coastColor	 = Color.magenta;
	[SerializeField] private Color32 volcanicColor	 = Color.black;
	[Space]
	[SerializeField] private Color32 farmColor		 = Color.black;
	[SerializeField] private Color32 mineFloorColor	 = Color.gray;
	[SerializeField] private Color32 mineWallColor	 = Color.black;
	[SerializeField] private Color32 redEarthColor	 = Color.red;
	[Space]
	[SerializeField] private Color32 errorColor		 = Color.magenta;

	[Header("Blend")]
	[SerializeField, Range(0f, 1f)] private float desertBlend		= 0.4f;
	[SerializeField, Range(0f, 1f)] private float savannahBlend		= 0.6f;
	[SerializeField, Range(0f, 1f)] private float dryJungleBlend	= 0.6f;
	/// <summary>
	/// Fixed weight with which Coast tiles move from their base colour toward the stepped desert,
	/// savannah or jungle mix.
	/// </summary>
	[SerializeField, Range(0f, 1f)] private float coastBlend		= 0.6f;

	/// <summary>
	/// Number of bands the shading is cut into. With 5 steps, a progress of 0.5 truncates to 2
	/// bands, which gives a lerp factor of 2/5 = 0.4.
	/// </summary>
	[SerializeField, Range(1, 10)]  private int discreteSteps = 5;

	[Header("Modes")]
	public Mode mode = Mode.Normal;
	public Mode pingMode = Mode.Rainbow;

	public bool alwaysUpdate;

	/// <summary>
	/// Grid size taken from the island in Setup. Together the two values size the update queue, and
	/// tileCountY is also passed as the count for Rainbow hues.
	/// </summary>
	private int tileCountX;
	private int tileCountY;

	private List<Mesh>			meshes;
	/// <summary>
	/// One colour array per mesh, in the same order as meshes. Tiles write into it by meshIndex and
	/// vertexIndex.
	/// </summary>
	private Color32[][]			colorArray;

	/// <summary>
	/// Holds the coroutine while UpdateTilesRoutine runs, so that UpdateTiles does not start a
	/// second one.
	/// </summary>
	private Coroutine			routine;

	private Island				island;
	private NewWater			water;
	private GameTime			gameTime;
	/// <summary>
	/// Tile indices waiting to be recoloured. Setup gives it a capacity equal to the tile grid
	/// size.
	/// </summary>
	private UniqueQueue<int>	updateQueue;

	/// <summary>
	/// Base number of tiles recoloured before the routine yields a frame. It is scaled up by the
	/// game's time scale.
	/// </summary>
	private const int UpdateTileColors_TilesPerFrame = 1000;
	/// <summary>
	/// Number of yields between pushes of the cached colours to the meshes, so that a long drain
	/// shows progress on screen.
	/// </summary>
	private const int UpdateTileColors_MeshUpdateFrameCount = 60;

	void Awake() 
	{
		this.island = this.GetComponent<Island>();
		this.water = this.GetComponent<NewWater>();
	}

	void OnEnable()
	{
		// GameTime is looked up only once and kept across disable and enable. UpdateTilesRoutine
		// reads its timeScale.
		if (this.gameTime == null)
		{
			this.gameTime = GameTime.GetInstance();
			if (this.gameTime == null)
			{
				Debug.LogWarning("Could not find GameTime", this);
			}
		}
	}

	/// <summary>
	/// Must be called with the island's meshes before any SetDirty or UpdateTiles call, because it
	/// creates the queue and the colour cache.
	/// </summary>
	public void Setup(List<Mesh> meshes)
	{
		this.meshes			= meshes;
		this.colorArray		= Memory.NewArray<Color32[]>(meshes.Count);
		this.tileCountX		= this.island.widthCount;
		this.tileCountY		= this.island.heightCount;
		this.updateQueue	= new UniqueQueue<int>(this.tileCountX * this.tileCountY);

		for (int i = 0, count = meshes.Count; i < count; i++)
		{
			var mesh			= meshes[i];
			// Mesh.colors32 returns a copy, so edits to this array reach the mesh only through
			// UpdateMeshColor.
			var colors			= mesh.colors32;
			colorArray[i]		= colors;
		}
		// Queues every tile so that the first drain colours the whole island.
		SetDirty(island.tiles);
	}

	/// <summary>
	/// Only queues the tile. Nothing changes on screen until the queue is drained.
	/// </summary>
	public void SetDirty(int tileIndex)
	{
		this.updateQueue.Enqueue(tileIndex);
	}

	public void SetDirty(Tile tile)
	{
		this.updateQueue.Enqueue(tile.index);
	}

	public void SetDirty(IEnumerable<Tile> tiles)
	{
		foreach (var tile in tiles)
		{
			this.updateQueue.Enqueue(tile.index);
		}
	}

	/// <summary>
	/// Calls to this are kept only when the DEBUG_TILE_POINT symbol is defined, and the body does
	/// nothing.
	/// </summary>
	[System.Diagnostics.
	Conditional("DEBUG_TILE_POINT")]
	public void PingTile(Tile tile) 
	{
	}

	[System.Diagnostics.
	Conditional("DEBUG_TILE_POINT")]
	public void PingTiles(IEnumerable<Tile> tileList) 
	{
	}

	/// <summary>
	/// Starts a drain only when none is running and work is queued. Tiles queued during a drain are
	/// handled by that same loop, because it runs until the queue is empty.
	/// </summary>
	public void UpdateTiles() 
	{
		if (this.routine == null && updateQueue.Count > 0) 
		{
			this.routine = StartCoroutine(UpdateTilesRoutine());
		}
	}

	/// <summary>
	/// Runs UpdateTilesRoutine through CoroutineHelper.ExecuteCoroutineNow instead of
	/// StartCoroutine. It does nothing while a started routine is still active.
	/// </summary>
	public void UpdateAllTilesNow() 
	{
		if (this.routine == null && updateQueue.Count > 0) 
		{
			CoroutineHelper.ExecuteCoroutineNow(UpdateTilesRoutine());
		}
	}

	/// <summary>
	/// Wait for the updating of colors to finish
	/// </summary>
	public IEnumerator WaitForFinishedRoutine() 
	{
		// Yields the running coroutine so the caller resumes once it ends. When no drain runs,
		// routine is null and the wait lasts one frame.
		yield return this.routine;
	}

	private IEnumerator UpdateTilesRoutine() 
	{
		// The budget grows with game speed but never falls below the base: timeScale 2.5 gives
		// ceil(1000*2.5) = 2500 tiles per frame, and timeScale 0.5 still gives 1000.
		var tilesPerFrame			= Mathf.CeilToInt(UpdateTileColors_TilesPerFrame * Mathf.Max(gameTime.timeScale, 1f));
		var tiles					= island.tiles;

		// A meshIndex of -1 makes SetColor fetch a colour array for the first tile.
		int meshIndex				= -1;
		Color32[] colors			= null;
		int updateIndex				= 0;

		int frameAcc				= 0;
		int breaksAcc				= 0;

		while (this.updateQueue.Count > 0)
		{
			// frameAcc counts tiles. Once it reaches tilesPerFrame the loop yields a frame. On
			// every 61st such yield (breaksAcc counts 0 to 60) it first pushes the colours to the
			// meshes.
			if (frameAcc++ == tilesPerFrame) 
			{
				if (breaksAcc++ == UpdateTileColors_MeshUpdateFrameCount) 
				{
					breaksAcc		= 0;
					UpdateMeshColor();
				}

				frameAcc			= 0;
				yield return null;
			}

			// Indices are tile.index values, which match positions in island.tiles.
			var index				= this.updateQueue.Dequeue();
			var tile				= tiles[index];

			// updateIndex counts tiles in this drain, and together with tileCountY it sets the
			// Rainbow hue.
			SetColor(tile, updateIndex++, tileCountY, this.mode, ref meshIndex, ref colors);
		}

		// This final push lets the last partial batch reach the meshes. Clearing routine lets
		// UpdateTiles start a new drain.
		UpdateMeshColor();
		this.routine = null;
	}

	private void UpdateMeshColor()
	{
		for (int i = 0; i < meshes.Count; i++) 
		{
			meshes[i].colors32 = this.colorArray[i];
		}
	}

	/// <summary>
	/// Recolours a list in order. The list position and length feed Rainbow mode, and meshIndex and
	/// colors carry the cached array across calls.
	/// </summary>
	private void SetColors(IList<Tile> tiles, Mode mode, ref int meshIndex, ref Color32[] colors)
	{
		for (int i = 0, count = tiles.Count; i < count; i++) 
		{
			var tile = tiles[i];
			SetColor(tile, i, count, mode, ref meshIndex, ref colors);
		}
	}

	private void SetColors(IList<Tile> tiles, Mode mode)
	{
		int meshIndex	= -1;
		Color32[] colors = null;
		SetColors(tiles, mode, ref meshIndex, ref colors);
	}

	/// <summary>
	/// meshIndex and colors form a cache held by the caller: the array is reloaded only when a
	/// tile's mesh differs from the previous tile's. A null tile is skipped but still uses up an
	/// update index.
	/// </summary>
	private void SetColor(Tile tile, int updateIndex, int updateCount, Mode mode, ref int meshIndex, ref Color32[] colors)
	{
		if (tile == null) 
		{
			return;
		}

		if (tile.meshIndex != meshIndex) 
		{
			meshIndex	= tile.meshIndex;
			colors		= this.colorArray[meshIndex];
		}

		var color		= this.GetColor(tile, updateIndex, updateCount, mode);
		color			= this.DiscreteDampen(tile, color, mode);

		// All three vertices of the triangle get the same colour, so the tile's interior is one
		// flat colour.
		colors[tile.vertexIndex]		= color;
		colors[tile.vertexIndex+1]		= color;
		colors[tile.vertexIndex+2]		= color;
	}

	private Color32 GetColor(Tile tile, int tileIndex, int tileCount, Mode mode) 
	{
		switch (mode)
		{
		// River and Lake flags take priority over the terrain type.
		case Mode.Normal:
			if (tile.HasFlagAll(Tile.Flag.River))
			{
				return riverColor;
			}
			if (tile.HasFlagAll(Tile.Flag.Lake))
			{
				return lakeColor;
			}
			
			switch (tile.type) 
			{
			case Tile.Type.Desert:
				return desertColor;
			case Tile.Type.Savannah:
				return savannahColor;
			case Tile.Type.DryJungle:
				return dryJungleColor;
			case Tile.Type.Jungle:
				return jungleColor;
			case Tile.Type.Farm:
			case Tile.Type.FarmExtra:
				return farmColor;
			case Tile.Type.MineFloor:
				return mineFloorColor;
			case Tile.Type.MineWall:
				return mineWallColor;
			case Tile.Type.Mountain:
			case Tile.Type.MountainEdge:
				{
					// The snow share rises with height across snowyTileHeightTransition and with
					// collected water relative to waterThresholdForFullSnow, and Color.Lerp clamps
					// it to 0..1. For a transition from 10 to 30, height 20 and water at half the
					// threshold, lerp = 0.5 * 0.5 = 0.25.
					var season			= SeasonManager.values;
					var adjustedHeight	= tile.point.y - season.snowyTileHeightTransition.min;
					var heightRange		= season.snowyTileHeightTransition.max - season.snowyTileHeightTransition.min;
					var lerp			= (adjustedHeight / heightRange) * (water.CollectedWater / Values.water.waterThresholdForFullSnow);

					return Color.Lerp(mountainColor, snowColor, lerp);
				}
			case Tile.Type.Coast:
			case Tile.Type.CoastSeaEdge:
				return coastColor;
			case Tile.Type.Volcanic:
				return volcanicColor;
			default:
				Debug.LogErrorFormat(this, "Unimplemented tile type ({0}) in Colors.GetColor", tile.type);
				return errorColor;
			}
		case Mode.Random:
			// A new hue is drawn every time the tile is recoloured.
			return Color.HSVToRGB(Random.value, 1f, 1f);

		case Mode.Rainbow:			
			// The hue follows the tile's position in the update order. For example, index 25 of
			// 100 gives hue 0.25.
			return Color.HSVToRGB((float)tileIndex / (float)tileCount, 1f, 1f);

		case Mode.Claims:
			return tile.isClaimed ? new Color32(0, 0, 255, 255) : new Color32(255, 255, 255, 255);

		case Mode.DistanceFromWater:
			// The square root lifts small values. A tile at a quarter of maxDistanceToSource sits
			// sqrt(0.25) = 0.5 of the way from white to blue.
			var waterDist = Mathf.Sqrt((float)tile.DistanceFromWater / (float)Values.water.maxDistanceToSource);
			return Color32.Lerp(new Color32(255, 255, 255, 255), new Color32(0, 0, 255, 255), waterDist);

		case Mode.EnergyLevels:
			// The same mapping is used for energy relative to energyCap.min. Energy at or above
			// that value gives full blue.
			var energyLvl = Mathf.Sqrt(tile.Energy / Values.water.energyCap.min);
			return Color32.Lerp(new Color32(255, 255, 255, 255), new Color32(0, 0, 255, 255), energyLvl);

		default:
			Debug.LogError("Unimplemented color mode", this);
			// default(Color32) is all zero, which is transparent black.
			return default(Color32);
		}
	}

	/// <summary>
	/// Terraformed tiles get redEarthColor in every mode. Energy shading applies only in Normal
	/// mode to tiles with neither a River nor a Lake flag.
	/// </summary>
	private Color32 DiscreteDampen(Tile tile, Color32 dryColour, Mode mode)
	{
		if (tile.terraformed)
		{
			return this.redEarthColor;
		}

		if (mode == Mode.Normal && (!tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake)))
		{
			var waterVals = Values.water;

			switch (tile.type) 
			{
			case Tile.Type.Coast:
				{
					// Coast tiles below savannahRange.min are shaded toward a desert and savannah
					// mix, and other Coast tiles toward a savannah and jungle mix. Both results
					// are then blended into the base colour at coastBlend.
					var sandRange		= waterVals.savannahRange.min;
					var savannahEnd		= waterVals.savannahRange.max;

					//=== Desert ===
					if (tile.Energy < sandRange)
					{
	
						var desertMax	= waterVals.desertRangeMax;
						var desertAlpha	= tile.Energy / desertMax;  /* {d}: [0, 1] -> {d} */
						// Progress is rescaled so that desertBlend maps to 0 and 1 stays 1, then
						// cut into bands. Energy at 0.8 of desertRangeMax, with blend 0.4 and 5
						// steps, gives (0.8-0.4)/0.6 = 0.67, which truncates to 3 bands and a
						// factor of 0.6.
						var desertBlendAlpha = (desertAlpha - desertBlend) / (1.0f - desertBlend); /* [0, 1] -> {e_0}; [desertBlend, 1]->[0,1]*/
						var blendStepCount = (int)(discreteSteps * desertBlendAlpha);


						return Color32.Lerp(dryColour, Color32.Lerp(savannahColor, desertColor, (float)blendStepCount / (float)discreteSteps), coastBlend);
					}

					var savannahAlpha	= (tile.Energy - sandRange) / (savannahEnd - sandRange); // x: [0, 1] -> {s}
					var savBlendAlpha	= (savannahAlpha - savannahBlend) / (1.0f - savannahBlend); /* [0, 1] -> {s_0}; [savannahBlend, 1]->[0,1]*/
					var savblendStepCount	= (int)(discreteSteps * savBlendAlpha);

					return Color32.Lerp(dryColour, Color32.Lerp(savannahColor, jungleColor, (float)savblendStepCount / (float)discreteSteps), coastBlend);
				}
			case Tile.Type.Savannah:
				{
					var savannahMin		= waterVals.savannahRange.min;
					var savannahEnd		= waterVals.savannahRange.max;
					var savannahAlpha	= (tile.Energy - savannahMin) / (savannahEnd - savannahMin);

					var savBlendAlpha	= (savannahAlpha - savannahBlend) / (1.0f - savannahBlend); /* [0, 1] -> {s_0}; [savannahBlend, 1]->[0,1]*/
					var blendStepCount	= (int)(discreteSteps * savBlendAlpha);

					// Savannah shifts toward dryJungleColor in steps. For example, blend 0.6 with
					// progress 0.9 gives (0.9-0.6)/0.4 = 0.75, which is 3 of 5 bands and a factor
					// of 0.6.
					return Color32.Lerp(dryColour, dryJungleColor, (float)blendStepCount / (float)discreteSteps);
				}
			case Tile.Type.DryJungle:
				{
					var dryJungleMin	= waterVals.dryJungleRange.min;
					var dryJungleEnd	= waterVals.dryJungleRange.max;
					// DryJungle uses the same stepping through dryJungleRange, shifting toward
					// jungleColor.
					var dryJungleAlpha	= (tile.Energy - dryJungleMin) / (dryJungleEnd - dryJungleMin);

					var dryJBlendAlpha	= (dryJungleAlpha - dryJungleBlend) / (1.0f - dryJungleBlend); /* [0, 1] -> {s_0}; [dryJungleBlend, 1]->[0,1]*/
					var blendStepCount	= (int)(discreteSteps * dryJBlendAlpha);

					return Color32.Lerp(dryColour, jungleColor, (float)blendStepCount / (float)discreteSteps);
				}

			case Tile.Type.Jungle:
				{
					return dryColour;
				}
			
			case Tile.Type.Desert:
				{
					var desertMax	= waterVals.desertRangeMax;
					// Progress is clamped to 0..1, so energy at or above desertRangeMax gives full
					// savannahColor.
					var desertAlpha = Mathf.Clamp01( (tile.Energy / desertMax  - desertBlend) / (1.0f - desertBlend)); /* {d}: [0, 1] -> {d} */
					var blendStepCount = (int)(discreteSteps * desertAlpha);

					return Color32.Lerp(dryColour, savannahColor, (float)blendStepCount / (float)discreteSteps);
				}
			}	
		}
		
		// Tile types without a case here, such as Mountain or Farm, keep the colour from GetColor.
		return dryColour;
	}
}

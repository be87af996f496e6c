/*
 * Shows a terrain tooltip beside the mouse once the mouse has stayed still over the world for
 * timeToDisplay seconds. While the TerrainTooltip option is on, each frame hides the tooltip and
 * restarts the wait when the pointer is over UI, has moved, or points the camera ray near level.
 * Otherwise the tooltip fades in once the timer runs out. Its texts come from the TileInfoGetter's
 * current tile and resource string, and pausing hides it at once by zeroing the CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TileInfoTooltip : MonoBehaviour
{
	// tooltip config
	[SerializeField]
	private float tooltipOffsetX;
	[SerializeField]
	private float tooltipOffsetY;

	[SerializeField]
	private Text tileTypeText;
	[SerializeField]
	private Text tileWaterLevelText = null;
	[SerializeField]
	private Text tileVegetationLevelText = null;
	[SerializeField]
	private Text tileResourceText;

	[SerializeField]
	private TileInfoGetter getter;

	/// <summary>
	/// Counts down in unscaled seconds and is reset to timeToDisplay whenever the tooltip is
	/// hidden.
	/// </summary>
	private float displayTimer;

	[SerializeField]
	private float timeToDisplay;
	private bool tooltipEnabled;

	private Animator anim;
	private CanvasGroup cg;
	private CanvasScaler scaler;

	private Vector3 lastSavedPosition;
	/// <summary>
	/// The last biome label from TileToString; it prefixes ", City" for city tiles and is cleared
	/// when no tile is under the mouse.
	/// </summary>
	private string lastValidBiomeText;

	private void Awake()
	{
		scaler = GetComponentInParent<CanvasScaler>();

		anim = GetComponent<Animator>();
		cg = GetComponent<CanvasGroup>();

		PauseEvent.OnPause += OnPause;
	}

	private void OnDestroy()
	{
		PauseEvent.OnPause -= OnPause;
	}

	private void OnPause()
	{
		if (anim)
			anim.StopPlayback();

		InstaTurnOffToolTip();
	}

	/// <summary>
	/// The fade-out trigger fires only if the tooltip was shown, so calling this every frame does
	/// not re-trigger it; the timer restarts either way.
	/// </summary>
	public void DisableTooltip()
	{
		if (tooltipEnabled)
        {
            anim.SetTrigger("FadeOut");
        }

        tooltipEnabled = false;
		displayTimer = timeToDisplay;
	}

	/// <summary>
	/// Hides without animation by setting the alpha directly.
	/// </summary>
	public void InstaTurnOffToolTip()
	{
		if (cg)
			cg.alpha = 0f;

		tooltipEnabled = false;
		displayTimer = timeToDisplay;
	}

	private void Update()
	{
        if (Options.TerrainTooltip)
        {
            // A ray direction with y above -0.05 is nearly level or points upward, so no tooltip
            // is shown then.
            if ((EventSystem.current.IsPointerOverGameObject() || lastSavedPosition != Input.mousePosition || Camera.main.ScreenPointToRay(Input.mousePosition).direction.y > -0.05))
            {
                DisableTooltip();
            }
            else if (displayTimer <= 0f && !tooltipEnabled)
            {
                anim.SetTrigger("FadeIn");
                tooltipEnabled = true;
            }

            // Unscaled time keeps the countdown independent of Time.timeScale. The tooltip is then
            // placed at the mouse position scaled to reference-resolution units plus the offsets,
            // so mouse x 960 on a 1920-wide screen with a 1280 reference becomes 640.
            if (displayTimer >= 0f)
                displayTimer -= Time.unscaledDeltaTime;

            (this.transform as RectTransform).anchoredPosition = new Vector2((Input.mousePosition.x * scaler.referenceResolution.x / Screen.width) + tooltipOffsetX, (Input.mousePosition.y * scaler.referenceResolution.y / Screen.height) + tooltipOffsetY);

            Tile tile = getter.tile;

            if (tile == null)
                lastValidBiomeText = string.Empty;

            // No tile is treated as open sea, with the fixed water and vegetation texts; for land
            // tiles this method leaves those two texts unchanged.
            bool seaTile = tile == null || tile.height == Tile.Height.BelowSea;
            string text = tile == null ? "Ocean" : TileToString(tile);

            tileTypeText.text = text;

            if (seaTile)
            {
                tileWaterLevelText.text = "Water: Abundant";
                tileVegetationLevelText.text = "Vegetation: Unkown";
            }

            // set and enable resource text if it is not null or empty
            if (getter.resourceString != string.Empty && tile != null && getter.tile.height != Tile.Height.BelowSea)
            {
                tileResourceText.gameObject.SetActive(true);
                tileResourceText.text = getter.resourceString;
            }
            else
            {
                tileResourceText.gameObject.SetActive(false);
            }

            // Saved after the check, so next frame's comparison detects any movement between
            // frames.
            lastSavedPosition = Input.mousePosition;
        }
    }

	/// <summary>
	/// Sea tiles return "Ocean". Tiles without ore that are not cities take a name from their type,
	/// and that name becomes the new lastValidBiomeText.
	/// </summary>
	public string TileToString(Tile tile)
	{
		string str = string.Empty;
		bool seaTile = tile.height == Tile.Height.BelowSea;

		if (seaTile)
		{
			str = "Ocean";
			lastValidBiomeText = str;

			return str;
		}

		if (tile.HasFlagAll(Tile.Flag.River))
		{
			str = "River";
			lastValidBiomeText = str;
		}
		else if (tile.HasFlagAll(Tile.Flag.Lake))
		{
			str = "Lake";
			lastValidBiomeText = str;
		}
		else if (!tile.HasOre() && !tile.IsCity())
		{
			switch (tile.type)
			{
				case Tile.Type.FarmExtra:
					str = "Farm";
					break;

				case Tile.Type.MountainEdge:
					str = "Mountain";
					break;

				case Tile.Type.Desert:
					str = "Desert";
					break;

				case Tile.Type.Savannah:
					str = "Savannah";
					break;

				case Tile.Type.DryJungle:
					str = "Dry Jungle";
					break;

				case Tile.Type.Jungle:
					str = "Jungle";
					break;

				case Tile.Type.Coast:
				case Tile.Type.CoastSeaEdge:
					str = "Coast";
					break;

				case Tile.Type.Volcanic:
					str = "Volcanic";
					break;

				default:
					str = tile.type.ToString();
					break;
			}
			lastValidBiomeText = str;

			return str;
		}
		else
		{
			// Tiles with ore or a city reuse the previous biome label: after hovering Jungle, a
			// city tile without ore shows "Jungle, City", while an ore tile shows just "Jungle".
			if (tile != null)
			{
				if (tile.IsCity())
					str = ", City";

				if (tile.HasOre())
					str = string.Empty;
			}
		}

		return (lastValidBiomeText + str);
	}
}

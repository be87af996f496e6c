/*
 * Lays out a fixed pool of chunk renderers along a spiral every frame and pins one overlay button
 * over each visible chunk. Awake resolves the camera, the parent and the cached rotations. Start
 * spawns chunkCount chunks. Update calls UpdateChunks, which reads the public offset and the
 * button list passed in through SetOverlayButtons. The offset selects a window of at most
 * chunkCount consecutive buttons, and each gets a pool slot from GetChunkIndex, a position,
 * rotation and scale from geometric multipliers, optional clip planes near the window ends, and an
 * alpha fade. Chunks and buttons outside the window are disabled or deactivated.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpiralChunks : MonoBehaviour
{
    public bool cutoffFront { get; private set; }
    public bool cutoffBack { get; private set; }
    /// <summary>
    /// Read every frame as a fractional button index. UpdateChunks clamps it into OffsetInterval,
    /// so the integer part picks the window and the fraction drives the in-between motion and
    /// fades.
    /// </summary>
    public float offset;
    public bool firstChunkPositionIsSet { get; private set; }
    /// <summary>
    /// Usable offsets run from 0 to the last button index, or from 0 to 0 when no buttons are set.
    /// </summary>
    public MinMaxFloat OffsetInterval
    {
        get
        {
            return new MinMaxFloat(0f, overlays.Count > 0 ? overlays.Count - 1 : 0);
        }
    }

    [Tooltip("Uses main camera if none")]
    [SerializeField]
    private Camera camera;

    [Header("Spiral")]
    [SerializeField]
    private float zeroOffset;
    [SerializeField]
    private float spiralWidth;
    [SerializeField]
    private float spiralLengthMultiplier;
    [SerializeField]
    private float spiralWidthMultiplier;
    [SerializeField]
    private float spiralScaleMultiplier;
    [SerializeField]
    private bool spiralCopyWidthToScale;

    [Header("Chunks")]
    [SerializeField]
    private GameObject chunkPrefab;
    [Tooltip("Uses self if none")]
    [SerializeField]
    private Transform chunkParent;
    [SerializeField]
    private Vector3 chunkRotation;
    private Quaternion chunkQuaternion;
    [SerializeField]
    private float chunkSize;
    [SerializeField]
    private int chunkCount;
    /// <summary>
    /// How many buttons before the current offset stay in the window: the first shown button is
    /// floor(offset) minus this value, once that is not negative.
    /// </summary>
    [SerializeField]
    private int chunkCutoffIndex;

    [Header("Overlays")]
    [SerializeField]
    private bool overlayScaleToChunks;
    /// <summary>
    /// Window positions where overlays fade. The front one is shifted down while the window is
    /// still at the start of the list.
    /// </summary>
    [SerializeField]
    private int overlayFadeoutIndexFront;
    [SerializeField]
    private int overlayFadeoutIndexBack; 

    [Header("Clipping planes")]
    [SerializeField]
    private int clipIndexFront;
    [SerializeField]
    private Vector3 planeFrontPosition;
    [SerializeField]
    private Vector3 planeFrontRotation;
    private Quaternion planeFrontQuaternion;

    [Space]
    [SerializeField]
    private int clipIndexBack;
    [SerializeField]
    private Vector3 planeBackPosition;
    [SerializeField]
    private Vector3 planeBackRotation;
    private Quaternion planeBackQuaternion;

    /// <summary>
    /// Pool of chunkCount renderers reused across frames. Inside UpdateChunks a given button always
    /// maps to the same slot, so chunks are recycled rather than respawned as the window slides.
    /// </summary>
    private List<MeshRenderer> chunks;
    /// <summary>
    /// Only the reference is stored, so changes its owner makes to the list show up on the next
    /// frame.
    /// </summary>
    private List<HistoryEventButton> overlays;
    private int enableClippingID, planePosID, planeNormID;
    /// <summary>
    /// World position of the first chunk laid out after Start; captured once and only cleared again
    /// by Start.
    /// </summary>
    private Vector3 firstChunkPosition = Vector3.zero;

    private void Awake()
    {
        if (!camera)
        {
            camera = Camera.main;
        }

        if (!chunkParent)
        {
            chunkParent = transform;
        }

        UpdateQuaternions();
        // Property IDs are cached once for the per-chunk clipping values written in
        // UpdateClipPlane and DisableClipPlane.
        enableClippingID = Shader.PropertyToID("_EnableClipping");
        planePosID = Shader.PropertyToID("_PlanePos1");
        planeNormID = Shader.PropertyToID("_PlaneNorm1");
    }

    private void Start()
    {
        // The list is created here, so FillChunks starts from an empty list and spawns all
        // chunkCount renderers.
        chunks = new List<MeshRenderer>(chunkCount);
        FillChunks();
        cutoffFront = false;
        cutoffBack = false;
        firstChunkPositionIsSet = false;
    }

    private MeshRenderer CreateChunk()
    {
        MeshRenderer chunk = PrefabHelper.Spawn<MeshRenderer>(chunkPrefab, chunkParent);
        return chunk;
    }

    private void FillChunks()
    {
        // Surplus renderers are destroyed from the end first, then the list grows up to chunkCount
        // with new spawns under chunkParent.
        while (chunks.Count > chunkCount)
        {
            Destroy(chunks.Last().gameObject);
            chunks.RemoveLast();
        }

        chunks.Reserve(Mathf.Max(0, chunkCount - chunks.Count));

        while (chunks.Count < chunkCount)
        {
            chunks.Add(CreateChunk());
        }
    }

    public void SetOverlayButtons(List<HistoryEventButton> buttons)
    {        
        overlays = buttons;        
    }

    private void Update()
    {
        UpdateChunks();
    }

    /// <summary>
    /// The Euler fields are converted only here, and only Awake calls this, so later edits to those
    /// fields do not reach the cached quaternions.
    /// </summary>
    private void UpdateQuaternions()
    {
        chunkQuaternion = Quaternion.Euler(chunkRotation);
        planeFrontQuaternion = Quaternion.Euler(planeFrontRotation);
        planeBackQuaternion = Quaternion.Euler(planeBackRotation);
    }

    private void UpdateClipPlane(MeshRenderer mr, Vector3 position, Quaternion rotation)
    {
        // Reading material gives this renderer its own material instance, so the clip values set
        // here affect only this chunk.
        Material mat = mr.material;
        mat.SetFloat(enableClippingID, 1);
        mat.SetVector(planePosID, position);
        mat.SetVector(planeNormID, rotation * Vector3.up);
    }

    private void DisableClipPlane(MeshRenderer mr)
    {
        Material mat = mr.material;
        mat.SetFloat(enableClippingID, 0);
    }

    private static int GetChunkIndex(int index, int offset, int count)
    {
        // Maps a window position to a pool slot, counting backwards. C#'s % keeps the sign of the
        // dividend, so negative results are shifted up. Example: index 1, offset 2, count 5 gives
        // -3 % 5 = -3, then 2.
        int chunkIndex = (-index - offset) % count;

        if (chunkIndex < 0)
        {
            chunkIndex += count;
        }
        return chunkIndex;
    }

    public Vector3 GetChunkScreenPosByIndex(int index)
    {
        return camera.WorldToScreenPoint(firstChunkPosition);
    }

    private void UpdateChunks()
    {
        // Worked case with 10 buttons, chunkCount 5, chunkCutoffIndex 2 and offset 4.3 gives:
        // zeroChunkTime 0.3, zeroIndexLoopRaw 2, zeroChunkIndex 2, rawSpiralIndex 0, zeroIndex 2,
        // zeroChunkIndexLoop 0, and lastIndex and lastModelIndex both 5. Loop positions 0..4
        // therefore show buttons 2..6, and both cutoff flags are true.
        int modelCount = overlays?.Count ?? 0;
        float halfSpiralWidth = spiralWidth / 2f;
        float clampedOffset = Mathf.Clamp(offset, 0, modelCount - 1);
        float zeroChunkTime = clampedOffset - Mathf.Floor(clampedOffset);
        int zeroIndexLoopRaw = Mathf.FloorToInt(clampedOffset) - chunkCutoffIndex;
        int zeroIndexLoop = Mathf.Max(0, zeroIndexLoopRaw);
        // Near the end, with offset 9 in the same setup, zeroChunkIndex stops at 5 (buttons minus
        // chunks) and zeroChunkIndexLoop becomes 2. The loop then starts at position 2 and shows
        // buttons 7..9, and pool positions 0 and 1 are disabled further down.
        int zeroChunkIndexRaw = Mathf.Max(0, modelCount - chunkCount);
        int zeroChunkIndex = Mathf.Min(zeroIndexLoop, zeroChunkIndexRaw);
        // Near the start the raw value is negative, which shortens the window. For example, offset
        // 0.5 gives -2, lastIndex becomes 3, and only buttons 0..2 are shown.
        int rawSpiralIndex = Mathf.Min(zeroIndexLoopRaw, 0);
        int zeroIndex = chunkCutoffIndex + rawSpiralIndex;
        int zeroChunkIndexLoop = Mathf.Max(0, zeroIndexLoop - zeroChunkIndexRaw);
        cutoffFront = zeroIndexLoopRaw >= 0;
        cutoffBack = zeroChunkIndexLoop == 0;
        int lastIndex = chunkCount + rawSpiralIndex;
        int lastModelIndex = Mathf.Clamp(lastIndex, 0, modelCount);

        for (int i = zeroChunkIndexLoop; i < lastModelIndex; i++)
        {
            int spiralIndex = i - zeroChunkIndexLoop;
            int chunkIndex = GetChunkIndex(i, zeroChunkIndex, chunkCount);
            MeshRenderer chunk = chunks[chunkIndex];
            chunk.enabled = true;
            // Positions are relative to the window, and the front plane wins where both ranges
            // overlap.
            if (spiralIndex <= clipIndexFront) // Clip from above
            {
                UpdateClipPlane(chunk, chunkParent.position + planeFrontPosition, chunkParent.rotation * planeFrontQuaternion);
            }
            else if (spiralIndex >= lastIndex - 1 - clipIndexBack) // Clip from below 
            {
                UpdateClipPlane(chunk, chunkParent.position + planeBackPosition, chunkParent.rotation * planeBackQuaternion);
            }
            else // No clip
            {
                DisableClipPlane(chunk);
            }

            // Angle in radians of this button relative to the offset: (button index minus offset)
            // times chunkSize. The button exactly at the offset therefore sits at zeroOffset.
            float chunkOffset = (i - clampedOffset + zeroChunkIndex) * chunkSize;
            float angle = zeroOffset + chunkOffset;
            float chunkTimeSub = (spiralIndex - zeroIndex) * chunkSize;
            float nextChunkTimeSub = ((spiralIndex - 1) - zeroIndex) * chunkSize;
            // Progress between this position and the previous one. In the 4.3 example, position s
            // has chunkOffset (s-2.3)*chunkSize, which lies between (s-2) and (s-3) times
            // chunkSize, so chunkTime is 0.3.
            float chunkTime = Mathf.InverseLerp(chunkTimeSub, nextChunkTimeSub, chunkOffset);
            // Signed distance from the offset in steps (button index minus 4.3 in the example).
            // Each step multiplies radius and scale by their multipliers, so the chunk at the
            // offset gets factor 1.
            float spiralIndexFadeout = spiralIndex - zeroIndex - zeroChunkTime;
            float widthMult = Mathf.Pow(spiralWidthMultiplier, spiralIndexFadeout);
            float scaleMult = Mathf.Pow(spiralScaleMultiplier, spiralIndexFadeout);
            float radius = halfSpiralWidth * widthMult;
            // Depth is zero when the scale factor is 1 and shifts by spiralLengthMultiplier per
            // unit of scale change.
            float maxLength = (scaleMult - 1) * -spiralLengthMultiplier;
            Vector3 pos = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, maxLength);
            // Turns the chunk by its own angle about the z axis, combined with the fixed base
            // rotation.
            Quaternion rot = chunkQuaternion * Quaternion.AngleAxis(-angle * Mathf.Rad2Deg, Vector3.back);
            Vector3 scale = Vector3.one * scaleMult;

            Transform chunkTransform = chunk.transform;
            chunkTransform.localPosition = pos;
            chunkTransform.localRotation = rot;
            chunkTransform.localScale = scale;

            // The overlay index is the loop position plus zeroChunkIndex, the same sum that
            // GetChunkIndex folds into the pool slot.
            HistoryEventButton overlay = overlays[i + zeroChunkIndex];
            overlay.gameObject.SetActive(true);

            if (!firstChunkPositionIsSet)
            {
                firstChunkPosition = chunkTransform.position;
                firstChunkPositionIsSet = true;
            }

            Transform overlayTransform = overlay.transform;
            Vector3 overlayScreenPoint = camera.WorldToScreenPoint(chunkTransform.position);
            // Depth is dropped so the overlay sits at the chunk's projected pixel position.
            overlayScreenPoint.z = 0;
            overlayTransform.position = overlayScreenPoint;
            if (overlayScaleToChunks)
            {
                overlayTransform.localScale = new Vector3(scaleMult, scaleMult, 1);
            }
            else
            {
                overlayTransform.localScale = Vector3.one;
            }

            int fadeoutIndexFront = overlayFadeoutIndexFront + rawSpiralIndex;
            int fadeoutIndexBack = lastIndex - 1 - overlayFadeoutIndexBack;

            // Exactly at a fade index the alpha follows chunkTime, and beyond it the overlay is
            // transparent. The front check runs first.
            if (spiralIndex == fadeoutIndexFront)
            {
                overlay.SetAlpha(1 - chunkTime);
            }
            else if (spiralIndex < fadeoutIndexFront)
            {
                overlay.SetAlpha(0);
            }
            else if (spiralIndex == fadeoutIndexBack)
            {
                overlay.SetAlpha(chunkTime);
            }
            else if (spiralIndex > fadeoutIndexBack)
            {
                overlay.SetAlpha(0);
            }
            else
            {
                overlay.SetAlpha(1);
            }
        }

        // Pool slots for positions before the loop start, and from lastModelIndex up to
        // chunkCount, are disabled. With no buttons set, this disables every chunk and touches no
        // overlay.
        for (int i = 0; i < zeroChunkIndexLoop; i++)
        {
            int chunkIndex = GetChunkIndex(i, zeroChunkIndex, chunkCount);
            MeshRenderer chunk = chunks[chunkIndex];
            chunk.enabled = false;
        }

        for (int i = lastModelIndex; i < chunkCount; i++)
        {
            int chunkIndex = GetChunkIndex(i, zeroChunkIndex, chunkCount);
            MeshRenderer chunk = chunks[chunkIndex];
            chunk.enabled = false;
        }

        // Buttons before and after the window are deactivated, so only the window's buttons stay
        // active.
        for (int i = 0; i < zeroChunkIndexLoop + zeroChunkIndex; i++)
        {
            HistoryEventButton overlay = overlays[i];
            overlay.gameObject.SetActive(false);
        }

        for (int i = lastModelIndex + zeroChunkIndex; i < modelCount; i++)
        {
            HistoryEventButton overlay = overlays[i];
            overlay.gameObject.SetActive(false);
        }
    }
}

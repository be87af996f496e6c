/*
 * Draws a square grid of lines on the y = 0 plane around the point that the centre of the screen
 * looks at. Update casts a ray from this camera through the screen centre onto that plane and
 * stores the hit in lookPosition. OnPostRender then snaps that point to the grid, so the grid
 * moves a whole cell at a time, and emits the lines with GL.
 */
using UnityEngine;

/// <summary>
/// Infinite grid.
/// </summary>
public class InfiniteGrid : MonoBehaviour {

	[SerializeField]
	private Material material;
	[SerializeField]
	private int gridCount = 5;
	[SerializeField]
	private float gridSize = 1.0f;

	private Vector3 lookPosition;
	private Camera cam;
	private new Plane world = new Plane(Vector3.up, Vector3.zero);

	/// <summary>
	/// Init.
	/// </summary>
	void Awake() {
		this.cam = this.GetComponent<Camera>();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2,0));
		float distance;
		world.Raycast(ray, out distance);
		this.lookPosition = ray.GetPoint(distance);
	}

	/// <summary>
	/// After rendering.
	/// </summary>
	void OnPostRender() {
		// Calculate grids
		GL.PushMatrix();
		material.SetPass(0);
		GL.Begin(GL.LINES);
		Vector3 gridCenter = new Vector3(this.Round(this.lookPosition.x), 0, this.Round(this.lookPosition.z));
		// i runs from -gridCount + 1 to gridCount, giving 2 * gridCount lines each way; with
		// gridCount 5 and gridSize 1, offsets run from -4.5 to 4.5.
		for( var i = -this.gridCount + 1; i < this.gridCount + 1; i++ ) {
			GL.Vertex( gridCenter + new Vector3(i * gridSize - 0.5f * gridSize, 0, this.gridCount * gridSize - 0.5f * gridSize) );
			GL.Vertex( gridCenter + new Vector3(i * gridSize - 0.5f * gridSize, 0, -this.gridCount * gridSize + 0.5f * gridSize) );

			GL.Vertex( gridCenter + new Vector3(this.gridCount * gridSize - 0.5f * gridSize,0, i * gridSize - 0.5f * gridSize) );
			GL.Vertex( gridCenter + new Vector3(-this.gridCount * gridSize + 0.5f * gridSize,0, i * gridSize - 0.5f * gridSize) );
		}
		GL.End();
		GL.PopMatrix();
	}

	/// <summary>
	/// Round the specific x.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	private float Round(float x) {
		// Snaps to the nearest multiple of gridSize, e.g. 2.7 with gridSize 1 gives 3.
		return Mathf.Round( x / gridSize ) * gridSize;
	}
}

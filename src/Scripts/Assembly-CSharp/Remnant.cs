/*
 * Plays out a tree remnant's decay through a delegate that Update calls every frame. Degrade steps
 * through the models at a fixed interval, Wait holds the last model for the remaining lifetime,
 * and Sink lowers the object along a curve and then destroys it.
 */
using UnityEngine;

/// <summary>
/// Tree remnant.
/// arboreal
/// </summary>
public class Remnant : MonoBehaviour
{
	[SerializeField] private RemnantValues values;
	[SerializeField] GameObject[] models;

	private float timer;
	private float awakeTime;
	private int activeModelIndex;
	private bool enableDegrading;
	private float waitTime;
	private System.Action update;
	private Vector3 origin;

	private void Start ()
	{
		for (int i = 0; i < models.Length; i++)
        {
			models [i].SetActive (i == 0);
        }

		if (models.Length < 2) {
			// With fewer than two models there is nothing to swap, so Update stops and the object
			// is never sunk or destroyed.
			this.enabled = false;
		}

		// With the default values and 3 models, 200 - 60*3 - 2 leaves 18 seconds of waiting; a
		// negative result is clamped to 0.
		this.waitTime = 
			Mathf.Clamp (
				values.TotalLifetime - (values.ModelChangeInterval * models.Length) - values.SinkTime, 
				0, 
				float.MaxValue);

		this.update = Degrade;
		this.origin = transform.position;
	}

	private void Update()
    {
		update ();
    }

	private void Degrade ()
	{
		timer += Time.deltaTime;
		if (timer >= values.ModelChangeInterval && activeModelIndex != models.Length-1)
        {
			timer = 0;
			models [activeModelIndex].SetActive (false);
			if (activeModelIndex < models.Length - 1)
            {
				activeModelIndex++;
            }
			models [activeModelIndex].SetActive (true);

			if (activeModelIndex == models.Length - 1)
            {
				timer = 0;
				this.update = Wait;
            }
        }
	}

	private void Wait ()
	{
		timer += Time.deltaTime;
		if (timer >= waitTime) {
			timer = 0;
			this.update = Sink;
		}
	}

	private void Sink ()
	{
		timer += Time.deltaTime;
		// timer / SinkTime normalizes progress to 0..1 for the curve, and offsets are applied from
		// the saved origin, so they do not build up from frame to frame.
		transform.position = origin + (Vector3.down * values.SinkCurve.Evaluate (timer/values.SinkTime) * values.SinkMagnitude);
		if (timer >= values.SinkTime) {
			Destroy (gameObject);
		}
	}
}

/*
 * Keeps one instance of each worker prefab under a shared parent and shows only the one for the
 * current FollowerModel, exposing its animation and sound components. Only the active model is
 * serialized with protobuf, so Init rebuilds the instances and applies it again. The
 * KilledByAnimal extension groups the three animal causes of death.
 */
using System.ComponentModel;
using ProtoBuf;
using UnityEngine;

public static class CauseOfDeathExtensions
{
	public static bool KilledByAnimal(this CauseOfDeath source)
	{
		return source == CauseOfDeath.KilledByHippo || source == CauseOfDeath.KilledByHyena || source == CauseOfDeath.KilledByLion;
	}
}

[ProtoContract]
public class FollowerModels : MonoBehaviour
{
	[Tooltip("Uses self if empty")]
	[SerializeField]
	private Transform parent;
	[SerializeField]
	private GameObject farmerPrefab;
	[SerializeField]
	private GameObject minerPrefab;
	[SerializeField]
	private GameObject lovemakerPrefab;
	[SerializeField]
	private GameObject cannibalPrefab;
	[SerializeField]
	private GameObject settlerPrefab;
	[SerializeField]
	private GameObject hunterPrefab;
	[SerializeField]
	private GameObject warriorPrefab;
	[SerializeField]
	private GameObject socialiserPrefab;
	[SerializeField]
	private GameObject spearFisherPrefab;
	[SerializeField]
	private GameObject fishFeederPrefab;
	[SerializeField]
	private GameObject terraformerPrefab;
	[SerializeField]
	private GameObject builderPrefab;

	private GameObject[] models;

	[ProtoMember(1), DefaultValue(FollowerModel.None)]
	private FollowerModel active = FollowerModel.None;

	public FollowerModel current
	{
		get { return active; }
	}

	public FollowerAnimation animation { get; private set; }

	public WorkerSound sound { get; private set; }

	private void Awake()
	{
		// Defaults to this transform. Awake must run before Init so the instances get a parent.
		if (!parent)
			parent = transform;
	}

	public void Init()
	{
		InitModels();
		Switch(active, true);
	}

	private void InitModels()
	{
		// The array order must match the FollowerModel numeric values, because Switch indexes it
		// with (int)active.
		models = Memory.NewArray(
			InitWorker(farmerPrefab),
			InitWorker(minerPrefab),
			InitWorker(lovemakerPrefab),
			InitWorker(cannibalPrefab),
			InitWorker(settlerPrefab),
			InitWorker(hunterPrefab),
			InitWorker(warriorPrefab),
			InitWorker(socialiserPrefab),
			InitWorker(spearFisherPrefab),
			InitWorker(fishFeederPrefab),
			InitWorker(terraformerPrefab),
			InitWorker(builderPrefab)
		);
	}

	private GameObject InitWorker(GameObject prefab)
	{
		var instance = Instantiate(prefab, parent, false);
		// Each instance's animation follows the shared parent, not its own transform.
		instance.GetComponent<FollowerAnimation>().Init(parent);
		return instance;
	}

	public void Switch(FollowerModel model, bool force = false)
	{
		// Keep never changes the model unless force is set, and with force, Keep shows the current
		// model again.
		if (model != FollowerModel.Keep && model != active || force)
		{
			if (models != null)
			{
				for (int i = models.Length, j = 0; j < i; j++)
				{
					// Every model is hidden first, so at most one stays active.
					models[j].SetActive(false);
				}
			}
			if (model != FollowerModel.Keep)
			{
				active = model;
			}
			if (models != null && active != FollowerModel.None)
			{
				var model2 = models[(int)active];
				model2.SetActive(true);
				animation = model2.GetComponent<FollowerAnimation>();
				sound = model2.GetComponent<WorkerSound>();
			}
			else
			{
				// None, or a Switch before Init, clears both references.
				animation = null;
				sound = null;
			}
		}
	}
}

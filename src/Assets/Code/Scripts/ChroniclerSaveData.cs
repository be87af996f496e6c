/*
 * Builds, writes and reads end-of-run save files kept in a graveyard folder under Unity's
 * persistent data path. CreateData bundles a small rendered screenshot and the run's statistics
 * into a Header, and its history events and statistics into a Body. Save writes the header with a
 * Base128 length prefix and then the body up to the stream's end, so LoadHeader can read just the
 * header for listings while Load reads both in the same order. Init must run before any save or
 * load, because every serializer call goes through the model it builds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using HistoryEvents;

using ProtoBuf;
using ProtoBuf.Meta;

using Object = UnityEngine.Object;

public static class ChroniclerSaveData
{
	/// <summary>
	/// Protobuf type model used by every save and load; it stays null until Init runs.
	/// </summary>
	private static RuntimeTypeModel model;

	public const string SaveFolder = "graveyard";
	public const string Extension = ".grv";

	private const string SearchPattern = "*" + Extension;

	[ProtoContract]
	public class Header
	{
		[ProtoMember(1)] public int major;
		[ProtoMember(2)] public int minor;
		[ProtoMember(3)] public long date;
		[ProtoMember(4)] public int secondsPlayed;
		[ProtoMember(5)] public int followerCount;
		[ProtoMember(6)] public int cityCount;
		[ProtoMember(7)] public CauseOfDeath lastDeath;
		[ProtoMember(8)] public int cycleCount;
		/// <summary>
		/// Pixels of a 150 × 150 capture, so 22,500 entries, in the order GetPixels32 returns them.
		/// </summary>
		[ProtoMember(9)] public Color32[] screenshot;
		
		/// <summary>
		/// Read from PlayerPrefs at save time; 0 when the key was never set.
		/// </summary>
		[ProtoMember(10)] public int playthrough;

		public const int ScreenshotWidth = 150;
		public const int ScreenshotHeight = 150;

		public const string PlaythroughKey = "Playthrough";
	}

	[ProtoContract]
	public class Body
	{
		[ProtoMember(1)] public HistoryEvent[] historyEvents;
		[ProtoMember(2)] public StatisticsData statistics;
	}

	public class Data
	{
		public Header header;
		public Body body;
	}

	public static void Init()
	{
		model = TypeModel.Create();
		// Types reached from Header or Body are added on demand, but only if they carry
		// ProtoContract.
		model.AutoAddMissingTypes = true;
		model.AutoAddProtoContractTypesOnly = true;

		SaveData.AddUnityTypes(model);

		model.Add(typeof(Header), true);
		model.Add(typeof(Body), true);
	}

	/// <summary>
	/// Creates the folder if needed and returns a full path; e.g. "run3" gives
	/// persistentDataPath/graveyard/run3.grv.
	/// </summary>
	public static string GetPath(string name)
	{
		var path = Path.Combine(Application.persistentDataPath, SaveFolder);
		var directoryInfo = new DirectoryInfo(path);
		if (!directoryInfo.Exists)
			directoryInfo.Create();

		path = Path.Combine(path, string.Format("{0}{1}", name, Extension));
		return path;
	}

	public static FileInfo[] GetAllFiles()
	{
		var path = Path.Combine(Application.persistentDataPath, SaveFolder);
		var directoryInfo = new DirectoryInfo(path);
		if (!directoryInfo.Exists)
			directoryInfo.Create();

		// Only files ending in .grv are returned, in whatever order the file system reports.
		var files = directoryInfo.GetFiles(SearchPattern);
		return files;
	}

	public static Data CreateData(SaveDataContext context)
	{
		var position0 = context.map.FirstCityPosition;
		var position1 = context.world.islands[0].transform.position;
		var position2 = context.world.islands[1].transform.position;
		var position3 = context.world.islands[2].transform.position;
		// Sums the vectors from the first three islands to the first city, so the camera sits 90
		// units out on the side away from the islands plus 40 up, looking back at the city. Needs
		// at least three islands.
		var direction = 90f * (position0 - position1 + position0 - position2 + position0 - position3).normalized + 40f * Vector3.up;
		var position = position0 + direction;
		var rotation = Quaternion.LookRotation(-direction, Vector3.up);
		var texture = Screenshot(position, rotation, fieldOfView: 80, pixelWidth: Header.ScreenshotWidth, pixelHeight: Header.ScreenshotHeight, TextureFormat.RGB24, mipmap: false);
		var screenshot = texture.GetPixels32();

		// GetPixels32 returns a new array, so the texture can be destroyed before the pixels are
		// stored.
		Object.Destroy(texture);

		// The version is written as 1.2, the date via DateTime.ToBinary, and play time as whole
		// seconds floored from unscaled total time.
		var data = new Data()
		{
			header = new Header()
			{
				major = 1,
				minor = 2,
				date = DateTime.Now.ToBinary(),
				secondsPlayed = Mathf.FloorToInt(context.gameTime.unscaledTotalTime),
				followerCount = context.statistics.Data.totalFollowerCount,
				cityCount = context.statistics.Data.totalCityCount,
				lastDeath = context.statistics.Data.lastCauseOfDeath,
				cycleCount = context.statistics.Data.cycleCount,
				screenshot = screenshot,
				playthrough = PlayerPrefs.GetInt(Header.PlaythroughKey)
			},
			body = new Body()
			{
				statistics = context.statistics.Data,
				historyEvents = HistoryManager.GetInstance().historyEvents.ToArray(),
			},
		};

		return data;
	}

	private static Texture2D Screenshot(Vector3 position, Quaternion rotation, float fieldOfView, int pixelWidth, int pixelHeight, TextureFormat format, bool mipmap)
	{
		// A temporary camera renders once into a render texture; it is disabled so it does not
		// render again by itself, and it copies the main camera's culling mask so the same layers
		// appear.
		var camera = new GameObject().AddComponent<Camera>();
		var renderTexture = new RenderTexture(pixelWidth, pixelHeight, 0);
		camera.transform.position = position;
		camera.transform.rotation = rotation;
		camera.fieldOfView = fieldOfView;
		camera.rect = new Rect(0, 0, 1, 1);
		camera.targetTexture = renderTexture;
		camera.cullingMask = Camera.main.cullingMask;
		camera.enabled = false;
		camera.Render();
		camera.targetTexture = null;
		Object.Destroy(camera.gameObject);

		// ReadPixels copies from the active render texture, so it is set first and cleared
		// afterwards; Apply then uploads the copied pixels.
		RenderTexture.active = renderTexture;
		var texture = new Texture2D(pixelWidth, pixelHeight, format, mipmap);
		texture.ReadPixels(new Rect(0, 0, pixelWidth, pixelHeight), 0, 0);
		texture.Apply();
		RenderTexture.active = null;
		Object.Destroy(renderTexture);

		return texture;
	}

	#region Save/Load
	public static bool Save(Stream output, Data data)
	{
		try
		{
			// The header goes first with a varint length prefix tagged as field 1, so readers can
			// stop after it; the body follows unprefixed and runs to the end of the stream.
			model.SerializeWithLengthPrefix(output, data.header, typeof(Header), PrefixStyle.Base128, fieldNumber: 1);
			model.Serialize(output, data.body);
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			return false;
		}

		return true;
	}

	public static bool Load(Stream input, out Data data)
	{
		data = Memory.New<Data>();
		data.header = LoadHeader(input);
		if (data.header == null)
		{
			data = null;
			return false;
		}

		try
		{
			// Continues from where LoadHeader stopped and reads to the end of the stream.
			data.body = (Body)model.Deserialize(input, null, typeof(Body));
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			data = null;
			return false;
		}

		return true;
	}

	public static Header LoadHeader(Stream input)
	{
		try
		{
			// Any failure, such as a truncated or foreign file, is logged and becomes a null
			// header.
			var header = (Header)model.DeserializeWithLengthPrefix(input, null, typeof(Header), PrefixStyle.Base128, fieldNumber: 1);
			return header;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}

		return null;
	}

	public static bool Save(string path, Data data)
	{
		try
		{
			// FileMode.Create overwrites an existing save at the same path; only a missing file is
			// caught below, and other IO errors reach the caller.
			using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
				return Save(stream, data);
		}
		catch (FileNotFoundException exception)
		{
			Debug.LogWarning(exception);
		}

		return false;
	}

	public static bool Load(string path, out Data data)
	{
		try
		{
			using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				return Load(stream, out data);
		}
		catch (FileNotFoundException exception)
		{
			Debug.LogWarning(exception);
		}

		data = null;
		return false;
	}

	public static Header LoadHeader(string path)
	{
		try
		{
			using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				return LoadHeader(stream);
		}
		catch (FileNotFoundException exception)
		{
			Debug.LogWarning(exception);
		}

		return null;
	}

	public static bool Delete(string path)
	{
		try
		{
			// File.Delete does not throw for an absent file in an existing folder, so true is also
			// returned for a name that never existed.
			File.Delete(path);
			return true;
		}
		catch (DirectoryNotFoundException exception)
		{
			Debug.LogErrorFormat("Error when deleting chronicler save - {0}", exception);
		}
		catch (IOException exception)
		{
			Debug.LogErrorFormat("Error when deleting chronicler save - {0}", exception);
		}
		return false;
	}
	#endregion
}

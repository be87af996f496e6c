// The save area's jobs through Host's scenes: the game saves on quit and Continue restores it; the last follower's
// death writes a graveyard record and the end screen tells its story; the graveyard lists and deletes records; the
// underworld shows the advisors and the chronicler's time map. Then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using ProtoBuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Crest.Tests
{
	public class SaveTests
	{
		/// <summary>What a saved game holds: time, cities, followers (their homes and ages), commandments, the chronicle.</summary>
		static string World()
		{
			var map = Map.current;
			var time = GameTime.GetInstance();
			return "time " + GameTime.GetTotalTime + " ages " + time.totalAges + " periods " + time.totalPeriods
				+ " | cities " + string.Join(",", map.cities.Select(c => c.CityName + "@" + c.centerTile.x + "," + c.centerTile.y))
				+ " | followers " + string.Join(",", map.followers.Select(f => f.name + "@" + f.homeTile.x + "," + f.homeTile.y + " " + f.age))
				+ " | commandments " + string.Join(",", map.cmdManager.commandments)
				+ " | history " + HistoryManager.GetInstance().historyEvents.Count;
		}

		/// <summary>Where the followers stand.</summary>
		static Vector3[] Positions()
		{
			return Map.current.followers.Select(f => f.transform.position).ToArray();
		}

		static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		static Toggle Toggle(string name)
		{
			return GameObject.Find("Canvas/TimeSpeed/" + name).GetComponent<Toggle>();
		}

		[Fact]
		public void QuitSavesTheGameAndContinueRestoresTheSameWorld()
		{
			string saved;
			Vector3[] positions;
			string data;
			using (var play = new Play("Game", seed: 1, input: new[] { "wait 60", "press F1", "wait 2", "press F2", "wait 12", "press Space" }))
			{
				data = play.DataDir;
				play.Frames(70);
				Assert.True(Toggle("Speed1").isOn);	// the speed a new game runs at
				// a trade on its way: the deal is held by both cities and by the trader's action
				Map.current.cities[0].cProps.trade.ForceStartTrade(Map.current.cities[1]);
				// a follower on its way to its city's monument, which the city holds too
				var city = Map.current.cities[0];
				city.followers[0].agent.AddOrder(Skynet.FollowerOrder.Create().SetAndClear(Skynet.Task.Move)
					.AddAction(Skynet.Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, city.cProps.monument)));
				play.Frames(5);
				saved = World();
				positions = Positions();
				Assert.NotEmpty(Map.current.cmdManager.commandments);
			}	// the end of the run: OnApplicationQuit saves

			Assert.True(File.Exists(Path.Combine(data, "saves", "Crest.sav")));
			using (var play = new Play("Menu", seed: 2, dataDir: data, input: new[] { "wait 2", "click Canvas/Menu/Continue" }))
			{
				for (int frame = 0; frame < 300 && !play.Log.Contains("Loading (100 %): Done"); frame++) play.Frames(1);

				Assert.Equal(saved, World());
				Assert.Same(Map.current.cities[0].cProps.trade.activeTradeDeals.Single(), Map.current.cities[1].cProps.trade.activeTradeDeals.Single());
				Assert.Same(Map.current.cities[0].GetComponent<CityMonument>(), Map.current.cities[0].cProps.monument);
				Assert.All(Positions().Zip(positions), p => Assert.InRange(Vector3.Distance(p.First, p.Second), 0f, 0.5f));	// (a frame's walk)
				Assert.Equal(0, Engine.ExceptionCount);
				// it was saved paused in the rain season (seed 1): paused it comes back, with a snow cloud over each island
				Assert.True(Toggle("Pause").isOn);
				Assert.Equal(SeasonType.Rain, SeasonManager.instance.CurrentSeasonType);
				var clouds = UnityEngine.Object.FindObjectsOfType<SnowCloud>();
				Assert.All(global::World.GetInstance().islands, i => Assert.Single(clouds, c => Mathf.Abs(c.transform.position.x - i.transform.position.x)
					+ Mathf.Abs(c.transform.position.z - i.transform.position.z) < 0.01f));
				// Space goes on at speed 1
				float time = GameTime.GetTotalTime;
				UnityEngine.Input.Play(new[] { "press Space" });
				play.Frames(20);
				Assert.True(GameTime.GetTotalTime > time);
				Assert.True(Toggle("Speed1").isOn);
				// the game's start stays the first city's ground when a city is founded on other ground (as F2 founds one)
				var island = Map.current.cities[0].island;
				var start = Map.current.cities[0].centerTile.type;
				var location = Enumerable.Range(0, 100).Select(_ => IslandGetters.FindAnyCityLocation(island))
					.First(l => l.HasValue && l.Value._1.type != start).Value;
				Map.current.CreateCity(island, location._1, location._2.ToList(), Map.current.CreateFollowerDomain(location._1));
				Assert.Equal(start, Statistics.GetInstance().Data.startLocation);
			}
		}

		[Fact]
		public void WhenTheLastFollowerDiesTheGraveyardRecordIsWrittenAndTheEndScreenTellsItsStory()
		{
			using (var play = new Play("Game", seed: 1, input: new[] { "wait 150", "click Canvas/GameOver/Continue" }))
			{
				play.Frames(60);
				var cityName = Map.current.cities[0].CityName;
				Assert.True(SaveDataContext.Get().SaveCurrentGame());
				foreach (var follower in Map.current.followers.ToList()) follower.Kill(CauseOfDeath.OldAge);
				play.Frames(90);

				var record = Assert.Single(Directory.GetFiles(Path.Combine(play.DataDir, "graveyard"), "*.grv"));
				var header = ChroniclerSaveData.LoadHeader(record);
				Assert.Equal(4, header.followerCount);
				Assert.Equal(CauseOfDeath.OldAge, header.lastDeath);
				Assert.Empty(SaveFile.Get().GetAll());	// a dead world is not continued
				Assert.True(GameObject.Find("Canvas/GameOver").activeInHierarchy);

				play.Frames(40);

				Assert.Equal("EndScreen", SceneManager.GetActiveScene().name);
				Assert.NotEqual("", Text("Canvas/EndScreen/Title"));
				Assert.Contains("of " + cityName, Text("Canvas/EndScreen/Story"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void TheGraveyardListsTheRecordsAndDeletesOne()
		{
			var data = Path.Combine(Path.GetTempPath(), "crest-test-" + Guid.NewGuid().ToString("N"));
			var folder = Directory.CreateDirectory(Path.Combine(data, ChroniclerSaveData.SaveFolder)).FullName;
			ChroniclerSaveData.Init();
			var record = Path.Combine(folder, "20240101120000.grv");
			ChroniclerSaveData.Save(record, new ChroniclerSaveData.Data
			{
				header = new ChroniclerSaveData.Header { major = 1, minor = 2, date = DateTime.Now.ToBinary(), secondsPlayed = 600,
					followerCount = 12, cityCount = 3, cycleCount = 2, lastDeath = CauseOfDeath.Drowned, screenshot = new Color32[150 * 150] },
				body = new ChroniclerSaveData.Body { historyEvents = new HistoryEvents.HistoryEvent[0], statistics = new StatisticsData() },
			});
			var broken = Path.Combine(folder, "broken.grv");
			File.WriteAllText(broken, "not a record");

			using (var play = new Play("Menu", dataDir: data, input: new[] { "wait 2", "click Canvas/Menu/Graveyard", "wait 2",
				"click Canvas/Graveyard/Records/Record(Clone)/Delete", "wait 2", "click Canvas/Graveyard/Dialog/Yes" }))
			{
				play.Frames(4);

				Assert.False(File.Exists(broken));
				Assert.StartsWith("12 followers, 3 cities, 2 cycles", Text("Canvas/Graveyard/Records/Record(Clone)/Statistics"));
				Assert.Equal("1. Died in the water", Text("Canvas/Graveyard/Records/Record(Clone)/Heading"));

				play.Frames(6);

				Assert.False(File.Exists(record));
				Assert.Null(GameObject.Find("Canvas/Graveyard/Records/Record(Clone)"));
			}
		}

		[Fact]
		public void TheUnderworldShowsTheAdvisorsAndTheChroniclersTimeMap()
		{
			using (var play = new Play("Game", seed: 1, input: new[] { "wait 70", "click Canvas/AdvisorScreenButton", "wait 80",
				"click UnderworldCanvas/Advisors/Advisor0", "wait 10", "click UnderworldCanvas/SwitchScreen", "wait 80", "wheel 1", "wait 60",
				"click UnderworldCanvas/Overworld", "wait 90" }))
			{
				// a follower of a city with a doctrine dies: its doctrine gets an advisor, and the advisors' button opens
				play.Frames(60);
				var city = Map.current.cities[0];
				city.cProps.doctrine.GiveRandomDoctrine();
				city.followers[0].Kill(CauseOfDeath.OldAge);
				play.Frames(97);

				Assert.Null(GameObject.Find("Canvas"));	// the overworld's UI is hidden
				Assert.Contains(city.cProps.doctrine.Type.ToString(), Text("UnderworldCanvas/Advisors/Advisor0/SpeechBubble/Text"));
				Assert.Equal(0f, Time.timeScale);

				play.Frames(140);

				var history = HistoryManager.GetInstance().historyEvents;
				Assert.Equal(history.Count, TimeMapGUI.instance.historyEventButtons.Count);
				var told = ChroniclerScreen.instance.currentEvent;
				Assert.Contains(told, history);
				Assert.Equal(told.title, Text("UnderworldCanvas/Chronicler/Overview/Title"));
				Assert.Equal(told.text, Text("UnderworldCanvas/Chronicler/SpeechBubble/Text"));

				play.Frames(90);

				Assert.NotNull(GameObject.Find("Canvas"));
				Assert.Equal(1f, Time.timeScale);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void OnlyASaveOfThisVersionIsOffered()
		{
			Assert.Equal(SaveData.SupportResult.FailedToLoad, SaveData.IsSupported(null));
			Assert.Equal(SaveData.SupportResult.Supported, SaveData.IsSupported(new SaveData.Header { major = Version.MAJOR, minor = Version.MINOR }));
			Assert.Equal(SaveData.SupportResult.Supported, SaveData.IsSupported(new SaveData.Header { major = Version.MAJOR, minor = Version.MINOR - 1 }));
			Assert.Equal(SaveData.SupportResult.UnsupportedVersion, SaveData.IsSupported(new SaveData.Header { major = Version.MAJOR, minor = Version.MINOR + 1 }));
			Assert.Equal(SaveData.SupportResult.UnsupportedVersion, SaveData.IsSupported(new SaveData.Header { major = Version.MAJOR + 1 }));

			// a save file of another version, and one that is no save at all, are not continued: the menu does not offer Continue
			var data = Path.Combine(Path.GetTempPath(), "crest-test-" + Guid.NewGuid().ToString("N"));
			var folder = Directory.CreateDirectory(Path.Combine(data, "saves")).FullName;
			using (var file = File.Create(Path.Combine(folder, "Crest.sav")))
			{
				Serializer.SerializeWithLengthPrefix(file, new SaveData.Header { major = Version.MAJOR + 1, date = DateTime.Now.ToBinary() }, PrefixStyle.Base128, 1);
			}
			File.WriteAllText(Path.Combine(folder, "2.sav"), "not a save");
			using (var play = new Play("Menu", dataDir: data))
			{
				Assert.Null(SaveFile.Get().GetLastSavePath());
				Assert.False(GameObject.Find("Canvas/Menu/Continue").GetComponent<Button>().interactable);
			}
		}
	}
}

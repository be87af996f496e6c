using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Crest.Tests
{
	/// <summary>
	/// Plays the game's scenes through Play with scripted input. Each "wait n" in a script holds
	/// the next step back n frames, and the counts passed to play.Frames are lined up with those
	/// waits.
	/// </summary>
	public class RestTests
	{
		// The new game has loaded and the first city's bulletin shows by this frame (seed 1).
		const int Loaded = 80;

		/// <summary>
		/// Fails with the path in the message when the object is missing, so a renamed UI path
		/// reads as such and not as a null reference later on.
		/// </summary>
		static T Find<T>(string path) where T : Component
		{
			var go = GameObject.Find(path);
			Assert.True(go != null, path + " is not in the scene");
			return go.GetComponent<T>();
		}

		/// <summary>
		/// Null when the source has played no one-shot yet, so an Assert.Equal against a clip name
		/// fails instead of throwing.
		/// </summary>
		static string LastSound(string path)
		{
			var clip = Find<AudioSource>(path).lastOneShotClip;
			return clip != null ? clip.name : null;
		}

		static Vector3 Flat(Vector3 v)
		{
			// The direction along the ground. Height is dropped before normalizing, so a dot
			// product with it measures ground travel only. A camera looking straight down gives
			// the zero vector.
			return new Vector3(v.x, 0f, v.z).normalized;
		}

		/// <summary>Where the camera looks at the ground (height 0).</summary>
		static Vector3 Focus()
		{
			var t = Camera.main.transform;
			// A ray against the plane y = 0. At height 30 looking down with forward.y = -0.5, the
			// ground is 60 units along forward. This needs forward.y below zero; a level or upward
			// view gives no point.
			return t.position + t.forward * (t.position.y / -t.forward.y);
		}

		[Fact]
		public void TheWorldIsHeardAndTheNewestBulletinOpensItsCity()
		{
			var input = new[] { "wait " + Loaded, "click Canvas/TimeSpeed/Speed3", "wait 2", "click Canvas/BulletinBoard/NewMessage/Message/Action",
				"wait 2", "click Canvas/BulletinBoard/Open", "wait 2", "click Canvas/BulletinBoard/MessageList/Messages/BulletinMessage(Clone)/Remove" };
			using (var play = new Play("Game", seed: 11, input: input))
			{
				// One frame past Loaded, so the Speed3 click after the wait has been handled.
				play.Frames(Loaded + 1);

				// the music plays a song of the playlist, the wind and the ground under the camera sound
				var music = Find<MusicPlaylist>("Managers/Music");
				Assert.True(music.CurrentlyUsedSource.isPlaying);
				Assert.StartsWith("Song", music.CurrentlyUsedSource.clip.name);
				Assert.True(music.CurrentlyUsedSource.volume > 0f);
				var ambience = Find<EnvironmentalSoundManager>("Managers/Ambience").environmentSounds;
				Assert.All(ambience, s => Assert.True(s.audioSource.isPlaying));
				Assert.True(ambience.Single(s => s.type == EnvironmentalSoundManager.Type.Wind).audioSource.volume > 0f);
				Assert.Contains(ambience, s => s.type != EnvironmentalSoundManager.Type.Wind && s.audioSource.volume > 0f);
				// animals near the camera are heard on their clips' events
				Assert.Contains(Object.FindObjectsOfType<AnimalSound>(), a => a.GetComponents<AudioSource>().Any(s => s.lastOneShotClip != null));

				// the fastest speed: a click, the 3D world pitched up and filtered
				Assert.Equal("clickLight", LastSound("Managers/SFXPlayer"));
				var mixer = Find<SFXSpeedControl>("Managers/Music").audioMixer;
				Assert.True(mixer.GetFloat("3dWorldPitch", out float pitch));
				// At speed 3 the pitch is exactly 3, so the floats compare exactly.
				Assert.Equal(3f, pitch);
				Assert.True(mixer.GetFloat("3dWorldHighpassCutoff", out float cutoff));
				Assert.Equal(2000f, cutoff);

				// the newest bulletin tells of the first city; its button selects the city and takes the camera there
				var city = Map.current.cities[0];
				Assert.Equal("A new city", Find<Text>("Canvas/BulletinBoard/NewMessage/Message/Title").text);
				Assert.StartsWith(city.CityName + " was founded", Find<Text>("Canvas/BulletinBoard/NewMessage/Message/Description").text);
				// This is the "wait 2" before the bulletin's button, whose click plays the
				// positive notification.
				play.Frames(2);
				Assert.Equal("notificationPositive", LastSound("Managers/SFXPlayer"));
				Assert.True(GameObject.Find("Canvas/RightWindows/CityPopup") != null);
				Assert.Equal(city.CityName.ToUpper(), Find<Text>("Canvas/RightWindows/CityPopup/Name/Text").text);
				// Within a unit of the city's centre, measured on the ground plane the camera
				// looks at.
				Assert.InRange(Vector3.Distance(Focus(), new Vector3(city.centerTile.point.x, 0f, city.centerTile.point.z)), 0f, 1f);

				// the list shows every message, newest first; a message can be removed
				play.Frames(2);
				var list = GameObject.Find("Canvas/BulletinBoard/MessageList/Messages").transform;
				// Opening the list shows both messages and marks them read, so the count below
				// drops to 0.
				Assert.Equal(2, list.childCount);
				Assert.Equal("A new city", list.GetChild(0).Find("Title").GetComponent<Text>().text);
				Assert.Equal("0", Find<Text>("Canvas/BulletinBoard/MessageCount").text);
				// The Remove click from the first script takes one message out.
				play.Frames(2);
				Assert.Equal(1, list.childCount);
				// the list closes again (its animator's closing clip hides it)
				UnityEngine.Input.Play(new[] { "click Canvas/BulletinBoard/Open" });
				play.Frames(2);
				Assert.Null(GameObject.Find("Canvas/BulletinBoard/MessageList"));
				// zoomed in over the city, the ground is heard by the shares of its kinds: dry jungle and jungle add up in the
				// jungle's sound (seed 11)
				UnityEngine.Input.Play(new[] { "wheel 50" });
				// Checks targetVolume rather than the source's volume, which only moves towards
				// it.
				play.Frames(21);
				Assert.True(ambience.Single(s => s.type == EnvironmentalSoundManager.Type.Jungle).targetVolume > 0.9f);

				// diving to the chronicler: the underworld's music takes over and the ground under the camera falls silent;
				// the underworld is seen in the quality it overrides
				var song = music.CurrentlyUsedSource;
				// Read before the dive so the checks at the end show that the underworld changed
				// it.
				int quality = QualitySettings.GetQualityLevel();
				// (with the dispositions open on a second city of the island: their line takes the underworld's camera as Camera.main)
				var location = IslandGetters.FindAnyCityLocation(city.island).Value;
				// The second city is founded directly, with four followers born in it, so the
				// dispositions have a second city to draw to.
				var second = Map.current.CreateCity(city.island, location._1, location._2.ToList(), Map.current.CreateFollowerDomain(location._1));
				for (int i = 0; i < 4; i++) second.BirthFollower();
				UnityEngine.Input.Play(new[] { "press N", "wait 2", "click Canvas/Calendar/ChroniclerButton" });
				// Covers the N press, the wait, the chronicler's click and the dive.
				play.Frames(92);
				Assert.True(music.underworldMusic.isPlaying);
				// The song playing before the dive is now silent.
				Assert.Equal(0f, song.volume);
				Assert.All(ambience, s => Assert.InRange(s.audioSource.volume, 0f, 0.05f));
				// Without this, the check below would also pass with a quality that was 5 all
				// along.
				Assert.NotEqual(5, quality);
				Assert.Equal(5, QualitySettings.GetQualityLevel());
				Assert.Null(GameObject.Find("Canvas/SteamReviewPopup"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void TheCameraMovesOnItsKeysTheMinimapAndTheChosenKeyboard()
		{
			// W, Q and R are each held 10 frames, then come the wheel and the switch to AZERTY. Z
			// is held 10 frames, then the minimap is clicked at (200, 100).
			var input = new[] { "wait " + Loaded, "down W", "wait 10", "up W", "down Q", "wait 10", "up Q", "down R", "wait 10", "up R",
				"wait 2", "wheel 50", "wait 1", "click Canvas/OptionsButton", "click Canvas/Options/AZERTY", "down Z", "wait 10", "up Z",
				"wait 2", "hover Canvas/MiniMap", "mouse 200 100", "press Mouse0" };
			using (var play = new Play("Game", input: input))
			{
				// Only Loaded frames, because the W press is the next step of the script.
				play.Frames(Loaded);
				var camera = Camera.main.transform;
				var start = camera.position;
				var forward = Flat(camera.forward);

				// W: 10 frames of 0.05 s at 40 units a second straight ahead over the ground
				play.Frames(10);
				// 10 frames × 0.05 s × 40 units a second = 20 units, give or take 0.1, and the
				// height must not change.
				Assert.InRange(Vector3.Dot(camera.position - start, forward), 19.9f, 20.1f);
				Assert.InRange(camera.position.y - start.y, -0.01f, 0.01f);

				// Q turns left (90 degrees a second) around the point it looks at, R climbs, the wheel zooms in no closer
				// than the least distance
				float yaw = camera.eulerAngles.y;
				play.Frames(11);
				// Mathf.Repeat keeps the difference in [0, 360), so a turn across the 0/360 wrap
				// still reads 45 (10 frames × 0.05 s × 90 degrees).
				Assert.InRange(Mathf.Repeat(camera.eulerAngles.y - yaw, 360f), 44.9f, 45.1f);
				float height = camera.position.y;
				play.Frames(10);
				Assert.True(camera.position.y > height);
				play.Frames(2);
				var controller = Camera.main.GetComponent<CameraController>();
				// The precision of 2 is in decimal places. The camera must sit exactly at the
				// limit, no lower.
				Assert.Equal(controller.minGroundDistance, camera.position.y, 2);

				// on AZERTY, Z moves forward
				var before = camera.position;
				forward = Flat(camera.forward);
				// These 11 frames take in the option clicks and the 10 frames of Z. Z must cover
				// the same 20 units as W.
				play.Frames(11);
				Assert.InRange(Vector3.Dot(camera.position - before, forward), 19.9f, 20.1f);

				// a click on the minimap puts the camera over that point of the map
				play.Frames(2);
				var map = Find<MiniMapCamera>("MiniMapCamera");
				var rect = map.miniMapRect;
				// The click's x is mapped onto the map: (200 − rect.x) scaled by mapWidth over the
				// rect's width, plus the offset. With the rect at x 100, a width of 200, a map 400
				// wide and no offset, that is 200.
				Assert.InRange(camera.position.x, (200f - rect.position.x) * map.mapWidth / rect.rect.width + map.mouseClickPosOffsetX - 0.01f,
					(200f - rect.position.x) * map.mapWidth / rect.rect.width + map.mouseClickPosOffsetX + 0.01f);
			}
		}

		[Fact]
		public void TheDebugKeysDoWhatTheySayAndTheStatisticsCountIt()
		{
			// Each debug key is followed by a short wait so its effect can be checked frame by
			// frame. The keys are F2, F1, F3, F4 with F11, F6, Period then Comma twice, Alt+Z and
			// F7.
			var input = new[] { "wait " + Loaded, "press F2", "wait 2", "press F1", "wait 2", "press F3", "wait 2", "press F4", "press F11",
				"wait 2", "press F6", "wait 2", "press Period", "wait 1", "press Comma", "wait 1", "press Comma", "wait 2", "down LeftAlt", "press Z", "wait 2", "up LeftAlt",
				"press F7" };
			using (var play = new Play("Game", input: input))
			{
				play.Frames(Loaded);
				var map = Map.current;
				var statistics = Statistics.GetInstance().Data;
				// A new game starts with one city of four followers, and the statistics count them
				// from the start.
				Assert.Equal(1, statistics.totalCityCount);
				Assert.Equal(4, statistics.totalFollowerCount);
				Assert.Equal(map.cities[0].centerTile.type, statistics.startLocation);
				Assert.True(statistics.minutesPlayed > 0f);

				// F2: a city with four followers
				play.Frames(2);
				Assert.Equal(2, map.cities.Count);
				Assert.Equal(4, map.cities[1].followers.Count);
				Assert.Equal(2, statistics.totalCityCount);
				Assert.Equal(8, statistics.totalFollowerCount);

				// F1: random commandments proclaimed (up to three)
				play.Frames(2);
				Assert.InRange(map.cmdManager.commandments.Count, 1, 3);
				// The statistics count exactly the commandments proclaimed.
				Assert.Equal(map.cmdManager.commandments.Count, statistics.commandmentCount);

				// F3: a follower born in every city
				play.Frames(2);
				// Four followers plus one in each city make 10 in all, which the F11 log below
				// must list.
				Assert.Equal(new[] { 5, 5 }, map.cities.Select(c => c.followers.Count));
				Assert.Equal(10, statistics.totalFollowerCount);

				// F4: every follower fed full, every city rich; F11: every follower's orders in the log
				play.Frames(2);
				Assert.All(map.followers, f => Assert.Equal(Values.storage.foodMax, f.food));
				// F11 writes one "Name: " line per follower.
				Assert.Equal(10, play.Log.Count(l => l.StartsWith("Name: ")));

				// F6: the first city attacks the second
				play.Frames(2);
				Assert.Equal(map.cities[0].CityName + " has declared war on " + map.cities[1].CityName + ".",
					Find<Text>("Canvas/BulletinBoard/NewMessage/Message/Description").text);

				// . and , make the camera's keys faster and slower
				var camera = Camera.main.GetComponent<CameraController>();
				play.Frames(3);
				// One step faster, then two slower: 38 is the speed after these three steps.
				Assert.Equal(38f, camera.wasdSpeed);

				// Alt+Z hides the canvases; F7 removes the first city
				play.Frames(2);
				Assert.False(Find<Canvas>("Canvas").enabled);
				var first = map.cities[0];
				play.Frames(2);
				// The city leaves its island's list at once but the map's list only some frames
				// later, hence the two checks.
				Assert.DoesNotContain(first, first.island.cities);
				play.Frames(10);
				Assert.DoesNotContain(first, map.cities);
				Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception"));
			}
		}

		[Fact]
		public void ClicksOnAHutAndAMonumentShowThemInTheirPopups()
		{
			using (var play = new Play("Game"))
			{
				play.Frames(Loaded);
				var follower = Map.current.followers[0];
				// Aimed a unit above the hut's pivot so the click lands on the hut and not on the
				// ground around it.
				var point = Camera.main.WorldToScreenPoint(follower.homeHut.transform.position + Vector3.up);
				UnityEngine.Input.Play(new[] { "mouse " + point.x + " " + point.y, "press Mouse0", "wait 3",
					"click Canvas/RightWindows/FollowerPopup/Info", "wait 2", "click Canvas/InformationPanel/Panel/Close" });
				play.Frames(3);

				// the popup shows the follower's city and what it does and why
				Assert.True(follower.isActiveFollower);
				Assert.Equal("of " + follower.GetBirthCityName().ToUpper(), Find<Text>("Canvas/RightWindows/FollowerPopup/City").text);
				Assert.Equal(LocalizationUtility.GetTextValue("FOLLOWERPOPUP_ACTION_" + follower.agent.GetCurrentOrderString().ToUpper())
					+ LocalizationUtility.GetTextValue("FOLLOWERPOPUP_REASON_" + follower.agent.GetCurrentOrderReasonString().ToUpper()),
					Find<Text>("Canvas/RightWindows/FollowerPopup/Action").text);
				Assert.Equal(follower.homeCity.CityName, Find<Tooltip>("Canvas/RightWindows/FollowerPopup/CityIcon")._text);
				// its name, and its two strongest needs as two sentences; its hut rose with the building sound
				Assert.Equal(follower.CurrentName.ToUpper(), Find<Text>("Canvas/RightWindows/FollowerPopup/Name/Text").text);
				// Two sentences, each ending with a full stop, with no comma in either.
				Assert.Matches(@"^[^,]+\. [^,]+\.$", Find<Text>("Canvas/RightWindows/FollowerPopup/Needs").text);
				Assert.Equal("buildingHutBuild", follower.homeHut.GetComponent<AudioSource>().lastOneShotClip.name);

				// its information button opens the page on followers, and time stands still until it is closed
				play.Frames(1);
				Assert.Equal("Followers", Find<Text>("Canvas/InformationPanel/Panel/Pages/FollowerPopup/Page 1/Title").text);
				// The information panel stops time while it is open, and closing it sets the scale
				// back to 1.
				Assert.Equal(0f, Time.timeScale);
				play.Frames(2);
				Assert.Null(GameObject.Find("Canvas/InformationPanel/Panel"));
				Assert.Equal(1f, Time.timeScale);

				// typing into its name field and Return rename it; the space and the digit typed change no speed
				UnityEngine.Input.Play(new[] { "click Canvas/RightWindows/FollowerPopup/Name", "type Ada Vo 2", "press Return" });
				play.Frames(10);
				Assert.Equal("Ada Vo 2", follower.CurrentName);
				Assert.Equal("ADA VO 2", Find<Text>("Canvas/RightWindows/FollowerPopup/Name/Text").text);
				// Space and 2 are also speed keys; typed into the name field, they must leave the
				// speed alone.
				Assert.Equal(1f, Time.timeScale);

				// a monument rises with its sound; a click on it opens the select popup on its page
				var monument = follower.homeCity.cProps.monument;
				// The monument is raised directly, in this order, so its sound and object can be
				// checked at once.
				monument.ChooseTiles();
				monument.StartBuildingProject();
				monument.Erect();
				Assert.Equal("monumentBuiltRising", monument.MonumentObject.GetComponent<AudioSource>().lastOneShotClip.name);
				point = Camera.main.WorldToScreenPoint(monument.MonumentObject.transform.position + Vector3.up * 0.5f);
				UnityEngine.Input.Play(new[] { "mouse " + point.x + " " + point.y, "press Mouse0" });
				play.Frames(4);
				Assert.True(SelectPopup.instance.isOpen);
				Assert.Equal("Monument", Find<Text>("Canvas/RightWindows/SelectPopup/Title").text);
				Assert.Equal("Built by " + follower.homeCity.CityName + ".", Find<Text>("Canvas/RightWindows/SelectPopup/MonumentPage/Builder").text);
				Assert.Equal("Tier 1.", Find<Text>("Canvas/RightWindows/SelectPopup/MonumentPage/Tier").text);
				Assert.True(GameObject.Find("Canvas/RightWindows/SelectPopup/MonumentPage/BuildMeters/Gems") != null);
				Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception") || l.StartsWith("Missing language"));
			}
		}

		static T Field<T>(object target, string name)
		{
			// Reads a non-public instance field by name. A wrong name makes GetField return null,
			// and the call then throws.
			return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
		}

		[Fact]
		public void TheTestersRunOnTheirIsland()
		{
			// 1 and a middle click: the path's start (and the line's); 2 and a middle click: the goal; Space paints the path;
			// the pool borrows twice, releases once; 3 and the middle button paint the tiles round the mouse DryJungle
			var input = new[] { "wait 5", "mouse 960 540", "press Alpha1", "press Mouse2", "wait 2", "mouse 1100 600", "wait 1",
				"press Alpha2", "press Mouse2", "wait 2", "press Space", "wait 2", "click GUI/Borrow", "wait 1", "click GUI/Borrow", "wait 1",
				"click GUI/Release", "wait 1", "press Alpha3", "press Mouse2" };
			using (var play = new Play("Testers", input: input))
			{
				// 17 frames cover the whole script.
				play.Frames(17);
				var screen = UnityEngine.Input.ScreenLines().ToList();

				var astar = Object.FindObjectOfType<AStarTester>();
				Tile start = Field<Tile>(astar, "start"), goal = Field<Tile>(astar, "goal");
				Assert.Contains("GUI/AStarTester: Start: " + start.x + "," + start.y, screen);
				Assert.Contains("GUI/AStarTester: Goal: " + goal.x + "," + goal.y, screen);
				var path = Field<System.Collections.Generic.List<Tile>>(astar, "tiles");
				Assert.Same(goal, path.Last());
				// The path has at least half the Chebyshev distance in tiles: from 0,0 to 10,4
				// that is 10 / 2 = 5, by integer division.
				Assert.True(path.Count >= Mathf.Max(Mathf.Abs(goal.x - start.x), Mathf.Abs(goal.y - start.y)) / 2);

				var line = Field<System.Collections.Generic.List<Tile>>(Object.FindObjectOfType<LineTester>(), "tiles");
				Assert.Contains(start, line);
				Assert.Contains(goal, line);

				Assert.Contains("GUI/TypeTester: Set type: DryJungle", screen);
				Assert.Equal(Tile.Type.DryJungle, goal.type);
				Assert.Equal(Tile.Type.DryJungle, goal.island.GetTile(new Point { x = goal.x + 1, y = goal.y }).type);
				Assert.Contains(screen, l => l.StartsWith("GUI/WaterTester: X: " + goal.x + " Y: " + goal.y + " Count: "));

				var total = screen.Single(l => l.StartsWith("GUI/RandomBiasTest: Total: "));
				// One draw a frame, so the total equals the frames run since the start.
				Assert.Equal("GUI/RandomBiasTest: Total: " + Time.frameCount, total);
				// One line for each face, 1 to 6.
				Assert.Equal(6, screen.Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^GUI/RandomBiasTest: [1-6]: ")));

				var pool = GameObject.Find("PrefabPoolTest").transform;
				Assert.Equal(2, pool.childCount);
				// Both borrowed objects stay children of the pool; the released one is only
				// deactivated.
				Assert.Equal(1, Enumerable.Range(0, pool.childCount).Count(i => pool.GetChild(i).gameObject.activeSelf));
				Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception"));
			}
		}

		[Fact]
		public void TheOptionsScaleTheInterfaceTheReviewPopupAsksAfterFiveHoursAndTooltipsShow()
		{
			var input = new[] { "wait 4", "click Canvas/OptionsButton", "click Canvas/Options/UIScaleLarge", "wait 1",
				"click Canvas/SteamReviewPopup/Close", "wait 1", "hover Canvas/TimeSpeed/Speed3" };
			using (var play = new Play("Game", input: input))
			{
				// Set before the first frame, so the popup's check at startup sees five hours
				// played.
				Steam.TotalPlaytimeSeconds = 5f * 3600f;
				play.Frames(4);
				var canvas = Find<Canvas>("Canvas");
				Assert.Equal(Options.UIScale, canvas.scaleFactor);
				var review = GameObject.Find("Canvas/SteamReviewPopup");
				Assert.True(review != null);
				var size = review.transform.localScale;
				play.Frames(1);
				// The popup's scale animates, so a frame later it differs.
				Assert.NotEqual(size, review.transform.localScale);

				// the largest interface: the canvas and the windows that scale with it
				Assert.Equal(0.75f, canvas.scaleFactor);
				Assert.Equal(new Vector3(1.2f, 1.2f, 1f), GameObject.Find("Canvas/RightWindows").transform.localScale);

				play.Frames(1);
				Assert.False(review.activeSelf);
				Assert.True(PlayerPrefsExt.GetBool("steam/reviewPopupClosed", false));

				// the speed toggles' tooltips
				play.Frames(1);
				Assert.Equal("Fastest (3)", Find<Text>("Canvas/Tooltip/Label").text);

				// the terrain tooltip: the tile under a still pointer, here the first city's
				play.Frames(Loaded);
				var point = Camera.main.WorldToScreenPoint(Map.current.cities[0].centerTile.point);
				UnityEngine.Input.Play(new[] { "mouse " + point.x + " " + point.y });
				// The tooltip shows only after the pointer has stood still; 20 frames allow for
				// that.
				play.Frames(20);
				Assert.EndsWith(", City", Find<Text>("Canvas/TileInfoTooltip/Type").text);
			}
		}

		[Fact]
		public void WavesAndStormsRiseAroundTheIslands()
		{
			using (var play = new Play("Game"))
			{
				play.Frames(Loaded);
				var world = Object.FindObjectOfType<World>();
				var waves = world.GetComponentsInChildren<Transform>().Where(t => t.name == "Wave(Clone)").ToList();
				var storms = world.GetComponentsInChildren<Transform>().Where(t => t.name == "Storm(Clone)").ToList();
				Assert.NotEmpty(waves);
				Assert.NotEmpty(storms);
				// a storm stands where it rose: off the coast of an island, within a unit beyond its radius
				Assert.All(storms, storm => Assert.Contains(world.islands, island =>
				{
					float distance = Vector3.Distance(storm.position, island.transform.position);
					// A storm stands between the island's size and one unit past it, with 0.01 of
					// float slack at each end.
					return distance >= island.size - 0.01f && distance <= island.size + 1.01f;
				}));
			}
		}

		[Fact]
		public void ThePlaylistPlaysNoneOfTheLastSixSongsAgain()
		{
			using (var play = new Play("Game"))
			{
				play.Frames(2);
				var music = Find<MusicPlaylist>("Managers/Music");
				var played = new System.Collections.Generic.List<AudioClip> { music.CurrentlyUsedSource.clip };
				for (int i = 0; i < 40; i++)
				{
					music.SwitchSongRandomly();
					// Only the last six songs are excluded. Math.Max covers the first turns, when
					// fewer than six have played.
					Assert.DoesNotContain(music.CurrentlyUsedSource.clip, played.Skip(System.Math.Max(0, played.Count - 6)));
					played.Add(music.CurrentlyUsedSource.clip);
				}
				// Over 41 songs, every clip must have come up at least once.
				Assert.Equal(music.ClipCount, played.Distinct().Count());
			}
		}

		[Fact]
		public void TheBulletinBoardKeepsTheNewestTenMessagesOfTheKindsTheOptionsShow()
		{
			using (var play = new Play("Game"))
			{
				// Set and loaded before the first frame, so the board filters nature's bulletins
				// from the start.
				PlayerPrefsExt.SetBool("options/bulletin/nature", false);
				Options.Load();
				try
				{
					play.Frames(3);
					var board = BulletinBoard.instance;
					System.Func<BulletinMessage.MessageCategory, int, BulletinMessage> message = (category, i) => new BulletinMessage(category,
						KeyString.FromParams(KeyString.Text("Message " + i)), KeyString.FromParams(KeyString.Text(category.ToString())), null, 1f, null, null);
					// 12 messages of each kind are added, but with nature hidden only the 12 city
					// messages arrive.
					for (int i = 1; i <= 12; i++)
					{
						board.AddMessage(message(BulletinMessage.MessageCategory.City, i));
						board.AddMessage(message(BulletinMessage.MessageCategory.Nature, i));
					}
					Assert.Equal("Message 12", Find<Text>("Canvas/BulletinBoard/NewMessage/Message/Title").text);
					Assert.Equal("City", Find<Text>("Canvas/BulletinBoard/NewMessage/Message/Description").text);
					// The count is 12, though the list below keeps only ten.
					Assert.Equal("12", Find<Text>("Canvas/BulletinBoard/MessageCount").text);

					board.ShowMessageList(true);
					var list = GameObject.Find("Canvas/BulletinBoard/MessageList/Messages").transform;
					// Range(3, 10) is 3 to 12: the newest ten, newest first.
					Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => "Message " + i),
						Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).Find("Title").GetComponent<Text>().text));
					Assert.Equal("0", Find<Text>("Canvas/BulletinBoard/MessageCount").text);
				}
				finally
				{
					// the options outlive the game: nature's bulletins back on for the tests after this one
					PlayerPrefsExt.SetBool("options/bulletin/nature", true);
					Options.Load();
				}
			}
		}


		[Fact]
		public void ABirthIsHeardOnlyNearTheCamera()
		{
			using (var play = new Play("Game"))
			{
				play.Frames(Loaded);
				var city = Map.current.cities[0];
				var camera = Camera.main.GetComponent<CameraController>();
				camera.TeleportTo(city.followers[0].transform.position);
				// After the teleport the camera still stands more than 40 units from the follower,
				// too far to hear the birth.
				Assert.True(Vector3.Distance(camera.transform.position, city.followers[0].transform.position) > 40f);
				city.BirthFollowerToParent(city.followers[0]);
				play.Frames(7);
				Assert.NotEqual("event_birth", LastSound("Managers/SFXPlayer"));

				// zoomed in on the parent, the child's first clip tells of the birth
				UnityEngine.Input.Play(new[] { "wheel 50" });
				// One frame for the zoom before the teleport.
				play.Frames(1);
				camera.TeleportTo(city.followers[1].transform.position);
				city.BirthFollowerToParent(city.followers[1]);
				play.Frames(7);
				Assert.Equal("event_birth", LastSound("Managers/SFXPlayer"));
			}
		}
	}
}

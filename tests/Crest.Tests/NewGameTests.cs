/*
 * Starts the game through Play with a seed and checks what it builds: one test clicks New Game
 * from the menu and expects the Game scene with a single city of four followers, the other
 * compares a text fingerprint of the world from two runs with seed 5 and one with seed 6.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Crest.Tests
{
	public class NewGameTests
	{
		/// <summary>
		/// Joins each island's position and volcanic flag, the first city's name and center tile,
		/// and every follower's position into one string, so equal worlds give equal strings.
		/// </summary>
		static string World()
		{
			var world = Object.FindObjectOfType<World>();
			var city = Map.current.cities[0];
			return string.Join(";", world.islands.Select(i => i.transform.position.ToString() + " " + i.isVolcanic))
				+ " | " + city.CityName + " " + city.centerTile.point.x + "," + city.centerTile.point.y
				+ " | " + string.Join(",", Map.current.followers.Select(f => f.transform.position.ToString()));
		}

		[Fact]
		public void NewGameFromTheMenuFoundsTheFirstCityWithFourFollowers()
		{
			// The input waits 2 frames before clicking New Game; the 80 frames run below leave
			// time for loading to finish.
			using (var play = new Play("Menu", seed: 1, input: new[] { "wait 2", "click Canvas/Menu/NewGame" }))
			{
				play.Frames(80);

				Assert.Equal("Game", SceneManager.GetActiveScene().name);
				Assert.Contains("Loading (100 %): Done", play.Log);
				Assert.InRange(Object.FindObjectOfType<World>().islands.Count, 1, 3);
				Assert.Single(Map.current.cities);
				Assert.Equal(4, Map.current.cities[0].followers.Count);
				Assert.DoesNotContain(play.Log, l => l.Contains("Exception"));
			}
		}

		[Fact]
		public void TheSameSeedGivesTheSameWorld()
		{
			string first, again, other;
			using (var play = new Play("Game", seed: 5)) { play.Frames(60); first = World(); }
			using (var play = new Play("Game", seed: 5)) { play.Frames(60); again = World(); }
			// Each run gets a fresh Play that is disposed before the next starts.
			using (var play = new Play("Game", seed: 6)) { play.Frames(60); other = World(); }

			Assert.Equal(first, again);
			Assert.NotEqual(first, other);
		}
	}
}

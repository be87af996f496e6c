using UnityEngine;
using Xunit;

namespace Crest.Tests
{
	public class GameTimeTests
	{
		[Fact]
		public void AgesPassAtTheSpeedChosenAndStopWhilePausedButTimeUpdatesGoOn()
		{
			// frames 60..260 at speed 1, 261..460 at speed 3 (Alpha3), then paused (Space); F2 founds a city while paused
			using (var play = new Play("Game", seed: 1, input: new[] { "frame 261", "press Alpha3", "frame 461", "press Space", "frame 562", "press F2" }))
			{
				play.Frames(60);
				var time = GameTime.GetInstance();
				int start = time.totalAges;
				play.Frames(200);
				int atSpeed1 = time.totalAges - start;
				play.Frames(200);
				int atSpeed3 = time.totalAges - start - atSpeed1;
				int paused = time.totalAges;
				play.Frames(100);
				Assert.NotNull(Object.FindObjectOfType<WorldOverviewUIToggle>());
				play.Frames(10);

				Assert.InRange(atSpeed1, 4, 6);
				Assert.InRange(atSpeed3, 14, 16);
				Assert.Equal(paused, time.totalAges);
				Assert.Equal(2, Map.current.cities.Count);
				Assert.Null(Object.FindObjectOfType<WorldOverviewUIToggle>());
			}
		}
	}
}

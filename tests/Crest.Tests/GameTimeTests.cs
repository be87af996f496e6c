using UnityEngine;
using Xunit;

namespace Crest.Tests
{
	public class GameTimeTests
	{
		[Fact]
		public void AgesPassAtTheSpeedChosenAndStopWhilePausedOrInTheUnderworldButTimeUpdatesGoOn()
		{
			// frames 60..260 at speed 1, 261..460 at speed 3 (Alpha3), then paused (Space); F2 founds a city while paused;
			// Space at 573 goes back to speed 3, the calendar's Chronicler button dives to the underworld, where Alpha3 and Alpha1 stop nothing
			using (var play = new Play("Game", seed: 1, input: new[] { "frame 261", "press Alpha3", "frame 461", "press Space", "frame 562", "press F2",
				"frame 573", "press Space", "frame 580", "click Canvas/Calendar/ChroniclerButton", "frame 680", "press Alpha3", "wait 10", "press Alpha1" }))
			{
				play.Frames(60);
				var time = GameTime.GetInstance();
				int start = time.totalAges;
				var seasonTurns = new System.Collections.Generic.List<int>();
				SeasonManager.instance.OnSeasonChange += season => seasonTurns.Add(time.totalAges);
				play.Frames(200);
				// Ranges leave room for an age boundary falling just inside or outside a 200-frame
				// window.
				int atSpeed1 = time.totalAges - start;
				play.Frames(200);
				int atSpeed3 = time.totalAges - start - atSpeed1;
				// Read at frame 460; Space pauses at 461, so no age may pass from here through the
				// city founded at 562.
				int paused = time.totalAges;
				play.Frames(100);
				Assert.NotNull(Object.FindObjectOfType<WorldOverviewUIToggle>());
				play.Frames(10);

				Assert.InRange(atSpeed1, 4, 6);
				Assert.InRange(atSpeed3, 14, 16);
				Assert.Equal(paused, time.totalAges);
				Assert.Equal(2, Map.current.cities.Count);
				Assert.Null(Object.FindObjectOfType<WorldOverviewUIToggle>());

				play.Frames(100);
				// Read at frame 670, after the dive at 580; the speed keys at 680 and 690 then
				// leave the count where it is.
				int underworld = time.totalAges;
				play.Frames(100);
				Assert.Equal(underworld, time.totalAges);
				// the season turns in the age its period begins (seed 1: at ages 5 and 10)
				Assert.NotEmpty(seasonTurns);
				Assert.All(seasonTurns, age => Assert.Equal(0, age % CalendarProgressionSystem.agesPerPeriod));
			}
		}
	}
}

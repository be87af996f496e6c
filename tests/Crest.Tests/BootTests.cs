/*
 * Runs the Boot scene with C and Alpha2 held as input. It checks the logged version line, reads
 * the resulting key bindings back through cInput, and checks that the game stops itself while
 * still in the Boot scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Crest.Tests
{
	public class BootTests
	{
		[Fact]
		public void StartupBindsTheKeysThenTheSteamCheckQuits()
		{
			using (var play = new Play("Boot", input: new[] { "down C", "down Alpha2" }))
			{
				int frames = play.Frames(100);

				Assert.Contains("Crest 1.2", play.Log);
				Assert.True(cInput.GetKey("CommandTablet"));
				Assert.True(cInput.GetKey("Speed2"));
				Assert.False(cInput.GetKey("WordTablet"));
				Assert.Equal(1, frames);
				Assert.False(Engine.Running);
				Assert.Equal("Boot", SceneManager.GetActiveScene().name);
			}
		}
	}
}

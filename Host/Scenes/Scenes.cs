// The scenes of Crest as Unity's editor saved them, rebuilt in code: each builder creates the objects, components
// and inspector references that the game's code looks up, and the prefabs they spawn.
using UnityEngine;

namespace Crest.Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("Empty", () => { });
			Engine.RegisterScene("Boot", Boot);
			Engine.RegisterScene("Menu", Menu);
			Engine.RegisterScene("Game", Game);
			Engine.RegisterScene("EndScreen", EndScreen);
			Engine.RegisterScene("Underworld", Underworld);
			Engine.RegisterScene("Testers", Testers);
		}
	}
}

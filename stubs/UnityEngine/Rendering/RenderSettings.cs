// Stand-in for UnityEngine.RenderSettings, QualitySettings and DynamicGI (Unity engine): they keep the values set on
// them; nothing is lit or drawn.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }

		public static Material skybox { get; set; }
	}

	public static class QualitySettings
	{
		static int level = 3;
		static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

		public static float shadowDistance { get; set; } = 150f;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = Mathf.Clamp(index, 0, levelNames.Length - 1);
		}
	}

	public static class DynamicGI
	{
		/// <summary>There is no lighting to update.</summary>
		public static void UpdateEnvironment()
		{
		}
	}
}

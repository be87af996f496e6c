namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Standard counter labels types
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// For upper left corner of the screen
		/// </summary>
		UpperLeft,
		/// <summary>
		/// For upper right corner of the screen
		/// </summary>
		UpperRight,
		/// <summary>
		/// For lower left corner of the screen
		/// </summary>
		LowerLeft,
		/// <summary>
		/// For lower right corner of the screen
		/// </summary>
		LowerRight,
		/// <summary>
		/// For upper center portion of the screen
		/// </summary>
		UpperCenter,
		/// <summary>
		/// For lower center portion of the screen
		/// </summary>
		LowerCenter,
	}
}

namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// FPS severity level
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// FPS is higher than low FPS threshold
		/// </summary>
		Normal,
		/// <summary>
		/// FPS is equal or lower than low FPS threshold
		/// </summary>
		Warning,
		/// <summary>
		/// FPS is equal or lower than critical FPS threshold
		/// </summary>
		Critical
	}
}

/// <summary>
/// Version constants; STRING repeats MAJOR and MINOR joined by a dot, so all three must be edited
/// together.
/// </summary>
public static class Version {
	public const int MAJOR = 1;
	public const int MINOR = 2;
	public const string POSTFIX = "";
	public const string STRING = "1.2";
}

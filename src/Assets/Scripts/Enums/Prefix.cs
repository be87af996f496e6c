/// <summary>
/// Sign marker with None as the zero default, followed by Add and Subtrakt.
/// </summary>
public enum Prefix
{
	None,
	Add,
	Subtrakt
}

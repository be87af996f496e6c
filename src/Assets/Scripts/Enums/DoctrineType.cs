/// <summary>
/// Doctrine kinds; Count equals six, the real doctrines before it, and Undefined comes after Count,
/// outside that range.
/// </summary>
public enum DoctrineType {Hegemony, Profiteers, United, Maintainers, Flexible, Preservers, Count,Undefined}

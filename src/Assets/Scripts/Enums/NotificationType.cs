/// <summary>
/// A type of important message a player is meant to be told.  This results in 
/// an alert on the tablet.
/// </summary>
public enum NotificationType
{
    /// <summary>
    /// Metal is 0, so an unset value reads as a Metal notification.
    /// </summary>
    Metal,
    Food,
    Gems,
    Gold,
    Obsidian,
    Expertise
}

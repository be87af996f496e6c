/// <summary>
/// The feelings for global faith
/// </summary>
public enum GlobalFaithFeeling 
{
    /// <summary>
    /// None is 0, so it is the default value.
    /// </summary>
    None,
    Love,
    Hate,
    Indifference   
}

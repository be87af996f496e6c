/// <summary>
/// Something that should have an United city id.
/// </summary>
public interface ICityID 
{
    int cityID { get; }
    /// <summary>
    /// The handler receives the new index only, not the previous cityID.
    /// </summary>
    event NewCityEvent cityIndexChanged;
}

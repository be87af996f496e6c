/// <summary>
/// Event signature carrying a city's new index, raised by ICityID through cityIndexChanged.
/// </summary>
public delegate void NewCityEvent(int newIndex);

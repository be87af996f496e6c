/// <summary>
/// Names the animal kinds; the trailing Count member equals their number, five.
/// </summary>
public enum AnimalType
{
    Antelope,
    Lion,
    Ostrich,
    Hyena,
	Hippo,
	
	Count
}

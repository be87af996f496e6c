/// <summary>
/// Classifies animal types: antelope, ostrich and hippo are herbivores, and every other type counts
/// as a carnivore.
/// </summary>
public static class AnimalTypeExtensions {
	public static bool IsCarnivore (this AnimalType source) {
		return !IsHerbivore(source);
	}

	public static bool IsHerbivore (this AnimalType source) {
		return source == AnimalType.Antelope || source == AnimalType.Ostrich || source == AnimalType.Hippo;
	}
}

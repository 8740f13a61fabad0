/// <summary>
/// The pets of the pet house.
/// </summary>
public enum PetType
{
	Pony,
	Bunny,
	Puppy,
	Kitty
}

/// <summary>
/// Two-valued enumeration whose members, Narrow and Wide, take the default values 0 and 1.
/// </summary>
public enum BandMode
{
	Narrow,
	Wide
}

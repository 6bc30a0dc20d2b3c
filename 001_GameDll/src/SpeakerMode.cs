/// <summary>
/// Two-value enumeration in which Local is 0 and Remote is 1.
/// </summary>
public enum SpeakerMode
{
	Local,
	Remote
}

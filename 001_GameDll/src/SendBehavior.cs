/// <summary>
/// Two-value enumeration in which Constant is 0 and RecordThenSend is 1.
/// </summary>
public enum SendBehavior
{
	Constant,
	RecordThenSend
}

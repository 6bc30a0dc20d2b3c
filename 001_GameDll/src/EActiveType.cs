using System.Runtime.CompilerServices;

namespace GameDll
{
	public enum EActiveType
	{
		None,
		/// <summary>
		/// UseMana is 1, UseLife is 2 and Discard is 3. RecordNumber jumps to 1201.
		/// </summary>
		UseMana,
		UseLife,
		Discard,
		RecordNumber = 1201
	}
}

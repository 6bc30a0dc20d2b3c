/// <summary>
/// Internal enumeration of four system info kinds numbered 0 to 3.
/// </summary>
internal enum ESystemInfo
{
	ESystemInfo_Info,
	ESystemInfo_BattleInfo,
	ESystemInfo_Notify,
	ESystemInfo_Watch
}

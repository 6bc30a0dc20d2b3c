/*
 * Packet identifiers bounded by EAchievement_Begin at 3328 and EAchievement_End at 3583; the
 * members between them take 3329 to 3333.
 */
namespace GameDll
{
	public enum EAchievementPacket
	{
		EAchievement_Begin = 3328,
		S2C_EAchievement_Info,
		C2S_EAchievement_Info,
		C2S_EAchGetPointReward,
		S2C_EAchievementComplete,
		S2C_EAchGetPointReward,
		EAchievement_End = 3583
	}
}

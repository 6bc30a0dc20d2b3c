/*
 * Carries an achievement point count, starting at zero, and an initially empty list of player
 * achievement records.
 */
using System.Collections.Generic;

namespace GameDll
{
    public class AchCreateArg
    {
        public uint m_AchievementPoint = 0;
        public List<PlayerAchievementData> m_AchievementDataList = new List<PlayerAchievementData>();
    }
}

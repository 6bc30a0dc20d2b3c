/*
 * Returns the game connection held by the scene manager's current scene.
 */
using UnityEngine;

namespace GameDll
{
    class BattleAction
    {
        public static ClientConnection GetConn()
        {
            return SceneMgr.GetInstance().m_Scene.m_GameConn;
        }

    }

}

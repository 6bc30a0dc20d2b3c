/*
 * Holds a win count and a loss count, with no logic of its own.
 */
using UnityEngine;
using System;

namespace GameDll
{
    public class WinRate
    {
        public UInt32 m_WinCount;
        public UInt32 m_LoseCount;

        public WinRate()
        {

        }
    }
}

/*
 * Holds one card's transforms, serial id, original position and source scale.
 */
using System;
using UnityEngine;

namespace GameDll
{
    class CardShadow
    {
        public Transform m_Obj = null;
        public Transform m_ObjMini = null;
        public UInt32 m_SerialId = 0;
        public Vector3 m_CardOldPosition;
        public Vector3 m_SrcScale;
        
    }
}

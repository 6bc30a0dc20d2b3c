/*
 * Holds the card-book filter settings; a static ownership default is refreshed from a saved value
 * by each constructor.
 */
using System;
using System.Text;
using UnityEngine;

namespace GameDll
{
    public class CardFilter
    {
        public uint m_RarityFlag = 7u;
        /// <summary>
        /// Field initializers run before the constructor body, so this copies the default as it was
        /// before this constructor updates it.
        /// </summary>
        public EOwnType m_OwnType = s_DefaultOwnType;
        public uint m_Color;
        public uint m_Type;
        public uint m_Level;
        public ESetNo m_SetNo;

        public string m_String;

        public static EOwnType s_DefaultOwnType = EOwnType.Own;
        public CardFilter()
        {
            // A missing or non-numeric value leaves 0, and values outside 0 to 3 keep the previous
            // default.
            string tempString = Util.GetString("LastDeckUIDefaultOwnType");
            int orgOwnType = 0;
            Int32.TryParse(tempString, out orgOwnType);
            if (orgOwnType >= 0 && orgOwnType < 4) {
                s_DefaultOwnType = (EOwnType)orgOwnType;
            }
        }
    }
}

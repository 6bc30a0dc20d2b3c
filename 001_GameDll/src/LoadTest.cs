/*
 * Appends load-timing text to an on-screen debug Text, and does nothing when that debug object is
 * absent or inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll{
    public class LoadTest
    {
        private static Text text;
        private static bool useTest;
        /// <summary>
        /// The search repeats on each call until the object is found, and the found Text is then
        /// kept. useTest becomes true only once that happens.
        /// </summary>
        private static Text GetText()
        {
            if (text == null)
            {
                GameObject go = GameObject.Find("FpsCanvas/debugLoadTime");
                if (go == null || !go.activeInHierarchy)
                {
                    return null;
                }
                
                text = go.transform.Find("Scroll View/Viewport/Content").GetComponent<Text>();
                useTest = true;
            }
            return text;
        }

        public static void AddDebugText(string str)
        {
            Text text = GetText();
            if(useTest && text != null)
            {
                text.text = text.text + str;
            }
        }
    }
}

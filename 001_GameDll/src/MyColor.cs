/*
 * Shared custom UI colors as static Color fields; the RGB constructor leaves alpha at 1, and since
 * the fields are not readonly any code can reassign them.
 */
using UnityEngine;

namespace GameDll
{
    public class MyColor
    {
        public static Color green = new Color(0.23046875f, 0.5703125f, 0.30078125f);
        public static Color red = new Color(0.51171875f, 0f, 0f);
        public static Color blue = new Color(0f, 0.1875f, 0.99609375f);
        public static Color black = new Color(0.30078125f, 0.234375f, 0.171875f);
        public static Color brown = new Color(0.140625f, 0.078125f, 0f);

        public static Color green2 = new Color(0.1875f, 0.359375f, 0.29296875f);
        public static Color gray2 = new Color(0.578125f, 0.484375f, 0.37890625f);
        public static Color white2 = new Color(0.94140625f, 0.89453125f, 0.83984375f);

    }
}

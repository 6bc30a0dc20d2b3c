/*
 * String constants naming font kinds, as static reassignable fields.
 */
namespace GameDll
{
    public class MFontType
    {
        public static string System = "Text";
        public static string Art = "TextLIS";
        public static string Bitmap = "Bitmap";
        public static string Sample = "Sample";
    }
}

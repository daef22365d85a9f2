/*
 * Maps color keys to hex strings through one shared instance, which the nested class creates on
 * first use of Main.
 */
namespace MimeTor.Themes
{
    public sealed class ThemeAgent
    {
        class Nested { internal static readonly ThemeAgent Main = new ThemeAgent(); }
        ThemeAgent() { }
        public static ThemeAgent Main => Nested.Main;

        public string color(string key)
        {
            string result = "";
            switch (key)
            {
                case "PrimaryAccentColor":
                    result = "#e23d72";
                    break;
                case "SearchMarkColor":
                    // Dark mode is read on each call, so this key can give a different answer
                    // after the device setting changes; unknown keys return an empty string.
                    if (!GALRERA.Util.DeviceSystem.Main.IsDarkMode)
                    {
                        result = "#000";
                    }
                    else
                    {
                        result = "#fff";
                    }
                    break;
            }
            return result;
        }
    }
}

/*
 * Opens an address in the phone's browser through DeviceSystem.Main.
 */
namespace GALRERA.Util
{
    public static class Platform
    {
        public static void OpenUri(string url)
        {
            DeviceSystem.Main.OpenBrowser(url);
        }
    }
}

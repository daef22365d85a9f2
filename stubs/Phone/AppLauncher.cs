// Part of the phone stand-in: the launcher of other apps (IAppHandler); it prints the launch.
using System;
using MimeTor.Util;

namespace MimeTor.Phone
{
    public sealed class AppLauncher : IAppHandler
    {
        public void LaunchApp(string url)
        {
            Console.WriteLine("launch " + url);
        }
    }
}

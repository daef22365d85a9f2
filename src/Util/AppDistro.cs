/*
 * A lazily created singleton that reports whether the installed package name marks this as an
 * in-house build.
 */
using Xamarin.Essentials;

namespace MimeTor.Util
{
    public sealed class AppDistro
    {
        public static AppDistro Main { get { return Nested.Main; } }
        private sealed class Nested
        {
            /// <summary>
            /// The empty static constructor keeps Nested from being marked beforefieldinit, so Main
            /// is built on first access.
            /// </summary>
            static Nested() { }
            internal static readonly AppDistro Main = new AppDistro();
        }

        private AppDistro() { }

        public bool InHouseBuild
        {
            get => AppInfo.PackageName.StartsWith("org.evrivex.galrera.");
        }
    }
}

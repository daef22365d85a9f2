/*
 * Declares a RoutingEffect that Xamarin.Forms resolves by the identifier
 * "AppEffects.UnselectedTabColorEffect", which is a group name and an effect name joined by a dot.
 */
using Xamarin.Forms;

namespace MimeTor.UI
{
    // https://developer.xamarin.com/samples/xamarin-forms/Effects/StatusBar/
    // https://developer.xamarin.com/samples/xamarin-forms/Effects/
    // https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/effects/
    // https://learn.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/effects/introduction
    // https://developer.apple.com/design/human-interface-guidelines/ios/bars/tab-bars/
    // https://stackoverflow.com/questions/54138934/couldnt-set-underlinecolor-for-selected-tablayout-xamarin-androidx
    // https://stackoverflow.com/questions/52933357/xamarin-android-material-design-tablayout-not-showing-tab-indicator
    // https://developer.android.com/reference/android/support/design/widget/TabLayout.html#setSelectedTabIndicatorHeight(int)

    public class UnselectedTabColorEffect : RoutingEffect
    {
        /// <summary>
        /// This string must match the group and effect names a platform project exports, or the
        /// effect resolves to nothing and silently does nothing.
        /// </summary>
        public UnselectedTabColorEffect() : base("AppEffects.UnselectedTabColorEffect")
        {
        }
    }
}

// Stand-in for the Xamarin.Forms namespaces the app names in using lines (Internals, Shapes, PlatformConfiguration).
namespace Xamarin.Forms
{
    public class ValueChangedEventArgs : System.EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class PreserveAttribute : System.Attribute
    {
    }
}

namespace Xamarin.Forms.Shapes
{
    /// <summary>
    /// Empty here; the real Rectangle adds RadiusX, RadiusY and Shape's Fill and Stroke.
    /// </summary>
    public class Rectangle : View { }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}

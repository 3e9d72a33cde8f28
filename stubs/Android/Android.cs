// Stand-in for the Android platform (no Android workload can be installed here): only the types and
// members that the app's Android files use. A window keeps whether the system bars are shown.
namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application
    {
        /// <summary>
        /// Both arguments are ignored here, whereas Android's binding keeps the handle of the Java
        /// object.
        /// </summary>
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }
}

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        LayoutStable = 0x100,
        LayoutHideNavigation = 0x200,
        LayoutFullscreen = 0x400,
        ImmersiveSticky = 0x1000,
    }

    public enum StatusBarVisibility { Visible = 0 }

    public class WindowInsets
    {
        public static class Type
        {
            private const int StatusBars = 1, NavigationBars = 2;
            public static int SystemBars() => StatusBars | NavigationBars;
        }
    }

    public class WindowInsetsController
    {
        internal int HiddenTypes { get; set; }
        /// <summary>
        /// Hide only records the types in HiddenTypes here, while on Android it takes those bars
        /// off the screen.
        /// </summary>
        public void Hide(int types) => HiddenTypes |= types;
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        private const SystemUiFlags HideBars = SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation;

        public View DecorView { get; } = new();
        public WindowInsetsController? InsetsController { get; } = new();

        /// <summary>
        /// Ignored here, whereas on Android false lets the window's content be laid out behind the
        /// system bars.
        /// </summary>
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }

        /// <summary>Whether the status and navigation bars are on screen.</summary>
        public bool SystemBarsShown =>
            InsetsController!.HiddenTypes != WindowInsets.Type.SystemBars()
            && ((SystemUiFlags)DecorView.SystemUiVisibility & HideBars) != HideBars;

        /// <summary>Leaving the app brings the bars back, as Android does.</summary>
        internal void ShowSystemBars()
        {
            InsetsController!.HiddenTypes = 0;
            DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant { }
}

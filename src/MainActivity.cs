/*
 * Keeps the landscape game full-screen on Android by hiding the system bars. The activity does
 * this when it resumes and whenever its window regains focus. SetImmersiveFullscreen uses the
 * insets controller on API 30 and above, and the legacy visibility flags below that.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;

namespace RatMaze;

/// <summary>
/// The ConfigurationChanges list makes the activity handle rotation, size, density and UI-mode
/// changes itself instead of being recreated.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    public override void OnWindowFocusChanged(bool hasFocus)
    {
        base.OnWindowFocusChanged(hasFocus);
        // Only gaining focus reapplies the hide; losing focus leaves the bars as they are.
        if (hasFocus) SetImmersiveFullscreen();
    }

    protected override void OnResume()
    {
        base.OnResume();
        SetImmersiveFullscreen();
    }

    private void SetImmersiveFullscreen()
    {
        // Returning early keeps both branches from dereferencing a missing window.
        if (Window == null) return;

        if (OperatingSystem.IsAndroidVersionAtLeast(30))
        {
            // API 30+: use the new WindowInsetsController API
            Window.SetDecorFitsSystemWindows(false);
            // If InsetsController is null, the ?. skips hiding without failing.
            Window.InsetsController?.Hide(WindowInsets.Type.SystemBars());
        }
        else
        {
            // Below API 30: legacy immersive flags
            #pragma warning disable CS0618
            Window.DecorView.SystemUiVisibility =
                (StatusBarVisibility)(SystemUiFlags.LayoutStable |
                 SystemUiFlags.LayoutHideNavigation |
                 SystemUiFlags.LayoutFullscreen |
                 SystemUiFlags.HideNavigation |
                 SystemUiFlags.Fullscreen |
                 SystemUiFlags.ImmersiveSticky);
            #pragma warning restore CS0618
        }
    }
}

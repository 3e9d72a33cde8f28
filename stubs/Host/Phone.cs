// Part of the host that stands in for an Android phone: it starts the app from its [Application]
// and main-launcher [Activity] classes, lays the page out on the screen, and turns typed commands
// into touches, button presses, waiting and leaving the app. After each command it tells what the
// screen shows in one line.
using System.Globalization;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Maui.Audio;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace RatMaze.Host;

public sealed class Phone
{
    private readonly MauiAppCompatActivity _activity;
    private readonly ContentPage _page;
    private readonly SKCanvasView _canvas;
    private readonly AudioManager _audio = (AudioManager)AudioManager.Current;
    private readonly int _firstPlayer;

    public int Frames { get; private set; }

    public Phone(int width, int height)
    {
        var app = typeof(MauiProgram).Assembly;
        var appClass = app.GetTypes().Single(t => t.IsDefined(typeof(ApplicationAttribute)));
        var (activityClass, activity) = app.GetTypes()
            .Select(t => (Type: t, Attribute: t.GetCustomAttribute<ActivityAttribute>()))
            .Single(a => a.Attribute?.MainLauncher == true);
        if (activity!.ScreenOrientation == ScreenOrientation.Landscape && height > width)
            (width, height) = (height, width);

        _firstPlayer = _audio.Players.Count;
        var application = (MauiApplication)Activator.CreateInstance(appClass, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
        application.OnCreate();
        _activity = (MauiAppCompatActivity)Activator.CreateInstance(activityClass)!;
        _activity.PerformCreate();

        _page = (ContentPage)_activity.MauiWindow.Page!;
        ((IView)_page).Arrange(new Rect(0, 0, width, height));
        // The layout pass runs only here, at start, so unlike on a phone nothing is measured or
        // arranged again when the page changes later.
        Lay(_page, width, height);
        _canvas = _page.FindByName<SKCanvasView>("CanvasView");
        _canvas.PaintSurface += (_, _) => Frames++;
        _activity.PerformResume();
        Looper.MainLooper.Run(TimeSpan.Zero);
    }

    /// <summary>Carries out one command line and returns what the screen then shows.</summary>
    public string Run(string line)
    {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0) return Status();
        var argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait" when double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                Looper.MainLooper.Run(TimeSpan.FromSeconds(seconds));
                break;
            case "tap":
                // Press and release go out back to back, with no time passing between them for
                // timers to fire.
                _canvas.SendTouch(new SKTouchEventArgs(SKTouchAction.Pressed));
                _canvas.SendTouch(new SKTouchEventArgs(SKTouchAction.Released));
                break;
            case "slower": Press("SlowBtn"); break;
            case "faster": Press("FastBtn"); break;
            case "mute": Press("MuteBtn"); break;
            case "leave": _activity.PerformPause(); break;
            case "return": _activity.PerformResume(); break;
            case "shot" when argument != "":
                using (var image = _canvas.Snapshot())
                using (var png = image?.Encode(SKEncodedImageFormat.Png, 100))
                {
                    if (png == null) return "no frame painted yet";
                    using var file = File.Create(argument);
                    png.SaveTo(file);
                }
                return $"saved {argument}; {Status()}";
            default:
                return $"unknown command: {line.Trim()}";
        }
        // Queued actions and timers run only inside Looper.Run, here with no wait and in the wait
        // command, so between commands the app's main loop stands still, unlike a phone's.
        Looper.MainLooper.Run(TimeSpan.Zero);
        return Status();
    }

    /// <summary>What the platform's layout pass does: each layout arranges its children in its bounds.</summary>
    private static void Lay(IView view, double width, double height)
    {
        if (view is not ICrossPlatformLayout layout) return;
        layout.CrossPlatformMeasure(width, height);
        layout.CrossPlatformArrange(new Rect(0, 0, width, height));
        foreach (var child in ((IVisualTreeElement)view).GetVisualChildren().OfType<IView>())
            Lay(child, child.Frame.Width, child.Frame.Height);
    }

    private void Press(string name) => _page.FindByName<Button>(name).SendClicked();

    /// <summary>The controls, the music, the system bars and the frames painted so far.</summary>
    public string Status()
    {
        var hint = _page.FindByName<Label>("HudLabel");
        var speed = _page.FindByName<Label>("SpeedLabel");
        var players = _audio.Players.Skip(_firstPlayer).ToList();
        var music = players.Count == 0 ? "none"
            : $"{(players[^1].IsPlaying ? "playing" : "paused")}{(players[^1].Loop ? ", looping" : "")} ({players.Count} player{(players.Count == 1 ? "" : "s")})";
        return string.Join("; ",
            hint.IsVisible ? $"hint \"{hint.Text}\" {Percent(hint.Opacity)}" : "hint hidden",
            speed.Text,
            $"slower {Percent(_page.FindByName<Button>("SlowBtn").Opacity)} faster {Percent(_page.FindByName<Button>("FastBtn").Opacity)}",
            $"mute {_page.FindByName<Button>("MuteBtn").Text}",
            $"music {music}",
            $"bars {(_activity.Window!.SystemBarsShown ? "shown" : "hidden")}",
            $"frames {Frames}");
    }

    private static string Percent(double opacity) => $"{opacity * 100:F0}%";
}

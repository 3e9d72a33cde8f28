using Microsoft.Maui.Graphics;
using Plugin.Maui.Audio;
using RatMaze.Engine;
using RatMaze.Renderer;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace RatMaze;

public partial class MainPage : ContentPage
{
    private readonly GameEngine _engine = new();
    private readonly RayCaster  _caster;

    private DateTime _lastFrame = DateTime.UtcNow;

    // Render resolution — fixed low res, upscaled to fill screen
    private const int RenderWidth  = 320;
    private const int RenderHeight = 200;

    // Reusable paint for bitmap drawing (low filter quality, no antialiasing)
    private readonly SKPaint _bitmapPaint = new SKPaint
    {
        FilterQuality = SKFilterQuality.Low,
        IsAntialias   = false,
    };

    private IDispatcherTimer? _timer;
    private double _hudVisible = 3.0;   // seconds to show "tap map" hint

    // Background music
    private IAudioPlayer? _musicPlayer;
    private bool _isMuted = false;

    public MainPage()
    {
        InitializeComponent();

        // The four surfaces are passed in the order the caster's constructor takes them, so
        // swapping two would swap their textures.
        _caster = new RayCaster(
            new BrickSurface(),
            new StoneSurface(),
            new AquariumFloorSurface(),
            new AsbestosCeilingSurface());

        // The caster must be sized to the same 320×200 that the paint handler uses as its source
        // rectangle, or the upscale would crop or pad the scene.
        _caster.Resize(RenderWidth, RenderHeight);
        _engine.Initialize();

        // Game loop at ~60 fps via IDispatcherTimer
        _timer = Application.Current!.Dispatcher.CreateTimer();
        _timer.Interval = TimeSpan.FromMilliseconds(16);
        _timer.Tick += OnTimerTick;
        _timer.Start();
    }

    // ── Lifecycle ─────────────────────────────────────────────────────────

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Resetting the clock here keeps the time spent off screen from arriving as one huge frame
        // step; the tick cap would still clamp it to 0.1 s.
        _lastFrame = DateTime.UtcNow;
        _timer?.Start();
        await InitMusicAsync();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _timer?.Stop();
        _musicPlayer?.Pause();
    }

    // ── Music ─────────────────────────────────────────────────────────────

    private async Task InitMusicAsync()
    {
        try
        {
            // The player is created once and reused, because appearing again would otherwise open
            // a second looping stream.
            if (_musicPlayer == null)
            {
                var stream  = await FileSystem.OpenAppPackageFileAsync("PeterGunn.mp3");
                _musicPlayer      = AudioManager.Current.CreatePlayer(stream);
                _musicPlayer.Loop = true;
                _musicPlayer.Volume = 1.0;
            }

            // A muted state chosen before the player existed is honoured when music first loads.
            if (!_isMuted)
            {
                _musicPlayer.Play();
            }
        }
        catch (Exception)
        {
            // Audio file missing or platform issue — fail silently, game still works
        }
    }

    private void OnToggleMute(object? sender, EventArgs e)
    {
        _isMuted = !_isMuted;

        // The mute flag still flips when audio failed to load, so the button keeps working and the
        // state applies if a player appears later.
        if (_musicPlayer != null)
        {
            if (_isMuted)
                _musicPlayer.Pause();
            else
                _musicPlayer.Play();
        }

        // Update button label to reflect current state
        MuteBtn.Text = _isMuted ? "🔇" : "🔊";
    }

    // ── Game loop ─────────────────────────────────────────────────────────

    private void OnTimerTick(object? sender, EventArgs e)
    {
        var now = DateTime.UtcNow;
        // Capping the step means a long stall, such as a resume or a debugger pause, advances the
        // game by at most 0.1 s instead of jumping the player through walls.
        var dt  = Math.Min((now - _lastFrame).TotalSeconds, 0.1); // cap at 100ms to avoid spiral of death
        _lastFrame = now;

        try { _engine.Update(dt); }
        catch (Exception) { /* swallow to keep timer alive */ }

        CanvasView.InvalidateSurface();

        // Update HUD visibility
        try
        {
            _hudVisible -= dt;
            if (_hudVisible > 0)
            {
                HudLabel.IsVisible = true;
                // Opacity stays at 1 until the last second, then fades linearly; for example 0.4 s
                // left gives 40% opacity.
                HudLabel.Opacity   = Math.Clamp(_hudVisible, 0, 1);
                HudLabel.Text      = _engine.ShowMap ? "Map: ON  |  Tap to toggle" : "Tap screen to toggle map";
            }
            else if (HudLabel.IsVisible)
            {
                // The visibility flag is only written once when the hint expires, not on every
                // later tick.
                HudLabel.IsVisible = false;
            }
        }
        catch (Exception) { /* keep timer alive */ }
    }

    private void OnSpeedUp(object? sender, EventArgs e)
    {
        _engine.SpeedUp();
        UpdateSpeedLabel();
    }

    private void OnSlowDown(object? sender, EventArgs e)
    {
        _engine.SlowDown();
        UpdateSpeedLabel();
    }

    private void UpdateSpeedLabel()
    {
        // MoveSpeed normalised: 1.0 = normal (maps to MoveSpeed value 2.0)
        double display = _engine.MoveSpeed / 2.0;
        SpeedLabel.Text = $"Speed: {display:F1}×";

        // Dim the button when at limit
        SlowBtn.Opacity = _engine.MoveSpeed <= 0.51 ? 0.4 : 1.0;
        FastBtn.Opacity = _engine.MoveSpeed >= 5.99 ? 0.4 : 1.0;
    }

    // ── Rendering ─────────────────────────────────────────────────────────

    private void OnPaintSurface(object? sender, SKPaintSurfaceEventArgs e)
    {
        try
        {
        var canvas = e.Surface.Canvas;
        int w = e.Info.Width;
        int h = e.Info.Height;

        canvas.Clear(SKColors.Black);

        // Render the ray cast scene at low resolution
        var renderedScene = _caster.Render(
            _engine.Player,
            _engine.Maze, _engine.MazeWidth2, _engine.MazeHeight2,
            _engine.Rats,
            _engine.Rocks,
            _engine.Portal,
            _engine.ShowMap);

        if (renderedScene != null)
        {
            // Scale the 320×200 bitmap to fill the screen.
            var dest = new SKRect(0, 0, w, h);
            var src  = new SKRect(0, 0, RenderWidth, RenderHeight);

            // Flipping about the horizontal centre needs the translate by the height before the
            // negative scale; without it the image would be drawn above the canvas.
            if (_engine.Player.UpsideDown)
            {
                canvas.Save();
                canvas.Translate(0, h);
                canvas.Scale(1, -1);
                canvas.DrawBitmap(renderedScene, src, dest, _bitmapPaint);
                canvas.Restore();
            }
            else
            {
                canvas.DrawBitmap(renderedScene, src, dest, _bitmapPaint);
            }
        }
        }
        catch (Exception)
        {
            // Swallow render exceptions to prevent Android hard-crash on the paint thread
        }
    }

    // ── Touch ─────────────────────────────────────────────────────────────

    private void OnTouch(object? sender, SKTouchEventArgs e)
    {
        // Tap anywhere toggles the map
        if (e.ActionType == SKTouchAction.Pressed)
        {
            _engine.ToggleMap();
            // Each tap restarts the three-second hint so the new map state is shown.
            _hudVisible = 3.0;
        }
        // Marking every touch as handled keeps the canvas receiving later events for the same
        // gesture.
        e.Handled = true;
    }
}

using RatMaze.Host;
using SkiaSharp;

namespace RatMaze.Tests;

/// <summary>
/// The app as the host starts it: MainApplication, then MainActivity, resumed with focus, on a
/// 960×600 screen, driven by the host's commands in real time. One class, so one app at a time.
/// </summary>
public class AppTests
{
    private readonly Phone _phone = new(960, 600);

    private static string Part(string status, string name) =>
        status.Split("; ").Single(p => p.StartsWith(name));

    [Fact]
    public void StartPaintsFullScreenFramesWithTheBarsHiddenAndTheMusicLooping()
    {
        var status = _phone.Run("wait 0.3");
        Assert.True(_phone.Frames > 5, status);
        Assert.Equal("bars hidden", Part(status, "bars"));
        Assert.Equal("music playing, looping (1 player)", Part(status, "music"));

        var file = Path.GetTempFileName();
        _phone.Run($"shot {file}");
        using var shot = SKBitmap.Decode(file);
        File.Delete(file);
        Assert.Equal((960, 600), (shot.Width, shot.Height));
    }

    [Fact]
    public void ATapTogglesTheMapAndTheHintFadesOutAfterThreeSeconds()
    {
        // The label follows at the next tick of the game loop.
        _phone.Run("tap");
        Assert.Equal("hint \"Map: ON  |  Tap to toggle\" 100%", Part(_phone.Run("wait 0.1"), "hint"));
        _phone.Run("tap");
        Assert.Equal("hint \"Tap screen to toggle map\" 100%", Part(_phone.Run("wait 0.1"), "hint"));

        var fading = Part(_phone.Run("wait 2.5"), "hint");
        Assert.Matches("^hint \"Tap screen to toggle map\" [1-9][0-9]?%$", fading);
        Assert.Equal("hint hidden", Part(_phone.Run("wait 0.7"), "hint"));
    }

    [Fact]
    public void SpeedButtonsStepTheLabelAndDimAtTheirLimits()
    {
        var status = _phone.Run("faster");
        Assert.Equal("Speed: 1.1×", Part(status, "Speed"));
        Assert.Equal("slower 100% faster 100%", Part(status, "slower"));

        for (int i = 0; i < 40; i++) status = _phone.Run("faster");
        Assert.Equal("Speed: 3.0×", Part(status, "Speed"));
        Assert.Equal("slower 100% faster 40%", Part(status, "slower"));

        for (int i = 0; i < 80; i++) status = _phone.Run("slower");
        Assert.Equal("slower 40% faster 100%", Part(status, "slower"));
    }

    [Fact]
    public void MutePausesTheMusicAndUnmutePlaysItAgain()
    {
        var status = _phone.Run("mute");
        Assert.Equal("mute 🔇", Part(status, "mute"));
        Assert.Equal("music paused, looping (1 player)", Part(status, "music"));

        status = _phone.Run("mute");
        Assert.Equal("mute 🔊", Part(status, "mute"));
        Assert.Equal("music playing, looping (1 player)", Part(status, "music"));
    }

    [Fact]
    public void LeavingStopsTheGameAndMusicAndComingBackRestartsBothWithTheSamePlayer()
    {
        _phone.Run("wait 0.2");
        var status = _phone.Run("leave");
        Assert.Equal("music paused, looping (1 player)", Part(status, "music"));
        Assert.Equal("bars shown", Part(status, "bars"));
        int frames = _phone.Frames;
        _phone.Run("wait 0.3");
        Assert.Equal(frames, _phone.Frames);

        status = _phone.Run("return");
        Assert.Equal("music playing, looping (1 player)", Part(status, "music"));
        Assert.Equal("bars hidden", Part(status, "bars"));
        _phone.Run("wait 0.3");
        Assert.True(_phone.Frames > frames + 5);
    }
}

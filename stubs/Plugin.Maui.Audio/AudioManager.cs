// Stand-in for Plugin.Maui.Audio (not served by the registry here). There is no sound device: a
// player keeps its state (playing or paused, looping, volume) and plays nothing.
namespace Plugin.Maui.Audio;

public interface IAudioPlayer
{
    bool Loop { get; set; }
    double Volume { get; set; }
    bool IsPlaying { get; }
    void Play();
    void Pause();
}

public interface IAudioManager
{
    IAudioPlayer CreatePlayer(Stream audioStream);
}

public class AudioManager : IAudioManager
{
    private readonly List<IAudioPlayer> _players = [];

    public static IAudioManager Current { get; } = new AudioManager();

    /// <summary>Every player made so far, oldest first.</summary>
    public IReadOnlyList<IAudioPlayer> Players => _players;

    public IAudioPlayer CreatePlayer(Stream audioStream)
    {
        audioStream.Dispose();
        var player = new SilentPlayer();
        _players.Add(player);
        return player;
    }

    private class SilentPlayer : IAudioPlayer
    {
        public bool Loop { get; set; }
        public double Volume { get; set; } = 1.0;
        public bool IsPlaying { get; private set; }
        public void Play() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
    }
}

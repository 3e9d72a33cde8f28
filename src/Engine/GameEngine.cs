/*
 * Runs one maze level at a time on a fixed 15×15 grid. It generates the maze and places the
 * player, portal, rats and rocks. Each frame it then advances the auto-pilot and entities and
 * checks for rock pickups and reaching the exit. Reaching the exit starts a 0.8-second countdown
 * during which nothing else updates, and then a new level is generated. The upside-down flag and
 * the auto-pilot speed carry over to the new level.
 */
namespace RatMaze.Engine;

using RatMaze.Renderer;

public class GameEngine
{
    private const int MazeWidth = 15;
    private const int MazeHeight = 15;
    private double _resetTimer;
    private const double ResetDelay = 0.8;
    private bool _resetting;

    public int MazeWidth2 => MazeWidth;
    public int MazeHeight2 => MazeHeight;

    public MazeCell[,] Maze { get; private set; } = new MazeCell[0, 0];
    public Player Player { get; } = new();
    public ExitPortal Portal { get; private set; } = new();
    public List<RatSprite> Rats { get; } = [];
    public List<RockEntity> Rocks { get; } = [];
    public bool ShowMap { get; set; }

    private readonly MazeGenerator _gen = new();
    private readonly AutoNavigator _nav = new();
    private readonly Random _rng = new();

    public void Initialize()
    {
        GenerateNewMaze();
    }

    private void GenerateNewMaze()
    {
        var upsideDown = Player.UpsideDown;
        Maze = _gen.Generate(MazeWidth, MazeHeight);

        Player.PosX = 0.5;
        Player.PosY = 0.5;
        Player.DirX = 1;
        Player.DirY = 0;
        Player.PlaneX = 0;
        Player.PlaneY = 0.66;
        Player.UpsideDown = upsideDown;

        // The exit sits in cell (13,13), one cell in from the far corner; Update measures distance
        // to its centre (13.5,13.5).
        Portal = new ExitPortal { PosX = 13, PosY = 13 };

        Rats.Clear();
        // Two or three rats start at integer coordinates 1..13, so never on the outer ring of
        // cells.
        var ratCount = 2 + _rng.Next(2);
        for (int i = 0; i < ratCount; i++)
            Rats.Add(new RatSprite(1 + _rng.Next(MazeWidth - 2), 1 + _rng.Next(MazeHeight - 2), _rng));

        Rocks.Clear();
        // Two to four rocks land in cells 3..11 on each axis, each with a random rotation.
        var rockCount = 2 + _rng.Next(3);
        for (int i = 0; i < rockCount; i++)
            Rocks.Add(new RockEntity
            {
                PosX = 3 + _rng.Next(MazeWidth - 6),
                PosY = 3 + _rng.Next(MazeHeight - 6),
                Rotation = _rng.NextDouble() * Math.PI * 2
            });

        _resetting = false;
        // Must follow the direction reset above, since the navigator derives its starting heading
        // from DirX/DirY.
        _nav.Reset(Player);
    }

    public void Update(double deltaTime)
    {
        // While a reset is pending only the countdown runs; GenerateNewMaze clears the flag.
        if (_resetting)
        {
            _resetTimer -= deltaTime;
            if (_resetTimer <= 0) GenerateNewMaze();
            return;
        }

        _nav.Update(deltaTime, Player, Maze, MazeWidth, MazeHeight, Player.UpsideDown);
        Portal.Update(deltaTime);

        foreach (var rat in Rats)
            rat.Update(deltaTime, Maze, MazeWidth, MazeHeight);

        foreach (var rock in Rocks)
            rock.Update(deltaTime);

        // Check portal reached
        var dx = Player.PosX - (Portal.PosX + 0.5);
        var dy = Player.PosY - (Portal.PosY + 0.5);
        // For example, a player at (13.5,12.9) is 0.6 from the portal centre, inside the 0.8
        // radius.
        if (Math.Sqrt(dx * dx + dy * dy) < 0.8)
        {
            _resetting = true;
            _resetTimer = ResetDelay;
        }

        // Check rock pickup
        foreach (var rock in Rocks)
        {
            // Deactivation stops one rock from flipping the player repeatedly while they stand on
            // it; a second rock flips the orientation back.
            if (!rock.Active) continue;
            dx = Player.PosX - (rock.PosX + 0.5);
            dy = Player.PosY - (rock.PosY + 0.5);
            if (Math.Sqrt(dx * dx + dy * dy) < 0.6)
            {
                Player.UpsideDown = !Player.UpsideDown;
                rock.Active = false;
            }
        }
    }

    public void ToggleMap() => ShowMap = !ShowMap;

    // Pass-through speed controls for the auto-pilot
    public void SpeedUp()    => _nav.SpeedUp();
    public void SlowDown()   => _nav.SlowDown();
    public void ResetSpeed() => _nav.ResetSpeed();
    public double MoveSpeed  => _nav.MoveSpeed;
}

using RatMaze.Engine;
using RatMaze.Renderer;
using SkiaSharp;

namespace RatMaze.Tests;

public class RayCasterTests
{
    private const int W = 320, H = 200;
    private readonly BrickSurface _brick = new();
    private readonly StoneSurface _stone = new();
    private readonly AquariumFloorSurface _floor = new();
    private readonly AsbestosCeilingSurface _ceiling = new();
    private readonly Player _player = new() { PosX = 0.5, PosY = 0.5 };   // facing East
    private readonly ExitPortal _portal = new() { PosX = 5, PosY = 0 };   // behind the far wall

    /// <summary>A corridor of two cells running East: stone, then brick; the edge between them open or not.</summary>
    private static MazeCell[,] Corridor(bool open)
    {
        var maze = new MazeCell[2, 1];
        maze[0, 0] = new MazeCell { SurfaceId = 0, WallEast = !open };
        maze[1, 0] = new MazeCell { SurfaceId = 1, WallWest = !open };
        return maze;
    }

    private SKBitmap Render(MazeCell[,] maze, bool showMap = false, params RockEntity[] rocks)
    {
        var caster = new RayCaster(_brick, _stone, _floor, _ceiling);
        caster.Resize(W, H);
        return caster.Render(_player, maze, 2, 1, [], rocks, _portal, showMap).Copy();
    }

    private static (byte R, byte G, byte B) At(SKBitmap frame, int x, int y)
    {
        var c = frame.GetPixel(x, y);
        return (c.Red, c.Green, c.Blue);
    }

    // The middle column's ray, Dir + Plane·x through the pixel centre.
    private const double CameraX = 2 * (W / 2 + 0.5) / W - 1;
    private static readonly double RayY = 0.66 * CameraX;

    /// <summary>The wall's colour at pixel row y of the middle column, for a wall straight ahead at dist.</summary>
    private static (byte R, byte G, byte B) WallAt(ISurface surface, double dist, int y)
    {
        double lineHeight = H / dist;
        double u = 0.5 + RayY * dist;
        return surface.GetColor(u, (y + 0.5 - (H / 2.0 - lineHeight / 2)) / lineHeight);
    }

    [Fact]
    public void TheMiddleColumnShowsTheWallAheadWithFloorBelowAndCeilingAbove()
    {
        var frame = Render(Corridor(open: true));

        // Through the open edge to the brick cell's far wall, 1.5 cells ahead.
        Assert.Equal(WallAt(_brick, 1.5, H / 2), At(frame, W / 2, H / 2));

        // The bottom and top rows meet floor and ceiling 100/99.5 cells ahead.
        double rowDist = (H / 2.0) / (H - 0.5 - H / 2.0);
        double wx = 0.5 + rowDist, wy = 0.5 + RayY * rowDist;
        Assert.Equal(_floor.GetColorWorld(wx, wy), At(frame, W / 2, H - 1));
        Assert.Equal(((ISurface)_ceiling).GetColorWorld(wx, wy), At(frame, W / 2, 0));
    }

    [Fact]
    public void AClosedEdgeStopsTheRayAtTheWallOfTheCellItIsLeaving()
    {
        var frame = Render(Corridor(open: false));

        // Half a cell ahead the wall fills the whole column, in the stone cell's surface.
        Assert.Equal(WallAt(_stone, 0.5, H / 2), At(frame, W / 2, H / 2));
        Assert.Equal(WallAt(_stone, 0.5, 0), At(frame, W / 2, 0));
    }

    [Fact]
    public void TheMapChangesTheFrameAndTheSameArgumentsGiveTheSameFrame()
    {
        var maze = Corridor(open: true);
        var plain = Render(maze).Bytes;

        Assert.Equal(plain, Render(maze).Bytes);
        Assert.NotEqual(plain, Render(maze, showMap: true).Bytes);
    }

    [Fact]
    public void ARockIsDrawnOnlyWhileActive()
    {
        var maze = Corridor(open: true);
        var empty = Render(maze).Bytes;

        var rock = new RockEntity { PosX = 1, PosY = 0 };   // the brick cell, ahead
        Assert.NotEqual(empty, Render(maze, false, rock).Bytes);
        rock.Active = false;
        Assert.Equal(empty, Render(maze, false, rock).Bytes);
    }

    [Fact]
    public void OddBrickRowsAreShiftedByHalfABrick()
    {
        // Half a brick in from the wall's edge: the middle of a brick in row 0, a joint in row 1.
        const double u = 1.0 / 12;
        var brick = _brick.GetColor(u, 0.5 / 8);
        var joint = _brick.GetColor(u, 1.5 / 8);
        Assert.True(brick.R - brick.B > 60, $"{brick} is not brick red");
        Assert.True(Math.Abs(joint.R - joint.B) < 30, $"{joint} is not mortar grey");
    }

    [Fact]
    public void FishOnTheAquariumFloorHaveTheirTailFins()
    {
        var seen = new HashSet<(byte, byte, byte)>();
        for (double x = 0; x < 12; x += 0.02)
        for (double y = 0; y < 12; y += 0.02)
            seen.Add(_floor.GetColorWorld(x, y));
        Assert.Contains(((byte)220, (byte)85, (byte)15), seen);    // clownfish
        Assert.Contains(((byte)20, (byte)100, (byte)210), seen);   // tropical fish
    }
}

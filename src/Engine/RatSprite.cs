/*
 * A rat wanders on a random heading at 1.5 units/s. It picks a new heading every 0.5–2 seconds, or
 * as soon as its heading points at a closed wall of its current cell. A step that would leave the
 * grid is skipped, so the rat stays inside until its next heading.
 */
namespace RatMaze.Engine;

public class RatSprite
{
    public double PosX { get; set; }
    public double PosY { get; set; }
    private double _moveTimer;
    private double _dx, _dy;
    private readonly Random _rng;

    public RatSprite(double x, double y, Random rng)
    {
        PosX = x; PosY = y; _rng = rng;
        PickNewDirection();
    }

    public void Update(double dt, MazeCell[,] maze, int mazeW, int mazeH)
    {
        _moveTimer -= dt;
        if (_moveTimer <= 0) PickNewDirection();

        var newX = PosX + _dx * dt * 1.5;
        var newY = PosY + _dy * dt * 1.5;

        int cx = (int)PosX, cy = (int)PosY;
        bool blocked = false;

        // Only the signs of the heading matter, not the distance to the wall: any eastward
        // component is blocked whenever the cell's east wall is closed. Outer-edge walls are
        // skipped here and left to the bounds test below.
        if (_dx > 0 && cx < mazeW - 1 && maze[cx, cy].WallEast) blocked = true;
        if (_dx < 0 && cx > 0 && maze[cx, cy].WallWest) blocked = true;
        if (_dy > 0 && cy < mazeH - 1 && maze[cx, cy].WallSouth) blocked = true;
        if (_dy < 0 && cy > 0 && maze[cx, cy].WallNorth) blocked = true;

        if (!blocked)
        {
            if (newX >= 0 && (int)newX < mazeW && newY >= 0 && (int)newY < mazeH)
            {
                PosX = newX;
                PosY = newY;
            }
        }
        else
        {
            PickNewDirection();
        }
    }

    private void PickNewDirection()
    {
        var angle = _rng.NextDouble() * Math.PI * 2;
        _dx = Math.Cos(angle);
        _dy = Math.Sin(angle);
        _moveTimer = 0.5 + _rng.NextDouble() * 1.5;
    }
}

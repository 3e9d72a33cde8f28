/*
 * Grid cell: four walls that start closed, plus a generation visited flag and a surface id.
 */
namespace RatMaze.Engine;

public class MazeCell
{
    public bool WallNorth = true;
    public bool WallSouth = true;
    public bool WallEast = true;
    public bool WallWest = true;
    public bool Visited;
    public int SurfaceId; // 0 = tiles, 1 = brick
}

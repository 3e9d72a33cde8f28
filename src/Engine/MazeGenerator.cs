/*
 * Builds a maze by randomised depth-first backtracking. Every cell starts fully walled, a random
 * start cell is pushed, and the walk repeatedly carves into a random unvisited neighbour, or pops
 * when none remain. Each cell is visited once and joined only to the cell it was reached from, so
 * every cell is reachable and there are no loops. Each cell also gets a random surface: tiles with
 * 80% probability, brick with 20%.
 */
namespace RatMaze.Engine;

public class MazeGenerator
{
    private readonly Random _rng;

    /// <summary>
    /// A seed makes the layout and surfaces repeatable; without one, each instance is randomly
    /// seeded.
    /// </summary>
    public MazeGenerator(int? seed = null)
    {
        _rng = seed.HasValue ? new Random(seed.Value) : new Random();
    }

    public MazeCell[,] Generate(int width, int height)
    {
        var cells = new MazeCell[width, height];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                cells[x, y] = new MazeCell();

        // Assign surface IDs - 20% chance brick, 80% chance tiles
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                cells[x, y].SurfaceId = _rng.Next(0, 100) < 80 ? 0 : 1;

        var stack = new Stack<(int X, int Y)>();
        int startX = _rng.Next(width), startY = _rng.Next(height);
        cells[startX, startY].Visited = true;
        stack.Push((startX, startY));

        while (stack.Count > 0)
        {
            // Peek, not pop: the current cell stays on the stack so it is revisited after its
            // branch is exhausted.
            var (cx, cy) = stack.Peek();
            var neighbors = GetUnvisitedNeighbors(cells, cx, cy, width, height);

            if (neighbors.Count == 0)
            {
                stack.Pop();
                continue;
            }

            // dir: 0=N, 1=E, 2=S, 3=W
            var (nx, ny, dir) = neighbors[_rng.Next(neighbors.Count)];
            RemoveWall(cells, cx, cy, nx, ny, dir);
            cells[nx, ny].Visited = true;
            stack.Push((nx, ny));
        }

        return cells;
    }

    private static List<(int X, int Y, int Dir)> GetUnvisitedNeighbors(
        MazeCell[,] cells, int x, int y, int width, int height)
    {
        var list = new List<(int X, int Y, int Dir)>(4);
        // Direction codes here are 0=N, 1=E, 2=S, 3=W, unlike the 0=East order used by Player and
        // the navigator.
        if (y > 0 && !cells[x, y - 1].Visited) list.Add((x, y - 1, 0));
        if (x < width - 1 && !cells[x + 1, y].Visited) list.Add((x + 1, y, 1));
        if (y < height - 1 && !cells[x, y + 1].Visited) list.Add((x, y + 1, 2));
        if (x > 0 && !cells[x - 1, y].Visited) list.Add((x - 1, y, 3));
        return list;
    }

    /// <summary>
    /// Clears the shared wall on both cells so the two flags never disagree.
    /// </summary>
    private static void RemoveWall(MazeCell[,] cells, int cx, int cy, int nx, int ny, int dir)
    {
        switch (dir)
        {
            case 0: // North
                cells[cx, cy].WallNorth = false;
                cells[nx, ny].WallSouth = false;
                break;
            case 1: // East
                cells[cx, cy].WallEast = false;
                cells[nx, ny].WallWest = false;
                break;
            case 2: // South
                cells[cx, cy].WallSouth = false;
                cells[nx, ny].WallNorth = false;
                break;
            case 3: // West
                cells[cx, cy].WallWest = false;
                cells[nx, ny].WallEast = false;
                break;
        }
    }
}

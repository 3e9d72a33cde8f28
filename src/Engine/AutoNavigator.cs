namespace RatMaze.Engine;

/// <summary>
/// Auto-pilot that steers the player through the maze to the exit.
/// On entering a new cell it tries the directions in priority order
/// (right-hand rule, mirrored when upside down), picks the first open one,
/// rotates smoothly toward it, then snaps to the cardinal direction once aligned.
///
/// Move speed is user-adjustable: base 2.0, ×1.05 faster or slower per tap, clamped to 0.5–6.0.
/// </summary>
public class AutoNavigator
{
    // ---- Speed presets ----
    private const double MoveSpeedDefault = 2.0;
    /// <summary>
    /// Keeps the auto-pilot from crawling to a near stop no matter how many slow-down taps are
    /// made.
    /// </summary>
    private const double MoveSpeedMin     = 0.5;
    private const double MoveSpeedMax     = 6.0;
    /// <summary>
    /// Multiplicative step, so from 2.0 one tap gives 2.1 and the other gives about 1.905.
    /// </summary>
    private const double MoveSpeedStep    = 1.05;   // multiply/divide per tap

    /// <summary>Current forward speed (world units/second). Adjustable by user.</summary>
    public double MoveSpeed { get; private set; } = MoveSpeedDefault;

    /// <summary>Rotation speed scales with move speed so turns stay proportional.</summary>
    private double RotateSpeed => RotateSpeedBase * (MoveSpeed / MoveSpeedDefault);

    // ---- Internal state ----
    private int _targetDir;                      // current goal direction (0..3)
    /// <summary>
    /// -1 never matches a real cell index, so the first Update after a reset always counts as a
    /// cell change and picks a direction.
    /// </summary>
    private int _lastCellX = -1, _lastCellY = -1;

    /// <summary>
    /// Also used as the full-turn modulus by NormalizeAngle, so changing it changes angle wrapping
    /// as well as turn rate.
    /// </summary>
    private const double RotateSpeedBase = Math.PI * 2;  // rad/sec at default speed
    private const double TurnThreshold   = 0.02;          // rad — close enough to snap

    // ---- Public API ----

    /// <summary>Reset internal state for a new maze level. Speed is NOT reset (user preference persists).</summary>
    public void Reset(Player player)
    {
        // Derives the heading from the current direction vector, so a reset keeps facing the way
        // the player spawned.
        _targetDir  = SnapToCardinal(Math.Atan2(player.DirY, player.DirX));
        _lastCellX  = -1;
        _lastCellY  = -1;
        // MoveSpeed intentionally preserved across levels
    }

    /// <summary>Called once per frame (after Player.Update). Adjusts player dir and position.</summary>
    public void Update(double dt, Player player, MazeCell[,] maze, int mazeW, int mazeH, bool upsideDown)
    {
        var cx = (int)player.PosX;
        var cy = (int)player.PosY;
        // Outside the grid there is no cell to read, so the frame is skipped with nothing changed.
        if (cx < 0 || cx >= mazeW || cy < 0 || cy >= mazeH) return;

        // === Detect cell change ===
        bool cellChanged = (cx != _lastCellX || cy != _lastCellY);
        // Direction is chosen once per cell entry; choosing every frame would let the right-hand
        // rule turn again inside the same cell.
        if (cellChanged)
        {
            _lastCellX = cx;
            _lastCellY = cy;
            ChooseDirection(maze, cx, cy, mazeW, mazeH, upsideDown, player);
        }

        // === Compute signed angle error ===
        double targetAngle = CardinalToAngle(_targetDir);
        double currentAngle = Math.Atan2(player.DirY, player.DirX);
        double diff = NormalizeSignedAngle(targetAngle - currentAngle);

        // === Rotate first if far off target ===
        if (Math.Abs(diff) > TurnThreshold)
        {
            // Turn is capped at RotateSpeed * dt, and the next line clamps it so a large dt cannot
            // overshoot past the target.
            double maxTurn = Math.Sign(diff) * RotateSpeed * dt;
            if (Math.Abs(maxTurn) > Math.Abs(diff)) maxTurn = diff;
            player.Rotate(maxTurn);
            // No forward movement while turning, so the bot never walks off diagonally during a
            // rotation.
            return;
        }

        // === Almost aligned: snap to exact cardinal direction ===
        player.SetCardinalDirection(_targetDir);

        // === Move forward with wall collision (per-axis, sliding) ===
        var curX = player.PosX;
        var curY = player.PosY;

        // The move uses the snapped cardinal direction, so in practice only one axis changes.
        var newX = curX + player.DirX * MoveSpeed * dt;
        var newY = curY + player.DirY * MoveSpeed * dt;

        bool xOk = false, yOk = false;

        // Margin 0.25 keeps the viewer a quarter cell clear of walls, so the camera never touches
        // a wall face.
        if (!IsWallAt(maze, newX, player.PosY, mazeW, mazeH, 0.25))
        { player.PosX = newX; xOk = true; }

        // Tested with the PosX already accepted above, so a block on one axis still lets the other
        // axis slide.
        if (!IsWallAt(maze, player.PosX, newY, mazeW, mazeH, 0.25))
        { player.PosY = newY; yOk = true; }

        // If blocked purely on one axis, reset lastCell so we re-evaluate next frame
        bool movingX = Math.Abs(player.DirX) > 0.5;
        bool movingY = Math.Abs(player.DirY) > 0.5;
        // A blocked move clears the last cell, so next frame picks a direction again instead of
        // pushing into the wall.
        if ((movingX && !xOk) || (movingY && !yOk))
        {
            _lastCellX = -1;
            _lastCellY = -1;
        }
    }

    // ---- Speed adjustment API ----

    public void SpeedUp()   => MoveSpeed = Math.Min(MoveSpeedMax, MoveSpeed * MoveSpeedStep);
    /// <summary>
    /// Dividing and clamping at 0.5 mirrors SpeedUp; the speed stays inside 0.5 to 6.0.
    /// </summary>
    public void SlowDown()  => MoveSpeed = Math.Max(MoveSpeedMin, MoveSpeed / MoveSpeedStep);
    public void ResetSpeed() => MoveSpeed = MoveSpeedDefault;

    // ---- Direction selection ----

    private void ChooseDirection(MazeCell[,] maze, int cx, int cy, int mazeW, int mazeH, bool upsideDown, Player player)
    {
        // Priority: Right > Forward > Left > Back  (or Left > Forward > Right > Back when upside down)
        int[] priority = upsideDown
            ? new[] { TurnLeft(_targetDir), _targetDir, TurnRight(_targetDir), TurnAround(_targetDir) }
            : new[] { TurnRight(_targetDir), _targetDir, TurnLeft(_targetDir), TurnAround(_targetDir) };

        // The first open direction wins. Back comes last, so reversing happens only at dead ends.
        foreach (var dir in priority)
        {
            if (CanGoDirection(maze, cx, cy, dir, mazeW, mazeH))
            {
                // When switching to a perpendicular axis, snap to the cell
                // center on that axis so any residual fractional position from
                // an unfinished rotation doesn't carry into the new axis and
                // let the bot drift away from a fork's true center.
                if (dir != _targetDir) SnapPerpendicular(player, cx, cy, dir);
                _targetDir = dir;
                return;
            }
        }

        // Dead end — turn around (also snap perpendicular center)
        int backDir = TurnAround(_targetDir);
        // Turning around is along the same axis, and snapping the other axis still re-centres the
        // bot in the corridor.
        SnapPerpendicular(player, cx, cy, backDir);
        _targetDir = backDir;
    }

    /// <summary>If <paramref name="newDir"/> is vertical (S/N), snap PosX to cell center; if horizontal, snap PosY.</summary>
    private static void SnapPerpendicular(Player player, int cx, int cy, int newDir)
    {
        // 1 and 3 are South and North in this file's numbering: 0=E, 1=S, 2=W, 3=N.
        if (newDir == 1 || newDir == 3) // vertical -> center X
            player.PosX = cx + 0.5;
        else                             // horizontal -> center Y
            player.PosY = cy + 0.5;
    }

    // ---- Wall / direction helpers ----

    private static bool IsWallAt(MazeCell[,] maze, double x, double y, int w, int h, double margin)
    {
        int cx = (int)x, cy = (int)y;
        // Outside the grid counts as a wall, so movement can never leave the maze.
        if (cx < 0 || cx >= w || cy < 0 || cy >= h) return true;
        double lx = x - cx, ly = y - cy;
        // Only the current cell's walls are checked; with margin 0.25 a wall blocks the strip of
        // the cell within 0.25 of it.
        if (lx < margin && maze[cx, cy].WallWest)  return true;
        if (lx > 1 - margin && maze[cx, cy].WallEast) return true;
        if (ly < margin && maze[cx, cy].WallNorth) return true;
        if (ly > 1 - margin && maze[cx, cy].WallSouth) return true;
        return false;
    }

    private static bool CanGoDirection(MazeCell[,] maze, int cx, int cy, int dir, int w, int h)
    {
        // Also bounds-checks the neighbour, so the open outer edge of a cell is never chosen.
        return dir switch
        {
            0 => cx + 1 < w && !maze[cx, cy].WallEast,    // East
            1 => cy + 1 < h && !maze[cx, cy].WallSouth,  // South
            2 => cx - 1 >= 0 && !maze[cx, cy].WallWest,   // West
            3 => cy - 1 >= 0 && !maze[cx, cy].WallNorth,  // North
            _ => false,
        };
    }

    private static int SnapToCardinal(double angle)
    {
        double a = NormalizeAngle(angle);
        // Each direction gets a 90° sector centred on its angle; 45°, 135° and 225° are the edges,
        // with y pointing down as South.
        if (a < 45 * Math.PI / 180 || a >= 315 * Math.PI / 180) return 0;
        if (a < 135 * Math.PI / 180) return 1;
        if (a < 225 * Math.PI / 180) return 2;
        return 3;
    }

    private static double CardinalToAngle(int dir) => dir switch
    {
        0 => 0,
        1 => Math.PI / 2,
        2 => Math.PI,
        3 => 3 * Math.PI / 2,
        _ => 0,
    };

    private static int TurnRight(int dir) => (dir + 1) % 4;
    /// <summary>
    /// Adding 3 instead of subtracting 1 keeps the result non-negative, since % keeps the sign in
    /// C#.
    /// </summary>
    private static int TurnLeft(int dir) => (dir + 3) % 4;   // (dir - 1 + 4) % 4
    private static int TurnAround(int dir) => (dir + 2) % 4;

    private static double NormalizeAngle(double a)
    {
        // Brings the angle into [0, 2π); C# % can return negatives, which the next line corrects.
        a %= RotateSpeedBase;
        if (a < 0) a += RotateSpeedBase;
        return a;
    }

    /// <summary>Normalize angle to (-pi, pi] — needed for shortest-path comparison.</summary>
    private static double NormalizeSignedAngle(double a)
    {
        a = NormalizeAngle(a);
        // Example: 3π/2 becomes -π/2, so the turn goes the shorter way.
        if (a > Math.PI) a -= RotateSpeedBase;
        return a;
    }
}

using RatMaze.Engine;
using SkiaSharp;

namespace RatMaze.Renderer;

/// <summary>
/// Draws the first-person view into a small frame bitmap: thin walls on the cell edges, the floor
/// and ceiling from world coordinates, then the sprites (portal, rats, rocks) far to near, hidden
/// behind nearer walls, and optionally a top-down map on top. The camera is half a cell high.
/// </summary>
public class RayCaster
{
    private readonly ISurface _brick, _stone, _floor, _ceiling;
    private SKBitmap _frame = new();
    private int[] _pixels = [];
    private double[] _depth = [];
    private int _w, _h;

    public RayCaster(ISurface brick, ISurface stone, ISurface floor, ISurface ceiling)
    {
        _brick = brick;
        _stone = stone;
        _floor = floor;
        _ceiling = ceiling;
    }

    public void Resize(int width, int height)
    {
        _w = width;
        _h = height;
        _frame.Dispose();
        _frame = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque));
        _pixels = new int[width * height];
        _depth = new double[width];
    }

    public SKBitmap Render(Player player, MazeCell[,] maze, int mazeW, int mazeH,
        IReadOnlyList<RatSprite> rats, IReadOnlyList<RockEntity> rocks, ExitPortal portal, bool showMap)
    {
        for (int x = 0; x < _w; x++)
            DrawColumn(x, player, maze, mazeW, mazeH);

        // Far to near, so nearer sprites paint over farther ones.
        var sprites = new List<(double X, double Y, double Width, double Height, Func<double, double, int> Shade)>
        {
            (portal.PosX + 0.5, portal.PosY + 0.5, 0.7, 0.9, (u, v) => PortalColor(u, v, portal.GlowIntensity)),
        };
        foreach (var rat in rats)
            sprites.Add((rat.PosX, rat.PosY, 0.4, 0.22, RatColor));
        foreach (var rock in rocks.Where(r => r.Active))
            sprites.Add((rock.PosX + 0.5, rock.PosY + 0.5, 0.45, 0.3, (u, v) => RockColor(u, v, rock.Rotation)));
        foreach (var s in sprites.OrderByDescending(s => Sq(s.X - player.PosX) + Sq(s.Y - player.PosY)))
            DrawSprite(player, s.X, s.Y, s.Width, s.Height, s.Shade);

        System.Runtime.InteropServices.Marshal.Copy(_pixels, 0, _frame.GetPixels(), _pixels.Length);

        if (showMap)
            DrawMap(player, maze, mazeW, mazeH, rats, rocks, portal);
        return _frame;
    }

    // ── Walls, floor and ceiling ──────────────────────────────────────────

    private void DrawColumn(int x, Player p, MazeCell[,] maze, int mazeW, int mazeH)
    {
        // Camera x runs from -1 at the left edge to +1 at the right, through pixel centres.
        double cameraX = 2 * (x + 0.5) / _w - 1;
        double rayX = p.DirX + p.PlaneX * cameraX;
        double rayY = p.DirY + p.PlaneY * cameraX;

        var (dist, u, surface) = CastRay(p.PosX, p.PosY, rayX, rayY, maze, mazeW, mazeH);
        _depth[x] = dist;

        double half = _h / 2.0;
        double lineHeight = _h / dist;
        double wallTop = half - lineHeight / 2;
        for (int y = 0; y < _h; y++)
        {
            double py = y + 0.5, fromHorizon = Math.Abs(py - half);
            (byte R, byte G, byte B) c;
            if (fromHorizon > lineHeight / 2)
            {
                // A row below the horizon meets the floor at half a cell below the eye, one above
                // meets the ceiling half a cell above it.
                double rowDist = half / fromHorizon;
                double wx = p.PosX + rayX * rowDist, wy = p.PosY + rayY * rowDist;
                c = py > half ? _floor.GetColorWorld(wx, wy) : _ceiling.GetColorWorld(wx, wy);
            }
            else
            {
                c = surface.GetColor(u, (py - wallTop) / lineHeight);
            }
            _pixels[y * _w + x] = Pack(c.R, c.G, c.B);
        }
    }

    /// <summary>
    /// Steps from cell to cell and stops at the first wall of the cell that the ray is leaving.
    /// Returns the distance at right angles to the camera plane, how far along the wall the ray
    /// hit (0..1) and the wall's surface.
    /// </summary>
    private (double Dist, double U, ISurface Surface) CastRay(double posX, double posY, double rayX, double rayY,
        MazeCell[,] maze, int mazeW, int mazeH)
    {
        int cx = (int)posX, cy = (int)posY;
        double deltaX = rayX == 0 ? double.PositiveInfinity : Math.Abs(1 / rayX);
        double deltaY = rayY == 0 ? double.PositiveInfinity : Math.Abs(1 / rayY);
        int stepX = rayX < 0 ? -1 : 1, stepY = rayY < 0 ? -1 : 1;
        double sideX = (rayX < 0 ? posX - cx : cx + 1 - posX) * deltaX;
        double sideY = (rayY < 0 ? posY - cy : cy + 1 - posY) * deltaY;

        while (cx >= 0 && cx < mazeW && cy >= 0 && cy < mazeH)
        {
            var cell = maze[cx, cy];
            var surface = cell.SurfaceId == 1 ? _brick : _stone;
            if (sideX < sideY)
            {
                if (stepX > 0 ? cell.WallEast : cell.WallWest)
                    return (sideX, Frac(posY + rayY * sideX), surface);
                cx += stepX;
                sideX += deltaX;
            }
            else
            {
                if (stepY > 0 ? cell.WallSouth : cell.WallNorth)
                    return (sideY, Frac(posX + rayX * sideY), surface);
                cy += stepY;
                sideY += deltaY;
            }
        }
        // Left the grid through an open edge: nothing more to hit.
        return (double.PositiveInfinity, 0, _stone);
    }

    // ── Sprites ───────────────────────────────────────────────────────────

    private void DrawSprite(Player p, double sx, double sy, double width, double height, Func<double, double, int> shade)
    {
        // The sprite's offset written as depth·Dir + side·Plane.
        double relX = sx - p.PosX, relY = sy - p.PosY;
        double det = p.DirX * p.PlaneY - p.PlaneX * p.DirY;
        double depth = (relX * p.PlaneY - relY * p.PlaneX) / det;
        double side = (p.DirX * relY - p.DirY * relX) / det;
        if (depth < 0.1) return;

        double half = _h / 2.0;
        double centreX = (side / depth + 1) * _w / 2;
        double planeLength = Math.Sqrt(p.PlaneX * p.PlaneX + p.PlaneY * p.PlaneY);
        double pixelWidth = width * _w / 2 / (planeLength * depth);
        double bottom = half + half / depth;           // the floor at the sprite's depth
        double pixelHeight = height * _h / depth;
        double left = centreX - pixelWidth / 2, top = bottom - pixelHeight;

        int x0 = Math.Max(0, (int)Math.Floor(left)), x1 = Math.Min(_w - 1, (int)Math.Ceiling(left + pixelWidth));
        int y0 = Math.Max(0, (int)Math.Floor(top)), y1 = Math.Min(_h - 1, (int)Math.Ceiling(bottom));
        for (int x = x0; x <= x1; x++)
        {
            if (depth >= _depth[x]) continue;
            double u = (x + 0.5 - left) / pixelWidth;
            if (u < 0 || u >= 1) continue;
            for (int y = y0; y <= y1; y++)
            {
                double v = (y + 0.5 - top) / pixelHeight;
                if (v < 0 || v >= 1) continue;
                int c = shade(u, v);
                if (c != Transparent) _pixels[y * _w + x] = c;
            }
        }
    }

    private const int Transparent = 0;

    /// <summary>An oval gateway whose rings pulse with the glow.</summary>
    private static int PortalColor(double u, double v, double glow)
    {
        double d = Math.Sqrt(Sq((u - 0.5) * 2) + Sq((v - 0.5) * 2));
        if (d > 1) return Transparent;
        double ring = 0.5 + 0.5 * Math.Cos(d * 14 - glow * 6);
        double light = 0.35 + 0.65 * glow * (0.4 + 0.6 * ring);
        return Pack((byte)(60 * light + 40 * (1 - d)), (byte)(255 * light), (byte)(200 * light + 55 * (1 - d)));
    }

    /// <summary>A grey rat side on: body, head to the right, pink tail to the left.</summary>
    private static int RatColor(double u, double v)
    {
        if (Sq((u - 0.45) / 0.3) + Sq((v - 0.6) / 0.4) <= 1) return Pack(112, 104, 98);
        if (Sq((u - 0.78) / 0.14) + Sq((v - 0.62) / 0.26) <= 1)
            return u > 0.84 && v > 0.5 && v < 0.62 ? Pack(20, 20, 20) : Pack(124, 116, 110);
        if (u < 0.18 && Math.Abs(v - (0.75 + (0.18 - u) * 0.8)) < 0.06) return Pack(214, 150, 150);
        return Transparent;
    }

    /// <summary>A stone dome sitting on the floor; its texture slides round as it turns.</summary>
    private int RockColor(double u, double v, double rotation)
    {
        double d = Sq((u - 0.5) * 2) + Sq(v - 1);
        if (d > 1) return Transparent;
        var c = _stone.GetColorWorld(u + rotation / Math.PI, v);
        double light = 0.45 + 0.55 * Math.Sqrt(1 - d);
        return Pack((byte)(c.R * light), (byte)(c.G * light), (byte)(c.B * light));
    }

    // ── Map ───────────────────────────────────────────────────────────────

    private void DrawMap(Player p, MazeCell[,] maze, int mazeW, int mazeH,
        IReadOnlyList<RatSprite> rats, IReadOnlyList<RockEntity> rocks, ExitPortal portal)
    {
        using var canvas = new SKCanvas(_frame);
        float cell = (float)Math.Floor(Math.Min(_w, _h) * 0.9 / Math.Max(mazeW, mazeH));
        float ox = (_w - cell * mazeW) / 2, oy = (_h - cell * mazeH) / 2;
        SKPoint At(double x, double y) => new(ox + (float)x * cell, oy + (float)y * cell);

        using var paint = new SKPaint { Color = new SKColor(0, 0, 0, 170) };
        canvas.DrawRect(ox, oy, cell * mazeW, cell * mazeH, paint);

        paint.Color = SKColors.White;
        paint.StrokeWidth = 1;
        for (int x = 0; x < mazeW; x++)
            for (int y = 0; y < mazeH; y++)
            {
                var c = maze[x, y];
                if (c.WallNorth) canvas.DrawLine(At(x, y), At(x + 1, y), paint);
                if (c.WallSouth) canvas.DrawLine(At(x, y + 1), At(x + 1, y + 1), paint);
                if (c.WallWest) canvas.DrawLine(At(x, y), At(x, y + 1), paint);
                if (c.WallEast) canvas.DrawLine(At(x + 1, y), At(x + 1, y + 1), paint);
            }

        paint.Color = new SKColor(60, 255, 200);
        canvas.DrawCircle(At(portal.PosX + 0.5, portal.PosY + 0.5), cell * 0.35f, paint);
        paint.Color = new SKColor(170, 160, 150);
        foreach (var rat in rats)
            canvas.DrawCircle(At(rat.PosX, rat.PosY), cell * 0.2f, paint);
        paint.Color = new SKColor(150, 110, 70);
        foreach (var rock in rocks.Where(r => r.Active))
            canvas.DrawCircle(At(rock.PosX + 0.5, rock.PosY + 0.5), cell * 0.25f, paint);

        paint.Color = SKColors.Red;
        canvas.DrawCircle(At(p.PosX, p.PosY), cell * 0.3f, paint);
        paint.StrokeWidth = 2;
        canvas.DrawLine(At(p.PosX, p.PosY), At(p.PosX + p.DirX * 0.7, p.PosY + p.DirY * 0.7), paint);
    }

    // ── Helpers ───────────────────────────────────────────────────────────

    /// <summary>Packs a colour as the bytes R, G, B, A of the frame's Rgba8888 pixels.</summary>
    private static int Pack(byte r, byte g, byte b) => r | g << 8 | b << 16 | 255 << 24;

    private static double Frac(double a) => a - Math.Floor(a);

    private static double Sq(double a) => a * a;
}

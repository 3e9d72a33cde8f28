namespace RatMaze.Engine;

/// <summary>
/// Grey stone tiles (the "tiles" wall, SurfaceId 0). Square tiles sit in a
/// dark grout grid; each tile has its own shade and a mottled noise grain,
/// and its edges catch a little light on top and fall into shadow below.
/// </summary>
public class StoneSurface : ISurface
{
    public string Name => "Stone";

    private const int Tiles = 4;
    private const double GroutThickness = 0.05;

    // Cool grey stone
    private static readonly (byte R, byte G, byte B) StoneBase = (128, 126, 122);
    // Dark grout
    private static readonly (byte R, byte G, byte B) GroutColor = (62, 60, 58);

    public (byte R, byte G, byte B) GetColor(double u, double v)
    {
        // Wraps UV into [0,1) so tiled or negative coordinates repeat the pattern.
        u -= Math.Floor(u);
        v -= Math.Floor(v);

        var colF = u * Tiles;
        var rowF = v * Tiles;
        var col = (int)colF;
        var row = (int)rowF;
        var colLocal = colF - col;
        var rowLocal = rowF - row;

        // ----- Grout -----
        if (colLocal < GroutThickness || colLocal > 1.0 - GroutThickness ||
            rowLocal < GroutThickness || rowLocal > 1.0 - GroutThickness)
        {
            // Grit of -8..7 keeps the joints from looking painted on.
            int grit = (Hash(row * 13 + col * 29 + (int)(colLocal * 40) * 3 + (int)(rowLocal * 40) * 17) & 0x0F) - 8;
            return (
                (byte)Math.Clamp(GroutColor.R + grit, 0, 255),
                (byte)Math.Clamp(GroutColor.G + grit, 0, 255),
                (byte)Math.Clamp(GroutColor.B + grit, 0, 255));
        }

        // ----- Stone face -----
        // Per-tile shade of -20..19 and a warm/cool tint of -6..5.
        var shade = (Hash(row * 41 + col * 67) % 40) - 20;
        var tint  = (Hash(row * 59 + col * 83 + 4099) % 12) - 6;

        // Two noise layers give the mottled grain, roughly ±15 and ±7.
        var mottle = Noise(colLocal * 5 + col * 7, rowLocal * 5 + row * 7);
        var grain  = Noise(colLocal * 17 + 50, rowLocal * 17 + row * 31);
        var texture = (int)((mottle - 0.5) * 30 + (grain - 0.5) * 14);

        // Lighter top edge and darker bottom edge fake a raised tile.
        double edge = 1.0;
        if (rowLocal < 0.12) edge += 0.15 * (1.0 - rowLocal / 0.12);
        else if (rowLocal > 0.88) edge -= 0.20 * ((rowLocal - 0.88) / 0.12);

        return (
            (byte)Math.Clamp((int)((StoneBase.R + shade + tint + texture) * edge), 0, 255),
            (byte)Math.Clamp((int)((StoneBase.G + shade + texture) * edge), 0, 255),
            (byte)Math.Clamp((int)((StoneBase.B + shade - tint + texture) * edge), 0, 255));
    }

    // Value noise: hashed grid corners blended with smoothstep weights.
    private static double Noise(double x, double y)
    {
        int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
        double fx = x - x0, fy = y - y0;
        double sx = fx * fx * (3 - 2 * fx);
        double sy = fy * fy * (3 - 2 * fy);
        double top    = Lerp(Corner(x0, y0), Corner(x0 + 1, y0), sx);
        double bottom = Lerp(Corner(x0, y0 + 1), Corner(x0 + 1, y0 + 1), sx);
        return Lerp(top, bottom, sy);
    }

    private static double Corner(int x, int y) => (Hash(x * 7919 + y * 104729) & 0xFF) / 255.0;

    private static double Lerp(double a, double b, double t) => a + (b - a) * t;

    private static int Hash(int n)
    {
        n ^= n >> 13;
        n *= 0x5bd1e995;
        n ^= n >> 15;
        // The mask keeps the result non-negative without Math.Abs, which throws for int.MinValue.
        return n & 0x7fffffff;
    }
}

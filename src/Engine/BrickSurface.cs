namespace RatMaze.Engine;

/// <summary>
/// Terracotta brick wall (warm red brick with cream grout). Mortar gets a
/// hashed speckle and is darker where joints cross, and each brick has its
/// own shade plus smooth noise grain so large areas don't look uniform.
/// </summary>
public class BrickSurface : ISurface
{
    public string Name => "Brick";

    private const int BrickRows = 8;
    private const int BrickCols = 6;
    private const double MortarThickness = 0.045;

    // Terracotta palette
    private static readonly (byte R, byte G, byte B) BrickBase = (168, 78, 48);
    // Warm cream-sand mortar
    private static readonly (byte R, byte G, byte B) MortarColor = (182, 175, 163);

    public (byte R, byte G, byte B) GetColor(double u, double v)
    {
        // Wraps UV into [0,1) so tiled or negative coordinates repeat the pattern.
        u -= Math.Floor(u);
        v -= Math.Floor(v);

        // Brick center grid
        var rowF = v * BrickRows;
        var rowIdx = (int)rowF;
        var rowLocal = rowF - rowIdx;

        // Odd rows shift by half a brick to give the running-bond pattern.
        var offset = (rowIdx % 2 == 0) ? 0.0 : 0.5;
        var colF = u * BrickCols + offset;
        var colIdx = (int)colF;
        var colLocal = colF - colIdx;

        // ----- Mortar -----
        bool rowMortar = rowLocal < MortarThickness || rowLocal > 1.0 - MortarThickness;
        bool colMortar = colLocal < MortarThickness || colLocal > 1.0 - MortarThickness;
        // The mortar band is 0.045 on each side of every brick edge, in brick-local units.
        if (rowMortar || colMortar)
        {
            // Darker where horizontal and vertical joints cross
            double depth = (rowMortar && colMortar) ? 0.70 : 0.86;
            // Mild speckle
            int speckle = (Hash(rowIdx * 11 + colIdx * 19 +
                                (int)(colLocal * 24) * 7 +
                                (int)(rowLocal * 24) * 5) & 0x1F) - 16;
            // A speckle of -16..15 is added before the depth scale; the clamp keeps the result a
            // valid byte.
            return (
                (byte)Math.Clamp((int)((MortarColor.R + speckle) * depth), 0, 255),
                (byte)Math.Clamp((int)((MortarColor.G + speckle) * depth), 0, 255),
                (byte)Math.Clamp((int)((MortarColor.B + speckle) * depth), 0, 255));
        }

        // ----- Brick face -----
        var hash1 = Hash(rowIdx * 31 + colIdx * 17);
        // 7919 separates this hash from hash1, so tone and shade vary independently.
        var hash2 = Hash(rowIdx * 47 + colIdx * 23 + 7919);

        // Per-brick shade variety for a handmade / tumbled tile look.
        var baseShift  = ((hash1 % 50) - 25);
        var toneShift  = ((hash2 % 24) - 12);

        // Low-frequency micro-noise so there's clear stone-grain texture inside
        // each brick
        var microNoiseA = SmoothNoise(colLocal * 7 + (hash1 & 0x3F), rowLocal * 7 + (hash2 & 0x3F));
        var microNoiseB = SmoothNoise(colLocal * 13 + (hash2 & 0x3F) + 30, rowLocal * 13 + (hash1 & 0x3F) + 30);
        // The two noise layers give roughly ±12 and ±6.
        var textureShift = (int)((microNoiseA - 0.5) * 24 + (microNoiseB - 0.5) * 12);

        // Edge chamfer (mild) — adds 3D look from bird's-eye
        double edgeFactor = 0;
        // Brighter top/left and darker bottom/right edges fake a bevel.
        if (colLocal < 0.08) edgeFactor += 0.20 * (1.0 - colLocal / 0.08);
        else if (colLocal > 0.92) edgeFactor -= 0.25 * ((colLocal - 0.92) / 0.08);
        if (rowLocal < 0.08) edgeFactor += 0.18 * (1.0 - rowLocal / 0.08);
        else if (rowLocal > 0.92) edgeFactor -= 0.22 * ((rowLocal - 0.92) / 0.08);

        // Darkens each brick by up to 10% toward its lower edge.
        var verticalFade = 1.0 - 0.10 * rowLocal;

        var finalR = (BrickBase.R + baseShift + textureShift) * (1.0 + edgeFactor) * verticalFade;
        var finalG = (BrickBase.G + baseShift / 2 + toneShift + textureShift / 2) * (1.0 + edgeFactor) * verticalFade;
        var finalB = (BrickBase.B + toneShift / 3 + textureShift / 3) * (1.0 + edgeFactor) * verticalFade;

        return (
            (byte)Math.Clamp((int)finalR, 0, 255),
            (byte)Math.Clamp((int)finalG, 0, 255),
            (byte)Math.Clamp((int)finalB, 0, 255));
    }

    // Smooth value noise — grid corners blended with smoothstep
    // interpolation for a soft organic texture.
    private static double SmoothNoise(double x, double y)
    {
        int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
        double fx = x - x0, fy = y - y0;
        // Cubic Hermite interpolation between grid corners
        double sx = fx * fx * (3 - 2 * fx);
        double sy = fy * fy * (3 - 2 * fy);
        double v00 = (Hash(x0 * 1619 + y0 * 31337) & 0xFF) / 255.0;
        double v10 = (Hash((x0 + 1) * 1619 + y0 * 31337) & 0xFF) / 255.0;
        double v01 = (Hash(x0 * 1619 + (y0 + 1) * 31337) & 0xFF) / 255.0;
        double v11 = (Hash((x0 + 1) * 1619 + (y0 + 1) * 31337) & 0xFF) / 255.0;
        // Bilinear blend written in expanded form, using the eased weights.
        return v00 + sx * (v10 - v00) + sy * (v01 - v00) + sx * sy * (v00 - v10 - v01 + v11);
    }

    private static int Hash(int n)
    {
        n = (n ^ 61) ^ (n >> 16);
        n *= 9;
        n ^= n >> 4;
        n *= 0x27d4eb2d;
        n ^= n >> 15;
        // After Math.Abs, the mask also clears the sign bit for int.MinValue, whose Abs stays
        // negative; callers rely on a non-negative result.
        return Math.Abs(n) & 0x7fffffff;
    }
}

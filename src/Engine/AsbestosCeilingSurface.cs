/*
 * Colours a ceiling by wrapping u and v into the unit square, splitting it into a 4 by 4 tile grid
 * with darker border lines, and scattering fixed speckles chosen by an integer hash of tile and
 * sub-cell.
 */
namespace RatMaze.Engine;

/// <summary>
/// Asbestos ceiling tiles, grey with speckles.
/// </summary>
public class AsbestosCeilingSurface : ISurface
{
    public string Name => "AsbestosCeiling";

    // Grey asbestos tiles with white speckles
    private static readonly (byte r, byte g, byte b) TileColor = (210, 205, 195);
    private static readonly (byte r, byte g, byte b) GridColor = (155, 150, 145);
    private static readonly (byte r, byte g, byte b) SpeckleHi = (225, 220, 215);
    private static readonly (byte r, byte g, byte b) SpeckleLo = (185, 180, 175);

    private const int TilesU = 4;
    private const int TilesV = 4;
    private const double GridLine = 0.04;  // wider grid lines

    public (byte R, byte G, byte B) GetColor(double u, double v)
    {
        // Wrapping repeats the pattern for any coordinate, negative included; u = -0.3 becomes
        // 0.7.
        u -= Math.Floor(u);
        v -= Math.Floor(v);

        double tu = (u * TilesU) % 1.0;
        double tv = (v * TilesV) % 1.0;

        int col = (int)(u * TilesU);
        int row = (int)(v * TilesV);

        if (tu < GridLine || tu > 0.96 || tv < GridLine || tv > 0.96)
            return GridColor;

        // Each tile splits into 12 by 12 sub-cells sharing one hash in 0..255; values 0-7 give a
        // light speckle, 8-19 a dark one.
        int hash = (row * 73 + col * 37 + (int)(tu * 12) * 11 + (int)(tv * 12) * 7) & 0xFF;
        if (hash < 8)  return SpeckleHi;
        if (hash < 20) return SpeckleLo;

        return TileColor;
    }
}

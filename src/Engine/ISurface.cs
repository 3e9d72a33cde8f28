namespace RatMaze.Engine;

public interface ISurface
{
    /// <summary>Returns RGB color for a given UV coordinate on a wall face.</summary>
    (byte R, byte G, byte B) GetColor(double u, double v);

    /// <summary>Returns RGB color for world coordinates — used by rocks.</summary>
    (byte R, byte G, byte B) GetColorWorld(double wx, double wy)
        => GetColor(wx - Math.Floor(wx), wy - Math.Floor(wy));

    string Name { get; }
}

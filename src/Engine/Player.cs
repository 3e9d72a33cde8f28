/*
 * Camera-style player state: a position, a facing vector Dir, and a Plane vector of length 0.66
 * kept at right angles to Dir. Rotate turns both vectors by the same angle with a 2D rotation
 * matrix. SetCardinalDirection sets them exactly to one of four axes.
 */
namespace RatMaze.Engine;

public class Player
{
    public double PosX { get; set; }
    public double PosY { get; set; }
    public double DirX { get; set; } = 1;
    public double DirY { get; set; }
    public double PlaneX { get; set; }
    public double PlaneY { get; set; } = 0.66;
    public bool UpsideDown { get; set; }

    public void Rotate(double angle)
    {
        var cs = Math.Cos(angle);
        var sn = Math.Sin(angle);

        var oldDirX = DirX;
        DirX = DirX * cs - DirY * sn;
        DirY = oldDirX * sn + DirY * cs;

        var oldPlaneX = PlaneX;
        PlaneX = PlaneX * cs - PlaneY * sn;
        PlaneY = oldPlaneX * sn + PlaneY * cs;
    }

    public void MoveForward(double dist)
    {
        PosX += DirX * dist;
        PosY += DirY * dist;
    }

    /// <summary>
    /// Snap direction to one of 4 cardinal directions.
    /// dir: 0=East(+X), 1=South(+Y), 2=West(-X), 3=North(-Y)
    /// </summary>
    public void SetCardinalDirection(int dir)
    {
        switch (dir)
        {
            case 0: DirX = 1;  DirY = 0;  PlaneX = 0;  PlaneY = 0.66;  break;
            // Plane is Dir turned +90° and scaled by 0.66; for example, Dir (0,1) gives Plane
            // (−0.66,0). Values outside 0..3 leave both vectors unchanged.
            case 1: DirX = 0;  DirY = 1;  PlaneX = -0.66; PlaneY = 0;  break;
            case 2: DirX = -1; DirY = 0;  PlaneX = 0;  PlaneY = -0.66; break;
            case 3: DirX = 0;  DirY = -1; PlaneX = 0.66;  PlaneY = 0;  break;
        }
    }
}

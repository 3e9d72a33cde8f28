/*
 * Holds the exit's cell coordinates and a glow phase advancing 2 rad/s, which GlowIntensity maps
 * into 0..1.
 */
namespace RatMaze.Engine;

public class ExitPortal
{
    public double PosX { get; set; }
    public double PosY { get; set; }
    public double GlowPhase { get; set; }

    public void Update(double dt)
    {
        GlowPhase = (GlowPhase + dt * 2) % (2 * Math.PI);
    }

    public double GlowIntensity => (Math.Sin(GlowPhase) + 1) / 2.0;
}

namespace RatMaze.Renderer;

/// <summary>
/// A rock lying in a maze cell. It turns slowly in place until the player walks over it, which
/// flips the world upside down once.
/// </summary>
public class RockEntity
{
    private const double TurnSpeed = 1.2; // rad/sec

    public double PosX { get; set; }
    public double PosY { get; set; }
    public double Rotation { get; set; }

    /// <summary>True until the player picks the rock up.</summary>
    public bool Active { get; set; } = true;

    public void Update(double dt)
    {
        Rotation = (Rotation + dt * TurnSpeed) % (2 * Math.PI);
    }
}

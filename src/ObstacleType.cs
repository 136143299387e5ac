/// <summary>
/// Three kinds of obstacle: Asteroid, Particle and Planet, Asteroid being zero.
/// </summary>
public enum ObstacleType
{
    Asteroid,
    Particle,
    Planet
}

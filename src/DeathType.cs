/// <summary>
/// Four kinds of death, named Explode, Instant, Shrink and AIR.
/// </summary>
public enum DeathType
{
    Explode,
    Instant,
    Shrink,
    AIR
}

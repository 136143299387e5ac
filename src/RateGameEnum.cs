/// <summary>
/// Stored in the save file; none (0) means the player was never asked.
/// </summary>
public enum RateGameEnum
{
    none,
    later,
    rated,
    declined
}

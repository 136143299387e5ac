/// <summary>
/// Three store places, Main, Ships and Upgrades; Main is the zero default.
/// </summary>
public enum StoreLocation
{
    Main,
    Ships,
    Upgrades
}

/// <summary>
/// Two kinds of purchase, Ship or Upgrades; Ship is the zero default.
/// </summary>
public enum PurchaseType
{
    Ship,
    Upgrades
}

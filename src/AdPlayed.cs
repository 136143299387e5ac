/// <summary>
/// Names the kind of ad, Continue or Rewarded, reported to UiManager's ad calls.
/// </summary>
public enum AdPlayed
{
    Continue,
    Rewarded
}

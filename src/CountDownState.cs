/// <summary>
/// Countdown steps in order: Ready, Three, Two, One, then Go.
/// </summary>
public enum CountDownState
{
    Ready,
    Three,
    Two,
    One,
    Go
}

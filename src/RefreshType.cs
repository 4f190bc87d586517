/// <summary>
/// The single refresh source picked when a RefreshMask allows both.
/// </summary>
public enum RefreshType
{
    FixedUpdate,
    TimedDelay
}

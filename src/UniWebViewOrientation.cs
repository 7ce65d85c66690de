// Screen orientation passed to the web view inset callback
public enum UniWebViewOrientation
{
    /// <summary>
    /// The inset callback treats every value other than Portrait as landscape.
    /// </summary>
    Portrait = 0,
    LandScape = 1
}

/// <summary>
/// Addresses of the publisher's pages.
/// </summary>
public static class Publisher
{
    /// <summary>
    /// The store page where the game is rated (a placeholder address).
    /// </summary>
    public const string rateUrl = "https://example.com/rate";
}

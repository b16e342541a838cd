/*
 * Holds the site address the WebView loads and matches hosts against.
 */
namespace PriceChecker.Mobile;

internal static class AppConfig
{
    public const string SiteUrl = "https://shop.example/";
}

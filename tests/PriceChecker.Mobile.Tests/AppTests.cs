/*
 * These tests run MainActivity on the stub Android runtime and check what it prints. The
 * constructor sends Console output to a StringWriter, starts MainActivity, takes its WebView and
 * then clears the captured text, so each test compares only the lines its own steps print. Most
 * tests call the WebView's client callbacks directly with a fake request and assert on the return
 * value and the printed lines.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Xunit;

namespace PriceChecker.Mobile.Tests;

public class AppTests
{
    private readonly StringWriter _output = new();
    private readonly MainActivity _activity;
    private readonly WebView _webView;

    public AppTests()
    {
        Console.SetOut(_output);
        _activity = (MainActivity)Activity.Start(typeof(MainActivity));
        _webView = _activity.FindViewById<WebView>(Resource.Id.webview)!;
        // Starting MainActivity already printed its layout, camera request and first page, as the
        // splash test shows; clearing here keeps those lines out of every other test's assertion.
        _output.GetStringBuilder().Clear();
    }

    [Fact]
    public async Task SplashOpensTheShopAndAsksForTheCamera()
    {
        Activity splash = Activity.Start(typeof(SplashActivity));
        // SpinUntil polls for up to 10 seconds on a pool thread; if the splash never finishes, the
        // Assert.Equal below reports which lines are missing.
        await Task.Run(() => SpinWait.SpinUntil(() => splash.IsFinishing, 10000));
        Assert.Equal("[SplashActivity] activity_splash\n[MainActivity] activity_main\n" +
            "[MainActivity] asks for android.permission.CAMERA (1101)\n[WebView] https://shop.example/\n[SplashActivity] finished\n",
            _output.ToString());
    }

    [Fact]
    public void LinksOnTheShopsHostStayInsideAndOthersOpenOutside()
    {
        // The stub's Host keeps "SHOP.Example" as written, so staying inside means the host check
        // ignores case. For tel:123 the stub throws ActivityNotFoundException, and the
        // no_app_for_link toast shows that the activity catches it.
        Assert.False(Load(_webView, "https://SHOP.Example/item"));
        Assert.True(Load(_webView, "https://other.example/"));
        Assert.True(Load(_webView, "tel:123"));
        Assert.Equal("[browser] https://other.example/\n[toast] no_app_for_link\n", _output.ToString());
    }

    [Fact]
    public void OnlyAFailedMainFrameShowsAToast()
    {
        // A failed sub-resource (IsForMainFrame false) must print nothing; only the second,
        // main-frame error adds the toast.
        _webView.WebViewClient.OnReceivedError(_webView, new Request("https://shop.example/a.png", false), null);
        _webView.WebViewClient.OnReceivedError(_webView, new Request("https://shop.example/"), null);
        Assert.Equal("[toast] loading_failed\n", _output.ToString());
    }

    [Fact]
    public void OnlyThePagesCameraRequestIsGranted()
    {
        foreach (var origin in new[] { "https://shop.example/", "https://ads.example/" })
        {
            _webView.WebChromeClient.OnPermissionRequest(new PermissionRequest(origin, "android.webkit.resource.VIDEO_CAPTURE"));
        }

        Assert.Equal("[page] may use android.webkit.resource.VIDEO_CAPTURE\n", _output.ToString());
    }

    [Fact]
    public void APopupOpensItsLinksOutside()
    {
        var transport = new WebView.WebViewTransport();
        // The test dereferences transport.WebView afterwards, so OnCreateWindow must fill the
        // transport, and even a link on the shop's host then goes to the browser.
        Assert.True(_webView.WebChromeClient.OnCreateWindow(_webView, false, true, new Message { Obj = transport }));
        Assert.True(Load(transport.WebView!, "https://shop.example/promo"));
        Assert.Equal("[browser] https://shop.example/promo\n", _output.ToString());
    }

    [Fact]
    public void BackGoesThroughThePageHistoryThenCloses()
    {
        // History now holds two URLs: the first back press goes back to the start page, and the
        // second, with one entry left, finishes the activity.
        _webView.LoadUrl("https://shop.example/item");
        _activity.OnBackPressed();
        Assert.Equal("https://shop.example/", _webView.Url);
        Assert.False(_activity.IsFinishing);
        _activity.OnBackPressed();
        Assert.True(_activity.IsFinishing);
    }

    private static bool Load(WebView view, string url) => view.WebViewClient.ShouldOverrideUrlLoading(view, new Request(url));

    /// <summary>
    /// IsForMainFrame defaults to true, and Url parses Link anew on each read.
    /// </summary>
    private sealed record Request(string Link, bool IsForMainFrame = true) : IWebResourceRequest
    {
        public Android.Net.Uri Url => Android.Net.Uri.Parse(Link);
    }
}

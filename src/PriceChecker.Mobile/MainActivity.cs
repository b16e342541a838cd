/*
 * Hosts the configured website in a full-screen WebView and decides where each link goes. OnCreate
 * parses the site address into _siteUri, wires the view clients, asks for camera access and then
 * loads the page. AppWebViewClient keeps http and https links whose host matches the site inside
 * the WebView and hands every other link to an external app through an ACTION_VIEW intent.
 * CameraFriendlyWebChromeClient grants in-page permission requests only to the site's host, and
 * gives popup windows a detached WebView whose client sends every navigation outside.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;

namespace PriceChecker.Mobile;

[Activity(
    Label = "@string/app_name",
    MainLauncher = false,
    Exported = true,
    Theme = "@android:style/Theme.Material.Light.NoActionBar")]
public class MainActivity : Activity
{
    /// <summary>
    /// Tags the camera request so its result can be told apart from other permission results.
    /// </summary>
    private const int CameraPermissionRequestCode = 1101;
    private WebView? _webView;
    private Uri? _siteUri;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        SetContentView(Resource.Layout.activity_main);

        _webView = FindViewById<WebView>(Resource.Id.webview);
        // Without the webview in the layout, nothing is configured or loaded and the screen stays
        // as inflated.
        if (_webView is null)
        {
            return;
        }

        // Parsed before ConfigureWebView because AppWebViewClient captures it at construction; a
        // null value there would keep every http or https link inside the app.
        _siteUri = new Uri(AppConfig.SiteUrl);

        ConfigureWebView(_webView);
        EnsureCameraPermission();

        _webView.LoadUrl(AppConfig.SiteUrl);
    }

    public override void OnBackPressed()
    {
        // Steps back through the page history first, so Back only leaves the activity when the
        // WebView has nowhere to return to.
        if (_webView?.CanGoBack() == true)
        {
            _webView.GoBack();
            return;
        }

        base.OnBackPressed();
    }

    private void ConfigureWebView(WebView webView)
    {
        webView.SetWebViewClient(new AppWebViewClient(this, _siteUri));
        webView.SetWebChromeClient(new CameraFriendlyWebChromeClient(this));

        WebSettings settings = webView.Settings;
        settings.JavaScriptEnabled = true;
        settings.DomStorageEnabled = true;
        settings.DatabaseEnabled = true;
        settings.MixedContentMode = MixedContentHandling.NeverAllow;
        settings.MediaPlaybackRequiresUserGesture = false;
        settings.AllowFileAccess = true;
        settings.AllowContentAccess = true;
        settings.LoadWithOverviewMode = true;
        settings.UseWideViewPort = true;
        settings.BuiltInZoomControls = false;
        settings.DisplayZoomControls = false;
        settings.SetSupportMultipleWindows(false);
    }

    private void EnsureCameraPermission()
    {
        // Before Android 6.0 the camera permission is granted at install time, so there is nothing
        // to request.
        if (Build.VERSION.SdkInt < BuildVersionCodes.M)
        {
            return;
        }

        if (CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
        {
            return;
        }

        RequestPermissions(new[] { Manifest.Permission.Camera }, CameraPermissionRequestCode);
    }

    private sealed class AppWebViewClient : WebViewClient
    {
        private readonly Activity _activity;
        private readonly Uri? _siteUri;

        public AppWebViewClient(Activity activity, Uri? siteUri)
        {
            _activity = activity;
            _siteUri = siteUri;
        }

        public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request)
        {
            Android.Net.Uri? target = request?.Url;
            if (target is null)
            {
                return false;
            }

            // Returning false lets the WebView load the link itself; returning true below means
            // the app handled it, whether an external app opened or the toast was shown.
            if (ShouldStayInsideApp(target))
            {
                return false;
            }

            try
            {
                _activity.StartActivity(new Intent(Intent.ActionView, target));
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(_activity, Resource.String.no_app_for_link, ToastLength.Short)?.Show();
            }

            return true;
        }

        public override void OnReceivedError(WebView? view, IWebResourceRequest? request, WebResourceError? error)
        {
            base.OnReceivedError(view, request, error);

            // Only a failed page load shows the toast; failing images, scripts or frames stay
            // silent.
            if (request is not null && request.IsForMainFrame)
            {
                Toast.MakeText(_activity, Resource.String.loading_failed, ToastLength.Short)?.Show();
            }
        }

        private bool ShouldStayInsideApp(Android.Net.Uri target)
        {
            var scheme = target.Scheme?.ToLowerInvariant();
            bool isWeb = scheme == "http" || scheme == "https";
            if (isWeb)
            {
                if (_siteUri is null)
                {
                    return true;
                }

                // Only hosts are compared, case-insensitively, so any path on the site's host
                // stays inside while a subdomain of it opens externally.
                return string.Equals(target.Host, _siteUri.Host, StringComparison.OrdinalIgnoreCase);
            }

            // Other schemes such as mailto or tel always go to an external app.
            return false;
        }
    }

    private sealed class CameraFriendlyWebChromeClient : WebChromeClient
    {
        private readonly Activity _activity;

        public CameraFriendlyWebChromeClient(Activity activity)
        {
            _activity = activity;
        }

        public override void OnPermissionRequest(PermissionRequest? request)
        {
            // The requesting page's host must equal the site host exactly and case-sensitively;
            // then every resource it asked for, such as the camera, is granted.
            if (request is null || request.Origin?.Host != new Uri(AppConfig.SiteUrl).Host)
            {
                request?.Deny();
                return;
            }

            request.Grant(request.GetResources());
        }

        public override bool OnCreateWindow(WebView? view, bool isDialog, bool isUserGesture, Message? resultMsg)
        {
            // Without the transport in the message or a parent view, no window is created and
            // false is returned.
            if (resultMsg?.Obj is not WebView.WebViewTransport transport || view is null)
            {
                return false;
            }

            var popupWebView = new WebView(view.Context);
            popupWebView.SetWebViewClient(new PopupWebViewClient(_activity));
            transport.WebView = popupWebView;
            // Sending the message hands the new WebView back to the engine, which loads the
            // popup's content into it.
            resultMsg.SendToTarget();

            return true;
        }
    }

    private sealed class PopupWebViewClient : WebViewClient
    {
        private readonly Activity _activity;

        public PopupWebViewClient(Activity activity)
        {
            _activity = activity;
        }

        public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request)
        {
            Android.Net.Uri? target = request?.Url;
            if (target is null)
            {
                // A popup navigation with no URL is blocked rather than loaded.
                return true;
            }

            try
            {
                _activity.StartActivity(new Intent(Intent.ActionView, target));
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(_activity, Resource.String.no_app_for_link, ToastLength.Short)?.Show();
            }

            return true;
        }
    }
}

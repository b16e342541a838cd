// Stand-in for Mono.Android: a device with only a browser.
using _Microsoft.Android.Resource.Designer;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }
}

namespace Android.App
{
    public sealed class ActivityAttribute : Attribute
    {
        public string? Label, Theme;
        public bool MainLauncher, Exported, NoHistory;
    }

    public class Activity : Context
    {
        private readonly Dictionary<int, object> _views = new();

        public static List<Activity> Running { get; } = new();

        public bool IsFinishing { get; private set; }

        public static Activity Start(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type)!;
            Running.Add(activity);
            activity.OnCreate(null);
            return activity;
        }

        internal static string ResourceName(Type kind, int id) =>
            kind.GetFields().First(field => (int)field.GetValue(null)! == id).Name;

        protected virtual void OnCreate(Bundle? savedInstanceState) { }

        public virtual void OnBackPressed() => Finish();

        public void StartActivity(Type type) => Start(type);

        /// <summary>
        /// Only http and https open, printed as a browser line; any other scheme throws
        /// ActivityNotFoundException, whereas Android throws it only when no installed app handles
        /// the intent.
        /// </summary>
        public void StartActivity(Intent intent) => Console.WriteLine(
            intent.Data?.Scheme is "http" or "https" ? $"[browser] {intent.Data}" : throw new ActivityNotFoundException());

        public void Finish()
        {
            IsFinishing = true;
            Running.Remove(this);
            Console.WriteLine($"[{GetType().Name}] finished");
        }

        public void SetContentView(int layoutResID) =>
            Console.WriteLine($"[{GetType().Name}] {ResourceName(typeof(ResourceConstant.Layout), layoutResID)}");

        /// <summary>
        /// Any id gives an instance of T, made on first lookup and kept; Android returns null for
        /// an id that is not in the content view.
        /// </summary>
        public T? FindViewById<T>(int id) =>
            (T)(_views.TryGetValue(id, out var view) ? view : _views[id] = Activator.CreateInstance(typeof(T), this)!);

        /// <summary>
        /// Always Denied in this stub; Android returns Granted once the user has granted the
        /// permission.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Denied;

        /// <summary>
        /// Only prints the request; Android shows a dialog and later reports the answer to the
        /// activity.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Console.WriteLine($"[{GetType().Name}] asks for {string.Join(", ", permissions)} ({requestCode})");
    }
}

namespace Android.Content
{
    public class Context;

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Net.Uri? uri) => Data = uri;

        public Net.Uri? Data { get; }
    }

    public class ActivityNotFoundException : Exception;
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted,
        Denied
    }
}

namespace Android.OS
{
    public class Bundle;

    public enum BuildVersionCodes
    {
        M = 23
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at M (23) here; Android reports the device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }

    public class Message
    {
        public object? Obj;

        public void SendToTarget() { }
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        private readonly string _uri;

        private Uri(string uri) => _uri = uri;

        public string? Scheme => _uri.Split(':')[0];

        public string? Host => _uri.Contains("//") ? _uri.Split('/', '?', '#')[2].Split(':')[0] : null;

        public static Uri Parse(string uri) => new(uri);

        public override string ToString() => _uri;
    }
}

namespace Android.Webkit
{
    public enum MixedContentHandling
    {
        NeverAllow
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled, DomStorageEnabled, DatabaseEnabled, MediaPlaybackRequiresUserGesture, AllowFileAccess;
        public bool AllowContentAccess, LoadWithOverviewMode, UseWideViewPort, BuiltInZoomControls, DisplayZoomControls;
        public MixedContentHandling MixedContentMode;

        public void SetSupportMultipleWindows(bool support) { }
    }

    public class WebView
    {
        private readonly Stack<string> _history = new();

        public WebView(Context? context) => Context = context;

        public Context? Context { get; }

        public WebSettings Settings { get; } = new();

        public WebViewClient WebViewClient { get; private set; } = new();

        public WebChromeClient WebChromeClient { get; private set; } = new();

        public string? Url => _history.TryPeek(out var url) ? url : null;

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>
        /// Only records and prints the URL; nothing loads and no WebViewClient callback runs, while
        /// Android's WebView reports page loading to its client.
        /// </summary>
        public void LoadUrl(string url)
        {
            _history.Push(url);
            Console.WriteLine($"[WebView] {url}");
        }

        public bool CanGoBack() => _history.Count > 1;

        public void GoBack()
        {
            _history.Pop();
            Console.WriteLine($"[WebView] {Url}");
        }

        public class WebViewTransport
        {
            public WebView? WebView;
        }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request) => false;

        public virtual void OnReceivedError(WebView? view, IWebResourceRequest? request, WebResourceError? error) { }
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest? request) { }

        public virtual bool OnCreateWindow(WebView? view, bool isDialog, bool isUserGesture, Message? resultMsg) => false;
    }

    public interface IWebResourceRequest
    {
        Net.Uri? Url { get; }
        bool IsForMainFrame { get; }
    }

    public class WebResourceError;

    public class PermissionRequest
    {
        private readonly string[] _resources;

        public PermissionRequest(string origin, params string[] resources) => (Origin, _resources) = (Net.Uri.Parse(origin), resources);

        public Net.Uri? Origin { get; }

        public string[] GetResources() => _resources;

        public void Grant(string[] resources) => Console.WriteLine($"[page] may use {string.Join(", ", resources)}");

        public void Deny() { }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short
    }

    public class Toast(string text)
    {
        public static Toast MakeText(Context? context, int resId, ToastLength duration) =>
            new(App.Activity.ResourceName(typeof(ResourceConstant.String), resId));

        public void Show() => Console.WriteLine($"[toast] {text}");
    }
}

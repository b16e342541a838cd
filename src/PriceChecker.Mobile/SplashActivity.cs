/*
 * Shows a splash layout for 1400 ms, then opens MainActivity and closes itself; as the launcher
 * entry with NoHistory, it is not kept for Back.
 */
using Android.App;
using Android.OS;

namespace PriceChecker.Mobile;

[Activity(
    Label = "@string/app_name",
    MainLauncher = true,
    Exported = true,
    NoHistory = true,
    Theme = "@android:style/Theme.Material.Light.NoActionBar")]
public class SplashActivity : Activity
{
    protected override async void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        SetContentView(Resource.Layout.activity_splash);

        await Task.Delay(1400);
        StartActivity(typeof(MainActivity));
        Finish();
    }
}

// Stand-in for Android's launcher.
using System.Reflection;

namespace Android.App;

internal static class Launcher
{
    private static void Main()
    {
        // Single throws unless exactly one type is marked MainLauncher, whereas Android allows
        // several launcher activities.
        Activity.Start(typeof(Launcher).Assembly.GetTypes()
            .Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        while (Activity.Running.Count > 0 && Console.ReadLine() is not null)
        {
            Activity.Running[^1].OnBackPressed();
        }
    }
}

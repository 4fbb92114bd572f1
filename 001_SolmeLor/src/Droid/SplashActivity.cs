/*
 * Launcher splash in sensor landscape that waits briefly, then starts MainActivity; NoHistory
 * keeps it off the back stack.
 */
using System.Threading;
using Android.App;
using Android.Content.PM;

namespace SolmeLor.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.SensorLandscape)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            Thread.Sleep(100);
            StartActivity(typeof(MainActivity));
        }
    }
}

/*
 * The Android entry point for the Forms app. The activity is held in landscape, and it handles the
 * listed configuration changes in place rather than being recreated, so App and its pages survive
 * a rotation or resize.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using RalsaRio;
using Xamarin.Forms;

namespace SolmeLor.Droid
{
    /// <summary>
    /// Started by SplashActivity: initialises Forms and its plug-ins, registers the Android
    /// NativeMethods that SocketService gets from DependencyService, and loads App.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.SensorLandscape,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Forms.Init has to come before App is created, because App's constructor builds a
            // page.
            Forms.Init(this, savedInstanceState);
            // This lets the UserDialogs.Instance calls in HUI find this activity.
            UserDialogs.Init(this);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            // Registered before LoadApplication, so the service is in place by the time App's
            // constructor first reaches SocketService.
            DependencyService.Register<INativeMethods, NativeMethods>();

            LoadApplication(new App());
        }
    }
}

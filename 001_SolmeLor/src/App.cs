using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace SolmeLor
{
    public class App : Application
    {
        public App()
        {
            // SocketService sends each "info" payload with this App as its sender.
            SocketService.Current.Sender = this;
            MainPage = new LoadingPage();
        }

        /// <summary>
        /// Shows a fresh main screen, a new DisplayPage each time.
        /// </summary>
        public static void ViewMaingPage()
        {
            Current.MainPage = new DisplayPage();
        }

        /// <summary>
        /// The page that modals are pushed on.
        /// </summary>
        public static Page getPage()
        {
            return Current.MainPage;
        }

        public static int ScreenWidth()
        {
            return (int)Device.Info.ScaledScreenSize.Width;
        }

        public static int ScreenHeight()
        {
            return (int)Device.Info.ScaledScreenSize.Height;
        }
    }
}

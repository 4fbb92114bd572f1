/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Acr.UserDialogs;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UseCancelPage : ContentPage
    {
        public UseCancelPage()
        {
            // Loads the controls declared in XAML; this must run before any code touches them.
            InitializeComponent();
        }
    }
}

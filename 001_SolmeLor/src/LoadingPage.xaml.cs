/*
 * Replaces this page as the app's main page with a login page when ShopService.Shop is null,
 * otherwise with a display page.
 */
using RalsaRio;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the page swap runs.
            Loaded();
        }
        private async void Loaded()
        {
            // Pushes the swap past construction of this page.
            await Task.Delay(1);
            try
            {
                if (ShopService.Shop == null)
                    Application.Current.MainPage = new LoginPage();
                else
                    Application.Current.MainPage = new DisplayPage();
            }
            catch (Exception ex)
            {
                // On failure the error is only logged and this page stays as the main page.
                HCommon.Log("Loaded err : " + ex.Message);
            }
        }
    }
}

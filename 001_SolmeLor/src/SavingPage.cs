/*
 * Shows a two-frame loading animation and, thirty seconds after each appearance, navigates to the
 * main page unless the page has disappeared first; the IsActive flag links the appearing,
 * disappearing and timer steps.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaRio;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavingPage : ContentPage
    {
        bool IsActive;

        public SavingPage()
        {
            IsActive = true;
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            HCommon.Log("SavingPage OnAppearing");
            IsActive = true;

            ImgLoading.ImageList = new Dictionary<string, int>()
            {
                {"loading_3.png", 500},
                {"loading_4.png", 500}
            };

            // TimerReturn returns false on every path, so each timer fires only once.
            Device.StartTimer(new TimeSpan(0, 0, 30), TimerReturn);
        }
        bool TimerReturn()
        {
            // The page has disappeared since the timer started, so it skips navigating.
            if (IsActive == false)
                return false;

            App.ViewMaingPage();

            return false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            HCommon.Log("UsingPage OnDisappearing");

            // Any timer still pending will then find the page inactive and do nothing.
            IsActive = false;
        }
    }
}

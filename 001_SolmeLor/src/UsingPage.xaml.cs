/*
 * Shows a loading image sequence and, thirty seconds after the page appears, moves to the main
 * page through App.ViewMaingPage. OnAppearing sets the image list and starts the timer, and
 * OnDisappearing clears IsActive, which the timer callback checks so that a page already left does
 * not navigate.
 */
using System;
using System.Collections.Generic;
using RalsaRio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsingPage : ContentPage
    {
        int LoopCount = 0;
        bool IsActive = false;

        public UsingPage()
        {
            IsActive = true;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            HCommon.Log("SavingPage OnAppearing");
            IsActive = true;
            Dictionary<string, int> imgList = new Dictionary<string, int>
            {
                { "loading_3.png", 500 },
                { "loading_4.png", 500 },
            };
            ImgLoading.ImageList = imgList;

            Device.StartTimer(new TimeSpan(0, 0, 30), TimerReturn);
        }

        private bool TimerReturn()
        {
            // Returning false on both paths makes the timer fire only once.
            if (!IsActive) { return false; }
            App.ViewMaingPage();
            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            HCommon.Log("UsingPage OnDisappearing");
            IsActive = false;
        }

        async void Rotate()
        {

        }
    }
}

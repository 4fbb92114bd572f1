/*
 * Holds plain-text Point, Total and Benefit for display and returns to the main page once, four
 * seconds after creation.
 */
using System;
using Xamarin.Forms;

namespace SolmeLor
{
    class UsedStampViewModel : BaseViewModel
    {
        public UsedStampViewModel()
        {
            Device.StartTimer(new TimeSpan(0, 0, 4), TimerBack);
        }

        bool TimerBack()
        {
            App.ViewMaingPage();
            return false;
        }

        public string Point { get; set; }

        public string Total { get; set; }

        public string Benefit { get; set; }

    }
}

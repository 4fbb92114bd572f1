/*
 * Three seconds after construction, returns to the main page once; returning false stops the
 * timer.
 */
using System;
using Xamarin.Forms;

namespace SolmeLor
{
    class UseCancelViewModel
    {
        public UseCancelViewModel()
        {
            Device.StartTimer(new TimeSpan(0, 0, 3), TimerBack);
        }

        bool TimerBack()
        {
            App.ViewMaingPage();
            return false;
        }
    }
}

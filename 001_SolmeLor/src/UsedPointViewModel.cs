/*
 * Result screen model for a completed point use. It holds the points used and the new total as
 * ints, shown with thousands separators, and sends the app back to the main page three seconds
 * after creation.
 */
using System;
using Xamarin.Forms;

namespace SolmeLor
{
    class UsedPointViewModel : BaseViewModel
    {
        public UsedPointViewModel()
        {
            Device.StartTimer(new TimeSpan(0, 0, 3), TimerBack);
        }

        /// <summary>
        /// Returning false stops the timer, so it fires once.
        /// </summary>
        bool TimerBack()
        {
            App.ViewMaingPage();
            return false;
        }

        private int _PointTotal;
        /// <summary>
        /// Setting '12500' reads back as '12,500'.
        /// </summary>
        public string PointTotal
        {
            get
            {
                return _PointTotal.ToString("#,##0");
            }
            set
            {
                int num = RalsaRio.HCommon.Str2Int(value);
                _PointTotal = num;

                OnPropertyChanged("PointTotal");
            }
        }

        private int _Point;
        public string Point
        {
            get
            {
                return _Point.ToString("#,##0");
            }
            set
            {
                int num = RalsaRio.HCommon.Str2Int(value);
                _Point = num;

                OnPropertyChanged("Point");
            }
        }
    }
}

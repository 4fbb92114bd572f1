/*
 * Hold the figures for a points screen and a stamps screen and show them as grouped numbers; each
 * view model starts a five-second timer when created, which calls App.ViewMaingPage once.
 */
using RalsaRio;
using System;
using Xamarin.Forms;

namespace SolmeLor
{
    class SavePointViewModel : BaseViewModel
    {
        int _PointTotal = 0;
        int _Point = 0;

        public SavePointViewModel()
        {
            Device.StartTimer(new TimeSpan(0, 0, 5), TimerBack);
        }

        bool TimerBack()
        {
            App.ViewMaingPage();
            // Returning false stops Device.StartTimer after this single call, so the app goes back
            // only once.
            return false;
        }

        public string PointTotal
        {
            get
            {
                // Values are parsed with HCommon.Str2Int and shown with "#,##0", so 12345 reads as
                // 12,345 in cultures that group with commas.
                return _PointTotal.ToString("#,##0");
            }

            set
            {
                int point = HCommon.Str2Int(value);
                _PointTotal = point;

                OnPropertyChanged("PointTotal");
            }
        }

        public string Point
        {
            get
            {
                return _Point.ToString("#,##0");
            }

            set
            {
                int point = HCommon.Str2Int(value);
                _Point = point;

                OnPropertyChanged("Point");
            }
        }
    }

    class SaveStampViewModel : BaseViewModel
    {
        int _Stamp = 0;

        public SaveStampViewModel()
        {
            Device.StartTimer(new TimeSpan(0, 0, 5), TimerBack);
        }

        bool TimerBack()
        {
            App.ViewMaingPage();
            return false;
        }

        /// <summary>
        /// Count and Benefit are plain properties and raise no change notification, unlike
        /// StampTotal.
        /// </summary>
        public string Count { get; set; }
        public string StampTotal
        {
            get
            {
                return _Stamp.ToString("#,##0");
            }

            set
            {
                int point = HCommon.Str2Int(value);
                _Stamp = point;

                OnPropertyChanged("StampTotal");
            }
        }

        public string Benefit { get; set; }
    }
}

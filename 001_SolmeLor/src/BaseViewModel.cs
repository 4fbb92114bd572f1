/*
 * A base for view models that raises PropertyChanged by property name. IsBusy raises it on every
 * set, even to the same value. Title and Icon raise nothing, so changes to them are not announced.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SolmeLor
{
    class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _IsBusy = false;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string Title { get; set; } = string.Empty;

        public string Icon { get; set; }

        /// <summary>
        /// The close button of the customer pages: back to the main screen.
        /// </summary>
        public Command CmdClose => new Command(() =>
        {
            // Each read of CmdClose builds a new Command around this call.
            App.ViewMaingPage();
        });
    }
}

// Stand-in for the Acr.UserDialogs package (not served here): UserDialogs.Instance with the calls
// that RalsaRio.HUI makes. Off-device the tablet's screen is the console, so an alert, an error and
// the loading overlay (on and off) are shown there as lines.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        void ShowError(string message, int timeoutMillis = 2000);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>Whether the loading overlay is up.</summary>
        public bool IsLoading { get; private set; }

        /// <summary>The last alert or error shown.</summary>
        public string LastMessage { get; set; }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Show("[alert] " + message);
            return null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Show("[alert] " + message);
            return Task.CompletedTask;
        }

        public void ShowError(string message, int timeoutMillis = 2000)
        {
            Show("[error] " + message);
        }

        public void ShowLoading(string title = null)
        {
            IsLoading = true;
            Console.WriteLine("[loading on]");
        }

        public void HideLoading()
        {
            IsLoading = false;
            Console.WriteLine("[loading off]");
        }

        void Show(string line)
        {
            LastMessage = line;
            Console.WriteLine(line);
        }
    }
}

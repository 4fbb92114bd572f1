/*
 * Static shortcuts to the Acr.UserDialogs singleton for alerts, error messages and the loading
 * indicator. They rely on UserDialogs.Init in MainActivity having run first. AlertASync is the
 * only one whose dismissal the caller can await.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace RalsaRio
{
    public class HUI
    {
        public static void Alert(string msg)
        {
            UserDialogs.Instance.Alert(msg);
        }

        public static Task AlertASync(string msg)
        {
            return UserDialogs.Instance.AlertAsync(msg);
        }

        public static void ShowError(string msg)
        {
            UserDialogs.Instance.ShowError(msg);
        }

        public static void ShowLoading()
        {
            UserDialogs.Instance.ShowLoading();
        }

        public static void HideLoading()
        {
            UserDialogs.Instance.HideLoading();
        }
    }
}

/*
 * Declares key-based page navigation for Xamarin.Forms: Configure maps a string key to a page
 * type, and navigation calls then name pages by key.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XLib.Util {
    public interface INavigationService {
        void Configure (string pageKey, Type pageType);
        Task GoBack ();
        Task NavigateModalAsync (string pageKey, bool animated = true);
        Task NavigateModalAsync (string pageKey, object parameter, bool animated = true);
        Task NavigateAsync (string pageKey, bool animated = true);
        Task NavigateAsync (string pageKey, object parameter, bool animated = true);

        string CurrentPageKey { get; }
    }
}

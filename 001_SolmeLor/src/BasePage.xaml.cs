/*
 * Binds the page's title, icon and busy state to same-named properties of whatever BindingContext
 * it is later given.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class BasePage : ContentPage
    {
        public BasePage()
        {
            SetBinding(TitleProperty, new Binding("Title"));
            SetBinding(IconProperty, new Binding("Icon"));
            SetBinding(IsBusyProperty, new Binding("IsBusy"));
        }
    }
}

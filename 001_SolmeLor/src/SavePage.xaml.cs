using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavePage : ContentPage
    {
        public SavePage()
        {
            // Set before InitializeComponent so the XAML bindings resolve against the view model,
            // which looks up this page's popups by name.
            BindingContext = new SaveViewModel(this);
            InitializeComponent();
        }
    }
}

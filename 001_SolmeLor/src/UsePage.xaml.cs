/*
 * Xamarin.Forms page whose XAML binds to a new UseViewModel instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsePage : ContentPage
    {
        public UsePage()
        {
            // Assigned before InitializeComponent, so XAML elements inherit this context as they
            // are created.
            BindingContext = new UseViewModel();
            InitializeComponent();
        }
    }
}

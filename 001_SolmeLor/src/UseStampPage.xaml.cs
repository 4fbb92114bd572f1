/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UseStampPage : ContentPage
    {
        public UseStampPage()
        {
            // Loads the XAML layout; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}

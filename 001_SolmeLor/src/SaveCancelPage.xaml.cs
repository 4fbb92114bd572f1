/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class SaveCancelPage : ContentPage
    {
        public SaveCancelPage()
        {
            // Builds the XAML-declared controls; run this before accessing them.
            InitializeComponent();
        }
    }
}

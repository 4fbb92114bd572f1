/*
 * Xamarin.Forms page with no behaviour beyond building its layout from XAML.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class PaySavePointPage : ContentPage
    {
        public PaySavePointPage()
        {
            // Creates the controls declared in the paired XAML; named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}

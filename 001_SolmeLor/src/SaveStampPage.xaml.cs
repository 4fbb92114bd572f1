/*
 * A Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class SaveStampPage : ContentPage
    {
        public SaveStampPage()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}

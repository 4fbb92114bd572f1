/*
 * A Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UsedPointPage : ContentPage{
        public UsedPointPage (){
			// Builds the XAML-declared controls.
			InitializeComponent ();
		}
	}
}

/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SavePointPage : ContentPage
	{
		public SavePointPage() {
			// Named XAML elements stay null until this call builds them.
			InitializeComponent();
        }
	}
}

/*
 * Xamarin.Forms content page whose constructor builds its layout from XAML markup.
 */
using Xamarin.Forms;

namespace SolmeLor
{
	public partial class UsePointPage : ContentPage {
		public UsePointPage ()
		{
			InitializeComponent ();
		}
	}
}

/*
 * Login screen whose view model is given this page, is bound before the XAML loads, and attempts
 * automatic login whenever the page appears.
 */
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		public LoginPage()
		{
			BindingContext = new LoginViewModel(this);
            InitializeComponent();
            SetupEventHandlers();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as LoginViewModel).AutoLogin();
        }

        void SetupEventHandlers()
        {
        }

        public void SetInput(bool IsPhone)
        {
        }

	}
}

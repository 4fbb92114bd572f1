/*
 * Page whose view model receives the page itself; its first appearance triggers the image load,
 * and its XAML is built only when Loaded is called.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public partial class DisplayPage : ContentPage
    {
        private bool IsStart = false; //초기화 

        public DisplayPage()
        {
            this.BindingContext = new DisplayViewModel(this);
         }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Later appearances return here, so the image loads once.
            if (IsStart)
                return;

            (BindingContext as DisplayViewModel).LoadImage();
            IsStart = true;
        }

        public void Loaded()
        {
            InitializeComponent();
        }
    }
}

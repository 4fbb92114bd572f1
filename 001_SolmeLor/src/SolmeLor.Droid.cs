/*
 * Gives a Xamarin.Forms content page a constructor that builds its components.
 */
namespace SolmeLor {
    public partial class UsedStampPage : global::Xamarin.Forms.ContentPage {
        
        public UsedStampPage() {
            // Must run before other members touch the page's elements.
            this.InitializeComponent();
        }
    }
}

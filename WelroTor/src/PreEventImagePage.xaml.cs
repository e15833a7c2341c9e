/*
 * Shows a page built around an image URL that the second constructor stores for the markup to bind
 * to; on Android, back closes the app.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class PreEventImagePage : ContentPage
    {
        public string ImageUrl { get; set; }

        public PreEventImagePage()
        {
            InitializeComponent();
        }

        public PreEventImagePage (string imageUrl)
        {
            ImageUrl = imageUrl;
            BindingContext = this;

            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Asks the platform's registered IMethods service to close the app, then still
                // returns the base result.
                DependencyService.Get<IMethods>().CloseApplication();
            }
            return base.OnBackButtonPressed();
        }
    }
}

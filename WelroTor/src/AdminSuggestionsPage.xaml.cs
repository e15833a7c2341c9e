/*
 * A Xamarin.Forms page whose content is defined entirely in its XAML markup.
 */
using Xamarin.Forms;

namespace WelroTor
{
    public partial class AdminSuggestionsPage : ContentPage
    {
        public AdminSuggestionsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

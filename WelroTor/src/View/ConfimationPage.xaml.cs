/*
 * Builds a placeholder page whose only content is a stack layout holding one fixed greeting label.
 */
using Xamarin.Forms;

namespace WelroTor.View
{
    public class ConfimationPage : ContentPage
    {
        public ConfimationPage()
        {
            Content = new StackLayout
            {
                Children = {
                    new Label { Text = "Hello ContentPage" }
                }
            };
        }
    }
}
